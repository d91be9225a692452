/*
 * Holds the shield amount inputs, a use count and a break visual, for ShieldEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class ShieldEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (ShieldEffect);
        }

        [ConfigComment("护盾固定值")]
        public readonly double FixedShield;
        
        /// <summary>
        /// ExtraProp and ExtraPropFactor are separate arrays, like the bonus pairs in
        /// DamageEffectConfig and HealEffectConfig.
        /// </summary>
        [ConfigComment("护盾值的加成属性")] public readonly ERoleProperty[] ExtraProp;

        [ConfigComment("护盾值的属性加成系数")]
        public readonly double[] ExtraPropFactor;

        [ConfigComment("护盾加成类型")]
        public readonly EAttackType ShieldType = EAttackType.StrengthSkill;

        [ConfigComment("护盾次数，为0则无限次")]
        public readonly int ShieldCount;

        /// <summary>
        /// Carries a ConfigAsset attribute in addition to ConfigComment; the string is null when
        /// unset.
        /// </summary>
        [ConfigComment("护盾破碎特效")]
        [ConfigAsset]
        public readonly string ShieldBreakEffect;
    }
}
