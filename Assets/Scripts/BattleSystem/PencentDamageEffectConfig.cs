/*
 * Wraps another effect config as the base damage, together with a factor, for PencentDamageEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class PencentDamageEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (PencentDamageEffect);
        }

        [ConfigComment("基础伤害")]
        public readonly BattleEffectConfig BaseDamage;

        [ConfigComment("伤害系数")]
        public readonly double Pencent=1;

    }
}
