/*
 * Holds a single floating value for a FloatingEffect; the value is 0 when data leaves it unset.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class FloatingEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (FloatingEffect);
        }

        [ConfigComment("浮动值")]
        public readonly double FloatingValue;
    }
}
