/*
 * Builds a RaySkill from the effect skill settings plus a line width that defaults to 1.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class RaySkillConfig:EffectSkillConfig
    {
        [ConfigComment("直线攻击宽度")]
        public readonly double Width=1;
        public override BattleSkill GetObject()
        {
            var skill=new RaySkill();
            SetData(skill);
            return skill;
        }

        /// <summary>
        /// Needs a RaySkill argument, otherwise the cast throws; Width is copied after the base
        /// data.
        /// </summary>
        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            var raySkill = (RaySkill) battleSkill;
            raySkill.Width = Width;
        }
    }
}
