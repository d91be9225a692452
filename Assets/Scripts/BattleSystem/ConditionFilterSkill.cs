/*
 * Keeps every candidate that passes the EffectSkill range and mask filters and only reorders them
 * by SortStyle and SortOrder, so MaxHitCount then takes the first ones in that order.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 队列技能，从一组目标中查找符合条件
    /// 的目标
    /// </summary>
    public class ConditionFilterSkill : EffectSkill
    {
        /// <summary>
        /// 搜索目标的排序方式
        /// </summary>
        public ESortStyleType SortStyle = ESortStyleType.Random;

        /// <summary>
        /// 搜索目标的排序顺序
        /// </summary>
        public ESortOrderType SortOrder;

        protected override void TargetFilter(BattleRole caster, List<SceneObject> targets)
        {
            BattleUtils.BattleTargetSort(caster, targets, this.SortStyle, this.SortOrder);
        }
    }
}
