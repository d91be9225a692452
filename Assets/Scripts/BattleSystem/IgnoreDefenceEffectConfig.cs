/*
 * Lists attack types and a side flag for IgnoreDefenceEffect.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class IgnoreDefenceEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (IgnoreDefenceEffect);
        }

        [ConfigComment("无视防御的攻击类型")]
        public readonly List<EAttackType> AttackType;

        [ConfigComment("是否自己是被施加效果的角色")]
        public readonly bool IsForSelf;
    }
}
