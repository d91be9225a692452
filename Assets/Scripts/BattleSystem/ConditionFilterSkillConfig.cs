/*
 * Builds a ConditionFilterSkill from the effect skill settings plus a sort style and a sort order.
 * GetObject creates the skill, and the overridden SetData copies base data before the two sort
 * fields.
 */
using System;
using BattleSystem;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class ConditionFilterSkillConfig:EffectSkillConfig
    {

        [ConfigComment("排序次序：HightToLow 从高到低；LowToHight 从低到高")]
        public readonly ESortOrderType SortOrder;

        [ConfigComment("排序类型：Aggro 仇恨值；HP 血量；HPPercent 血量百分比；Random 随机；Attack 攻击力；Distance 距离")]
        public readonly ESortStyleType SortStyle = ESortStyleType.Random;
        public override BattleSkill GetObject()
        {
            var skill=new ConditionFilterSkill();
            SetData(skill);
            return skill;
        }

        /// <summary>
        /// Throws InvalidCastException if the skill passed in is not a ConditionFilterSkill.
        /// </summary>
        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            var conditionFilterSkill = (ConditionFilterSkill) battleSkill;
            conditionFilterSkill.SortOrder = SortOrder;
            conditionFilterSkill.SortStyle = this.SortStyle;
        }
    }
}
