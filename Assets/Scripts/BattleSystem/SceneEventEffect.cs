/*
 * Turns a battle event into effect applications. OnEffectStart subscribes one handler, chosen by
 * ConditionType, either on the target avatar or on its scene, and OnEffectEnd must unsubscribe the
 * same event and handler through a matching switch. Each handler filters the event by camp, by
 * whose death it is, or by skill effect id, and then calls AddEffect. AddEffect spawns
 * WorkingEffects on a chosen avatar, CasterWorkingEffects on the caster and AggroWorkingEffects on
 * the caster's current aggro target. _target keeps the avatar this effect started on, for use by
 * the scene-level handlers.
 */
using System.Collections.Generic;
namespace BattleSystem {
public class SceneEventEffect:BattleEffect {
	public override void SetData(params object [] args) {
	base.SetData (args);
	var config = (SceneEventEffectConfig)args[0];
	ConditionType=config.ConditionType;
	for (int i = 0; i < config.WorkingEffects.Length; i++)
	{
	WorkingEffects.Add (config.WorkingEffects[i].GetObject());
	}
	for (int i = 0; i < config.CasterWorkingEffects.Length; i++)
	{
	CasterWorkingEffects.Add (config.CasterWorkingEffects[i].GetObject ());
	}
	for (int i = 0; i < config.AggroWorkingEffects.Length; i++)
	{
	AggroWorkingEffects.Add (config.AggroWorkingEffects[i].GetObject ());
	}
	}
	public EActionEvent ConditionType;

	public List<ReflectionData<Effect>> WorkingEffects=new List<ReflectionData<Effect>>();
	public List<ReflectionData<Effect>> CasterWorkingEffects=new List<ReflectionData<Effect>>();
	public List<ReflectionData<Effect>> AggroWorkingEffects=new List<ReflectionData<Effect>>();
	Avatar _target;
	/// <summary>
	/// Stores, per role, the ID of the first non-delay effect seen from it in OnEffectAdd; later
	/// effects from that role fire only when their ID matches.
	/// </summary>
	Dictionary<BattleRole,long> _lastRoleDic=new Dictionary<BattleRole, long>();
	public SceneEventEffect(long id) : base(id) {
	}

