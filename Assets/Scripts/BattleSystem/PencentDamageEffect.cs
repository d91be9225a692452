/*
 * Applies another damage effect scaled by a percentage. On start it creates the configured
 * BaseDamage effect. Only if that effect is a DamageEffect does it initialise it with this
 * effect's Caster and ProcessData, listen on the target's EffectBeAdd event to set DamageFactor to
 * Pencent, and add it to the target.
 */
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 根据百分比计算伤害值
    /// </summary>
    public class PencentDamageEffect : BattleEffect
    {
        public PencentDamageEffect(long id) : base(id) { }

        public ReflectionData<Effect> BaseDamage;

        public double Pencent = 1;

        public PencentDamageEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (PencentDamageEffectConfig)args[0];
            BaseDamage = config.BaseDamage.GetObject();
            Pencent = config.Pencent;
            // Negative values become 0; for example, Pencent 0.5 halves a base result of 200 to
            // 100.
            if (Pencent < 0) Pencent = 0;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            var dmgEffect = Effect.CreateEffect<Effect>(BaseDamage);
            if (dmgEffect is DamageEffect)
            {
                dmgEffect.Init(Caster, ProcessData);
                // Registered before AddEffects so the listener already exists when the add event
                // for dmgEffect is raised.
                target.AddEvent(EAvatarEvent.EffectBeAdd, (args) =>
                {
                    DamageEffect effect = args[1] as DamageEffect;
                    if (effect != null)
                    {
                        effect.DamageFactor = Pencent;
                    }
                }, true, false);

                target.AddEffects(dmgEffect);
            }
        }


    }
}
