/*
 * Builds a SectorSkill from the effect skill settings plus an attack angle.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class SectorSkillConfig:EffectSkillConfig
    {
        /// <summary>
        /// Defaults to 90 when unset and is copied into SectorSkill.Angle unchanged.
        /// </summary>
        [ConfigComment("扇形攻击角度")] 
        public readonly double Angle=90;

        public override BattleSkill GetObject()
        {
            var skill=new SectorSkill();
            SetData(skill);
            return skill;
        }

        /// <summary>
        /// Throws InvalidCastException for a skill that is not a SectorSkill.
        /// </summary>
        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            var sectorSkill = (SectorSkill) battleSkill;
            sectorSkill.Angle = Angle;
        }
    }
}
