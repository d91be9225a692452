/*
 * Lists the statuses and effect types that a DispelEffect targets.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class DispelEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (DispelEffect);
        }

        [ConfigComment("指定驱散的状态")]
        public readonly ERoleStatus[] DispelEffectStatus;

        [ConfigComment("指定驱散的效果类型")]
        public readonly EEffectType[] DispelEffectTypes;
    }
}
