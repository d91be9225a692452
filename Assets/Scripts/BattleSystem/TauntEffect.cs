/*
 * Makes the target lock its aggro onto the caster while this effect lasts and clears the lock when
 * it ends; when the target is the caster, neither step runs.
 */
namespace BattleSystem{
	public class TauntEffect:BattleEffect {
		public TauntEffect(long id) : base(id) {
		}

		public TauntEffect () {
		}
	public override void SetData(params object [] args) {
	base.SetData (args);
	}
	public override void OnEffectStart(Avatar target)
	{
	base.OnEffectStart(target);
	if(target!=Caster)
	((BattleRole)target).Aggro.SetLockTarget((BattleRole)Caster);
	}
	public override void OnEffectEnd (Avatar target)
	{
	base.OnEffectEnd (target);
	if(target!=Caster)
	((BattleRole)target).Aggro.SetLockTarget (null);
	}
}
}
