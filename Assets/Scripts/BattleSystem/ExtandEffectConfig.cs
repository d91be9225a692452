/*
 * Names statuses and an extra duration for ExtandEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class ExtandEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (ExtandEffect);
        }

        [ConfigComment("指定延长状态")]
        public readonly ERoleStatus[] TargetStatus;

        [ConfigComment("延长时间")]
        public readonly double OverTime;
    }
}
