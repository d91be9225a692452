/*
 * Holds one rage value for a RageEffect; it is 0 when data leaves it unset.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class RageEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (RageEffect);
        }

        [ConfigComment("怒气")]
        public readonly double RageValue;
    }
}
