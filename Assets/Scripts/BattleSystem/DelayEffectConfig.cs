/*
 * Holds a delay time and the effects released after it, for DelayEffect.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class DelayEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof(DelayEffect);
        }

        [ConfigComment("延迟释放时间")]
        public readonly double Delaytime;

        [ConfigComment("延迟释放特效列表")]
        public readonly List<BattleEffectConfig> DelayEffects;
    }
}
