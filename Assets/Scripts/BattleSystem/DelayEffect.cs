/*
 * Holds a list of other effects and adds them to the target after a delay. SetData builds the list
 * from the config, and OnEffectStart turns DelayTime into this effect's Duration. When the effect
 * ends, each listed effect is created fresh, initialised with the same Caster and shared
 * ProcessData, and added to the target.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class DelayEffect : BattleEffect
    {
        public DelayEffect(long id) : base(id) { }

        public List<ReflectionData<Effect>> Effects = new List<ReflectionData<Effect>>();
        public double DelayTime;

        public DelayEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (DelayEffectConfig)args[0];

            DelayTime = config.Delaytime;
            var effects = new List<ReflectionData<Effect>>();
            for (int i = 0; i < config.DelayEffects.Count; i++)
            {
                effects.Add(config.DelayEffects[i].GetObject());
            }
            // Appends, so entries from an earlier SetData call remain in Effects.
            Effects.AddRange(effects);
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            Duration = DelayTime;
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);
            foreach (var item in Effects)
            {
                var effect = Effect.CreateEffect<Effect>(item);
                effect.Init(Caster, ProcessData);
                target.AddEffects(effect);
            }
        }

        public override bool OnEffectTrigger(Avatar target)
        {
            return Duration != 0;
        }
    }
}
