/*
 * Applies one of two configured effect sets to a role, depending on whether Conditions hold
 * between it and the caster, and re-checks them on each trigger. SetData copies the config.
 * OnEffectStart makes the first check and spawns WorkingEffects or LoseEffects. OnEffectTrigger
 * re-checks while Count and ActiveCount allow, and spawns the other set when the result flips.
 * Every spawned effect is kept in _activeEffects so that OnEffectEnd or a Cover switch can
 * disperse it.
 */
using System.Collections.Generic;
namespace BattleSystem{


	public class ConditionSwitchEffect:BattleEffect {
	public override void SetData(params object [] args) {
	base.SetData (args);
	var config = (ConditionSwitchEffectConfig)args[0];
	for (int i = 0; i < config.WorkingEffects.Length; i++)
	{
	WorkingEffects.Add (config.WorkingEffects[i].GetObject ());
	}
	for (int i = 0; i < config.LoseEffects.Length; i++)
	{
	LoseEffects.Add (config.LoseEffects[i].GetObject ());
	}
	IsCombine = config.IsCombine;
	Conditions = config.Conditions;
	Count = config.Count;
	ActiveCount = config.ActiveCount;
	}
	public List<ReflectionData<Effect>> WorkingEffects=new List<ReflectionData<Effect>>();
	public List<ReflectionData<Effect>> LoseEffects=new List<ReflectionData<Effect>>();
	public BattleComparerConfig [] Conditions;
	public bool IsCombine;
	/// <summary>
	/// Count caps how many checks happen and ActiveCount caps how many times the working set is
	/// spawned; 0 means no cap, and a negative value stops every re-check in OnEffectTrigger.
	/// </summary>
	public int Count;
	public int ActiveCount;
	private readonly List<Effect> _activeEffects=new List<Effect>();
	private int _countFlag;
	private int _activeCountFlag;
	private bool _isActive=false;
	public ConditionSwitchEffect(long id) : base(id) {
	}
	public ConditionSwitchEffect () {
	}
	public override void OnEffectEnd(Avatar target)
	{
	base.OnEffectEnd(target);
	for (int i = 0; i < _activeEffects.Count; i++)
	{
	_activeEffects[i].Disperse = true;
	}
	_activeEffects.Clear();
	}

	public override void OnEffectStart(Avatar target)
	{
	base.OnEffectStart(target);
	var r=(BattleRole)target;
	if(Conditions.Length!=0){
	// With IsCombine every condition must hold (AND); otherwise any one is enough (OR). An empty
	// Conditions array counts as met.
	if(IsCombine){
	_isActive = true;
	for (int i = 0; i < Conditions.Length; i++)
	{
	_isActive&=Conditions[i].GetComparerResult (r,(BattleRole)Caster, 0);
	}
	}else{
	_isActive = false;
	for (int i = 0; i < Conditions.Length; i++)
	{
	_isActive|=Conditions[i].GetComparerResult (r,(BattleRole)Caster, 0);
	}
	}
	}
	else{
	_isActive=true;
	}
	if (_isActive)
	{
	for (int i = 0; i < WorkingEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(WorkingEffects[i]);
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	_activeEffects.Add(e);
	}
	_activeCountFlag++;
	}
	else
	{
	for (int i = 0; i < LoseEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(LoseEffects[i]);
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	_activeEffects.Add(e);
	}
	}
	// The start check counts toward Count: with Count 3 the start sets _countFlag to 1, triggers
	// re-check at 1 and 2, and once it reaches 3 no trigger re-checks.
	_countFlag ++;
	}
	public override bool OnEffectTrigger (Avatar target)
	{
	bool condition=(Count==0?true:(Count>0&&_countFlag<Count))&&(ActiveCount==0?true:(ActiveCount>0&&_activeCountFlag<ActiveCount));
	if (condition)
	{
	var r=(BattleRole)target;
	bool conditionsMet;
	if(Conditions.Length!=0){
	if(IsCombine){
	conditionsMet = true;
	for (int i = 0; i < Conditions.Length; i++)
	{
	conditionsMet&=Conditions[i].GetComparerResult (r,(BattleRole)Caster, 0);
	}
	}else{
	conditionsMet = false;
	for (int i = 0; i < Conditions.Length; i++)
	{
	conditionsMet|=Conditions[i].GetComparerResult (r,(BattleRole)Caster, 0);
	}
	}
	}
	else{
	conditionsMet=true;
	}
	// Effects are spawned only when the result changes. With Cover false, earlier spawned effects
	// stay on the target and remain tracked until OnEffectEnd.
	if(conditionsMet!=_isActive){
	_isActive=conditionsMet;
	if (Cover)
	{
	for (int i = 0; i < _activeEffects.Count; i++)
	{
	_activeEffects[i].Disperse = true;
	}
	_activeEffects.Clear();
	}
	if (_isActive)
	{
	for (int i = 0; i < WorkingEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(WorkingEffects[i]);
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	_activeEffects.Add(e);
	}
	_activeCountFlag++;
	}
	else
	{
	for (int i = 0; i < LoseEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(LoseEffects[i]);
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	_activeEffects.Add(e);
	}
	}
	}
	_countFlag ++;
	}
	return base.OnEffectTrigger (target);
	}
}
}
