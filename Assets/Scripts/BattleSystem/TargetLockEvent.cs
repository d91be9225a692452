/*
 * Skill event that fills a target list stored in processData under "TargetLock", for later steps
 * that share the same dictionary. OnEvent reuses and clears that list if the key exists, or adds a
 * new one. It then runs four stages in order: collect roles of the configured relation, filter
 * them by squared range, position mask and object mask, sort them by the configured style and
 * order, and cut the list to MaxHitCount.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 锁定动态目标的战斗技能类
    /// </summary>
    public class TargetLockEvent : BattleSkill
    {
        /// <summary>
        /// Only the square is stored and AttackRange takes the root on each read, so setting -5
        /// stores 25 and reads back as 5.
        /// </summary>
        private double _attackRangeSquared;

        #region 范围

        /// <summary>
        /// 攻击距离的平方（以攻击者位置为原点）
        /// </summary>
        public double AttackRangeSquared
        {
            get
            {
                return _attackRangeSquared;
            }
        }

        /// <summary>
        /// 攻击距离（以机器人位置为原点）
        /// </summary>
        public double AttackRange
        {
            get{ 
                return Math.Sqrt(_attackRangeSquared);   
            }
            set{
                _attackRangeSquared = value*value;
            }
        }

        #endregion

        #region 排序

        /// <summary>
        /// 机器人锁定目标的排序对象方式
        /// </summary>
        public ESortStyleType SortStyle = ESortStyleType.Random;
        /// <summary>
        /// 排序方向
        /// </summary>
        public ESortOrderType SortOrder;

        #endregion

        #region 位置

        /// <summary>
        /// 目标类型
        /// </summary>
        public ERoleRelationType RelationType = ERoleRelationType.Enemy;

        /// <summary>
        /// 锁定物体的位置类型限制
        /// </summary>
        public uint TargetPosLimit = uint.MaxValue;

        #endregion

        #region 类型

        /// <summary>
        /// 锁定目标的物体类型限制
        /// </summary>
        public uint HitObjectMask = uint.MaxValue;

        #endregion

        /// <summary>
        /// 攻击的最大目标数
        /// </summary>
        public uint MaxHitCount = 0;

        /// <summary>
        /// 优先锁定悬浮目标
        /// </summary>
        public bool FloatingPrefer = false;

        public override void OnEvent(Avatar avatar, Dictionary<string, object> processData)
        {
            BattleRole role = (BattleRole)avatar;
            object temp;
            // An existing list is cleared and refilled in place, so anything holding that list
            // sees the new targets; a value of another type under the key throws on the cast.
            if (processData.TryGetValue("TargetLock", out temp))
            {
                List<SceneObject> lockTargets = (List<SceneObject>)temp;
                lockTargets.Clear();
            }
            else
            {
                temp = new List<SceneObject>();
                processData.Add("TargetLock", temp);
            }
            List<SceneObject> targets = (List<SceneObject>)temp;

            #region 查找阶段
            role.GetInteractiveAvatars(RelationType, targets, true);
            #endregion

            #region 过滤阶段
            BattleUtils.BattleTargetFliter(avatar, targets, _attackRangeSquared, TargetPosLimit, HitObjectMask);
            #endregion

            #region 排序阶段
            BattleUtils.BattleTargetSort(role, targets, SortStyle, SortOrder);
            #endregion

            #region 截取阶段
            // 0 means no cap; with MaxHitCount 3 and 5 targets, RemoveRange(3, 2) keeps the first
            // three after sorting.
            if (MaxHitCount != 0 && MaxHitCount < targets.Count)
            {
                targets.RemoveRange((int)MaxHitCount, (int)(targets.Count - MaxHitCount));
            }
            #endregion
        }
    }
}
