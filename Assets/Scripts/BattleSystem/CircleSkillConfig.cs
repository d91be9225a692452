/*
 * Builds a CircleSkill from the effect skill settings plus an inner attack radius.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class CircleSkillConfig:EffectSkillConfig
    {
        [ConfigComment("攻击内圆半径")] public readonly double AttackInnerRange; //攻击内圆半径
        /// <summary>
        /// GetObject calls the virtual SetData, so the override below runs and the inner radius is
        /// included.
        /// </summary>
        public override BattleSkill GetObject()
        {
            var skill=new CircleSkill();
            SetData(skill);
            return skill;
        }

        /// <summary>
        /// The argument must be a CircleSkill, or the cast throws; base data is copied before
        /// AttackInnerRange.
        /// </summary>
        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            var circleSkill = (CircleSkill) battleSkill;
            circleSkill.AttackInnerRange = AttackInnerRange;
        }
    }
}
