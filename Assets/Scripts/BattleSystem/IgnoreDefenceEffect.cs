/*
 * While active, marks damage effects reported through the avatar's effect-add events to ignore
 * defence when their AttackType is in the configured list.
 */
using System.Collections.Generic;
using YoukiaCore;
namespace BattleSystem {
public class IgnoreDefenceEffect:BattleEffect {
	public override void SetData (params object[] args)
	{
	base.SetData (args);
	var config = (IgnoreDefenceEffectConfig)args [0];
	attackTypes = config.AttackType;
	IsForSelf=config.IsForSelf;
	}
	List<EAttackType> attackTypes=new List<EAttackType>();
	bool IsForSelf;
	public override void OnEffectStart (Avatar target)
	{
	base.OnEffectStart (target);

		target.AddEvent(IsForSelf?EAvatarEvent.EffectBeAdd:EAvatarEvent.EffectAdd, OnEffect);
	}
	public override void OnEffectEnd (Avatar target)
	{
	base.OnEffectEnd (target);
	target.RemoveEvent(IsForSelf?EAvatarEvent.EffectBeAdd:EAvatarEvent.EffectAdd, OnEffect);
	}
	void OnEffect (params object[] args)
	{
	var role = (BattleRole)args [0];
	var effect = (Effect)args [1];
	if(effect is DamageEffect){
	var damageEffect=(DamageEffect)effect;
	// Effects of other types, and damage of unlisted attack types, pass through unchanged; the
	// handler only ever sets the flag to true.
	if(attackTypes.Contains (damageEffect.AttackType)){
	damageEffect.IsIgnoreDef=true;
	}
	}
	}
}
}
