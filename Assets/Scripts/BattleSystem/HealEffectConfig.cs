/*
 * Holds a fixed heal amount plus property bonuses and their factors, for HealEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class HealEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (HealEffect);
        }

        [ConfigComment("固定治疗值")]
        public readonly double FixedHeal;

        [ConfigComment("加成属性")]
        public readonly ERoleProperty[] SkillProperties;

        [ConfigComment("加成系数")]
        public readonly double[] SkillFactors;

        [ConfigComment("治疗加成类型")]
        public readonly EAttackType HealType=EAttackType.StrengthSkill;
    }
}
