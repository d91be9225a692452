/*
 * Applies PassedEffects or FailedEffects to a role depending on whether it has the configured
 * statuses, and swaps between them as that changes. OnEffectStart checks once and spawns the
 * matching set. OnEffectTrigger re-checks on every call and spawns the other set only when the
 * result flips. Spawned effects are kept in _activeEffects so that a Cover switch or OnEffectEnd
 * can disperse them.
 */
using System.Collections.Generic;
using YoukiaCore;
namespace BattleSystem{
	public class StatusSwitchEffect:BattleEffect {
		public ERoleStatus [] Status;
		private bool _isActive=false;
	public override void SetData(params object [] args) {
	var config=(StatusSwitchEffectConfig)args[0];
	base.SetData (args);
	for (int i = 0; i < config.PassedEffects.Length; i++)
	{
	PassedEffects.Add (config.PassedEffects [i].GetObject());
	}
	for (int i = 0; i < config.FailedEffects.Length; i++)
	{
	FailedEffects.Add (config.FailedEffects [i].GetObject ());
	}
	Status = config.Status;
	IsCombine = config.IsCombine;
	}
	public List<ReflectionData<Effect>> PassedEffects=new List<ReflectionData<Effect>>();
	public List<ReflectionData<Effect>> FailedEffects=new List<ReflectionData<Effect>>();
	private readonly List<Effect> _activeEffects=new List<Effect>();
	public bool IsCombine;
	public StatusSwitchEffect() {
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
	// IsCombine checks all statuses at once through one combined mask; otherwise each status is
	// checked on its own and any match counts.
	if(IsCombine){
	_isActive = target.StatusCheck(YKUtils.CombineMask<ERoleStatus>(Status));
	}else{
	for (int i = 0; i < Status.Length; i++)
		{
		_isActive|=target.StatusCheck((uint)Status[i]);
		}
	}
	if (_isActive)
	{
	for (int i = 0; i < PassedEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(PassedEffects[i]);
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	_activeEffects.Add(e);
	}
	}
	else
	{
	for (int i = 0; i < FailedEffects.Count; i++)
	{
	var e=Effect.CreateEffect<Effect>(FailedEffects[i]);
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	_activeEffects.Add(e);
	}
	}
	}
	public override bool OnEffectTrigger (Avatar target)
	{
	bool hasStatus=false;
	if(IsCombine){
	hasStatus = target.StatusCheck(YKUtils.CombineMask<ERoleStatus>(Status));
	}else{
	for (int i = 0; i < Status.Length; i++)
		{
		hasStatus|=target.StatusCheck((uint)Status[i]);
		}
	}
	// Nothing is spawned while the status result stays the same. With Cover false, effects from
	// earlier switches remain on the role and stay tracked.
	if(hasStatus!=_isActive){
	_isActive=hasStatus;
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
	for (int i = 0; i < PassedEffects.Count; i++)
	{
	var e = Effect.CreateEffect<Effect>(PassedEffects[i]);
	// Unlike in OnEffectStart, effects spawned on a switch get Duration 0 before Init.
	e.Duration = 0;
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	_activeEffects.Add(e);
	}
	}
	else
	{
	for (int i = 0; i < FailedEffects.Count; i++)
	{
	var e = Effect.CreateEffect<Effect>(FailedEffects[i]);
	e.Duration = 0;
	e.Init(Caster, ProcessData);
	target.AddEffects(e);
	_activeEffects.Add(e);
	}
	}
	}
	return base.OnEffectTrigger (target);
	}
}
}
