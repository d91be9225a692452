/*
 * Lists skill configs to cast and a position flag, for SkillCastEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class SkillCastEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (SkillCastEffect);
        }

        [ConfigComment("触发的技能组")]
        public readonly BattleSkillConfig[] CasterSkills;

        [ConfigComment("是否在效果受击者的位置触发技能")]
        public readonly bool IsCoverPos;

    }
}
