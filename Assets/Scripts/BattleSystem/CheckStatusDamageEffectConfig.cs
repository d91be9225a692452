/*
 * Holds status conditions, all-or-any matching, a side flag and a damage factor for
 * CheckStatusDamageEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class CheckStatusDamageEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof(CheckStatusDamageEffect);
        }

        [ConfigComment("检查的状态条件")]
        public readonly ERoleStatus[] CheckStatus;

        [ConfigComment("是否同时满足条件，如果是，则必须满足所有状态条件，如果否，则满足至少一个即可")]
        public readonly bool IsCombine;

        [ConfigComment("是否自己是被施加效果的角色")]
        public readonly bool IsForSelf;

        [ConfigComment("伤害系数")]
        public readonly double DamageFactor;
    }
}