	public SceneEventEffect () {
	}
	public override void OnEffectStart (Avatar target)
	{
	base.OnEffectStart (target);
	_target = target;
	// A ConditionType with no case here subscribes nothing, so the effect never fires.
	switch(ConditionType){
	case EActionEvent.BeHurt:
	case EActionEvent.Hurt:
	case EActionEvent.Dodge:
	case EActionEvent.BeCrit: 
	case EActionEvent.BeHit:
	case EActionEvent.BeKilledByAtk:
	case EActionEvent.AtkBeHit:
	case EActionEvent.AtkBeDodge:
	case EActionEvent.AtkBeCrit:
	case EActionEvent.AtkBeKill:
	case EActionEvent.DodgeBySkill:
	case EActionEvent.BeCritBySkill:
	case EActionEvent.BeHitBySkill:
	case EActionEvent.BeKilledBySkill:
	case EActionEvent.SkillBeHit:
	case EActionEvent.SkillBeDodge:
	case EActionEvent.SkillBeCrit:
	case EActionEvent.SkillBeKill:
	case EActionEvent.Kill:
	case EActionEvent.BeKilled:
	case EActionEvent.CastSkill:
	case EActionEvent.BeHurtByStrategy:
	case EActionEvent.DuelWin:
	case EActionEvent.DuelLose:
	case EActionEvent.Duel:
	target.AddEvent(ConditionType,OnEvent);
	break;
	case EActionEvent.CastStrategy:
	case EActionEvent.TeamCastStrategy:
	case EActionEvent.EnemyCastStrategy:
	target.Scene.AddEvent (EBattleEvent.ThirtySixSkillCast, OnStrategyCast);
	break;
	case EActionEvent.BattleFight:
	target.Scene.AddEvent (EBattleEvent.BattleFight, OnBattleFight);
	break;
	case EActionEvent.BattleStart:
	// BattleStart is raised on the scene under an EActionEvent key but shares OnBattleFight, which
	// applies the effects to _target.
	target.Scene.AddEvent (EActionEvent.BattleStart, OnBattleFight);
	break;
	case EActionEvent.SkillChooseTarget:
	case EActionEvent.SkillChooseMyTeam:
	case EActionEvent.SkillChooseEnemyTeam:
	// The SkillChoose conditions listen for effects added through the avatar and read the skill's
	// chosen role list from each effect's ProcessData.
	target.AddEvent (EAvatarEvent.EffectAdd, OnEffectAdd);
	break;
	case EActionEvent.TeamMemberDead:
	case EActionEvent.EnemyTeamMemberDead:
	case EActionEvent.RoleDead:
	target.Scene.AddEvent (EBattleRoleEvent.RoleDead, OnRoleDead);
	break;
	}
	}
	public override void OnEffectEnd (Avatar target)
	{
	base.OnEffectEnd (target);
	// Each case here must match its subscription in OnEffectStart, or a handler stays attached
	// after the effect ends.
	switch(ConditionType){
	case EActionEvent.BeHurt:
	case EActionEvent.Hurt:
	case EActionEvent.Dodge:
	case EActionEvent.BeCrit: 
	case EActionEvent.AtkBeDodge:
	case EActionEvent.AtkBeCrit:
	case EActionEvent.AtkBeKill:
	case EActionEvent.BeHit:
	case EActionEvent.BeKilledByAtk:
	case EActionEvent.AtkBeHit:
	case EActionEvent.DodgeBySkill:
	case EActionEvent.BeCritBySkill:
	case EActionEvent.BeHitBySkill:
	case EActionEvent.BeKilledBySkill:
	case EActionEvent.SkillBeHit:
	case EActionEvent.SkillBeDodge:
	case EActionEvent.SkillBeCrit:
	case EActionEvent.SkillBeKill:
	case EActionEvent.Kill:
	case EActionEvent.BeKilled:
	case EActionEvent.CastSkill:
	case EActionEvent.BeHurtByStrategy:
	case EActionEvent.DuelWin:
	case EActionEvent.DuelLose:
	case EActionEvent.Duel:
	target.RemoveEvent(ConditionType,OnEvent);
	break;
	case EActionEvent.CastStrategy:
	case EActionEvent.TeamCastStrategy:
	case EActionEvent.EnemyCastStrategy:
	target.Scene.RemoveEvent (EBattleEvent.ThirtySixSkillCast, OnStrategyCast);
	break;
	case EActionEvent.BattleFight:
	target.Scene.RemoveEvent (EBattleEvent.BattleFight, OnBattleFight);
	break;
	case EActionEvent.BattleStart:
	target.Scene.RemoveEvent (EActionEvent.BattleStart, OnBattleFight);
	break;
	case EActionEvent.SkillChooseTarget:
	case EActionEvent.SkillChooseMyTeam:
	case EActionEvent.SkillChooseEnemyTeam:
	target.RemoveEvent (EAvatarEvent.EffectAdd, OnEffectAdd);
	break;
	case EActionEvent.TeamMemberDead:
	case EActionEvent.EnemyTeamMemberDead:
	case EActionEvent.RoleDead:
	target.Scene.RemoveEvent (EBattleRoleEvent.RoleDead, OnRoleDead);
	break;
	}
	}
	void OnEvent (params object[] args)
	{
	// Avatar-level events pass the avatar that receives the effects as args[0].
	var target=(Avatar)args[0];
	AddEffect(target,args);
	}
	void OnStrategyCast (params object[] args)
	{
	// args[1] carries the casting side's camp as an int. TeamCastStrategy fires only for _target's
	// own camp, EnemyCastStrategy only for another camp, and CastStrategy for any camp.
	var role = (int)args [1];
	if(ConditionType==EActionEvent.TeamCastStrategy){
	if (_target.Camp==role) {
		AddEffect(_target,args);
		}
	}
	else if(ConditionType==EActionEvent.EnemyCastStrategy){
	if (_target.Camp!=role) {
		AddEffect(_target,args);
	}
	}else{
	AddEffect(_target,args);
	}
	}
	void OnEffectAdd (params object[] args)
	{
	var caster=(BattleRole)args[0];
	var effect=(Effect)args[1];
	System.Object target;
	var hasRoleList = effect.ProcessData.TryGetValue("SkillChooseRoleList",out target);
	// Effects without a SkillChooseRoleList entry in their ProcessData are ignored.
	if (!hasRoleList) {
	return;
		}

	// Taking the incoming effect's ProcessData lets AddEffect pass it on to spawned effects and
	// lets GetSceneEventParam count its role list.
	if(effect.ProcessData!=ProcessData){
		ProcessData = effect.ProcessData;
		}

	if(!_lastRoleDic.ContainsKey (caster)){
	// A DelayEffect seen first is skipped and records no ID for the role.
	if(effect is DelayEffect){
		}else{
		_lastRoleDic.Add (caster,effect.ID);
		switch(ConditionType){
		case EActionEvent.SkillChooseTarget:
		AddEffect(caster,args);
		break;
		case EActionEvent.SkillChooseMyTeam:
		if(_target.Camp==caster.Camp)
		AddEffect(caster,args);
		break;
		case EActionEvent.SkillChooseEnemyTeam:
		if(_target.Camp!=caster.Camp)
		AddEffect(caster,args);
		break;
	}
		}
	}else{
	// Only effects carrying the recorded ID fire again, so one effect's repeats keep triggering
	// while other effects from the same role do not.
	if(_lastRoleDic[caster] == effect.ID){
	switch(ConditionType){
	case EActionEvent.SkillChooseTarget:
	AddEffect(caster,args);
	break;
	case EActionEvent.SkillChooseMyTeam:
	if(_target.Camp==caster.Camp)
	AddEffect(caster,args);
	break;
	case EActionEvent.SkillChooseEnemyTeam:
	if(_target.Camp!=caster.Camp)
	AddEffect(caster,args);
	break;
	}
	}
	}
	}
	void OnBattleFight (params object[] args)
	{
	AddEffect(_target,args);
	}
	void OnRoleDead (params object[] args)
	{
	var target=(BattleRole)args[0];
	// The dead role is never _target itself; TeamMemberDead also requires the same camp as
	// _target, and EnemyTeamMemberDead a different camp.
	switch(ConditionType){
	case EActionEvent.RoleDead:
	if(_target!=target)
	AddEffect(_target,args);
	break;
	case EActionEvent.TeamMemberDead:
	if(_target!=target &&_target.Camp==target.Camp)
	AddEffect(_target,args);
	break;
	case EActionEvent.EnemyTeamMemberDead:
	if(_target!=target &&_target.Camp!=target.Camp)
	AddEffect(_target,args);
	break;
	}
	}
	void AddEffect(Avatar target,object[] args){
	for (int i = 0; i < WorkingEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(WorkingEffects[i]);
	// Only ConditionActiveEffect and ConditionDamageEffect receive the event parameter.
	if(e is ConditionActiveEffect){
		((ConditionActiveEffect)e).SceneEventParam=GetSceneEventParam(args,ConditionType);
		}
		if(e is ConditionDamageEffect){
	((ConditionDamageEffect)e).SceneEventParam=GetSceneEventParam(args,ConditionType);
	}
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	}
	for (int i = 0; i < CasterWorkingEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(CasterWorkingEffects[i]);
	e.Init(Caster, ProcessData);
	Caster.AddEffects(e);
	}
	// Aggro effects are initialised with the aggro target as their caster, and are skipped
	// entirely when the caster has no aggro target.
	var aggroTarget=((BattleRole)Caster).Aggro.Target;
	if(aggroTarget!=null){
	for (int i = 0; i < AggroWorkingEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(AggroWorkingEffects[i]);
	e.Init(aggroTarget, ProcessData);
	aggroTarget.AddEffects(e);
	}
	}
	}
	/// <summary>
	/// Gives conditional effects a number describing the event: the int at args[2] for the hit and
	/// crit events, a count of chosen roles for the skill events, and 0 otherwise.
	/// </summary>
	double GetSceneEventParam(object[] args,EActionEvent conditionType){
	switch(conditionType){
	case EActionEvent.BeHurt:
	case EActionEvent.Hurt:
	case EActionEvent.BeCrit: 
	case EActionEvent.BeHit: 
	case EActionEvent.AtkBeHit:
	case EActionEvent.AtkBeCrit:
	case EActionEvent.BeCritBySkill:
	case EActionEvent.BeHitBySkill:
	case EActionEvent.SkillBeHit:
	case EActionEvent.SkillBeCrit:
	return (int)args[2];
	case EActionEvent.SkillChooseTarget:
	case EActionEvent.SkillChooseMyTeam:
	case EActionEvent.SkillChooseEnemyTeam:
	case EActionEvent.CastSkill:
	System.Object target;
	int sum=0;
	var hasRoleList = ProcessData.TryGetValue("SkillChooseRoleList",out target);
	if (hasRoleList) {
		// Example: a role list holding three BattleRoles, two of them in _target's camp, gives 3
		// for SkillChooseTarget, 2 for SkillChooseMyTeam and 1 for SkillChooseEnemyTeam; entries
		// that are not BattleRoles are not counted.
		var roleList =(List<SceneObject>)target;
		for (int i = 0; i < roleList.Count; i++)
			{
			if(roleList[i] is BattleRole){
			switch(conditionType){
		case EActionEvent.SkillChooseTarget:
		sum+=1;
		break;
		case EActionEvent.SkillChooseMyTeam:
		if(((BattleRole)roleList[i]).Camp==_target.Camp)
		sum+=1;
		break;
		case EActionEvent.SkillChooseEnemyTeam:
		if(((BattleRole)roleList[i]).Camp!=_target.Camp)
		sum+=1;
		break;
		}
			}
			}
		}
	return sum;
	default:
	return 0;
	}
	}
}
}
