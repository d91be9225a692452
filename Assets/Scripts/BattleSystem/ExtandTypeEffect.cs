/*
 * While active, lengthens by Overtime the Duration of battle effects reported through the avatar's
 * effect-add events, when their type mask matches TargetTypes.
 */
using YoukiaCore;
namespace BattleSystem {
public class ExtandTypeEffect:BattleEffect {
	public override void SetData(params object [] args) {
	base.SetData (args);
	var config = (ExtandTypeEffectConfig)args[0];
	TargetTypes = YKUtils.CombineMask<EEffectType>(config.TargetTypes);
	Overtime = config.OverTime;
	IsForSelf = config.IsForSelf;
	}
	public uint TargetTypes;
	public double Overtime;
	public bool IsForSelf;
	public ExtandTypeEffect(long id) : base(id) {
	}

	public ExtandTypeEffect () {
	}
	public override void OnEffectStart (Avatar target)
	{
	base.OnEffectStart (target);
	// IsForSelf selects EffectBeAdd, otherwise EffectAdd; OnEffectEnd must remove the same event
	// with the same handler.
	target.AddEvent(IsForSelf?EAvatarEvent.EffectBeAdd:EAvatarEvent.EffectAdd, OnEffect);
	}
	public override void OnEffectEnd (Avatar target)
	{
	base.OnEffectEnd (target);
	target.RemoveEvent(IsForSelf?EAvatarEvent.EffectBeAdd:EAvatarEvent.EffectAdd, OnEffect);
	}
	void OnEffect (params object[] args)
	{
	var effect = (Effect)args [1];
	if(effect is BattleEffect){
	var effectApplicated=(BattleEffect)effect;
	// TargetTypes 0 matches every battle effect; otherwise any shared bit is enough, so 0b0101
	// against an effect mask of 0b0100 matches.
	if((TargetTypes&effectApplicated.EffectTypeMask)!=0||TargetTypes==0){
	effectApplicated.Duration+=Overtime;
	}
	}
	}
}}
