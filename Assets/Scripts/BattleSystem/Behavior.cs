/*
 * Base for a character action laid out on a timeline. Action events are registered at time points,
 * whose keys are kept in the sorted AwakeTimes list, and OnBehaviorActivity fires them as Avatar's
 * update passes each point. ProcessData is a fresh dictionary for each run: it is created in
 * OnBehaviorStart, handed to every event, and dropped in OnBehaviorEnd. By default a behavior can
 * always start, refuses unforced interrupts, never ends on its own, and has a Duration of 0,
 * meaning no time limit.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public abstract class Behavior : Avatar.BattleTimer
    {
        //行动的时间线
        protected readonly List<double> _awakeTimes = new List<double>();
        /// <summary>
        /// Events are keyed by the exact time value, and Avatar looks them up with the awake time
        /// it fired, so keys and AwakeTimes entries must stay identical.
        /// </summary>
        protected readonly Dictionary<double, List<IActionEvent>> _actionEvents = new Dictionary<double, List<IActionEvent>>();
        protected Dictionary<string, object> ProcessData;
        private double _duration;
        protected Behavior()
        {
            _duration = 0;
        }

        public virtual double Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public List<double> AwakeTimes
        {
            get
            {
                return _awakeTimes;
            }
        }

        public void AddActionEvent(double time, IActionEvent eEvent)
        {
            // A new time is appended and the list is re-sorted so that UpdateBehavior fires times
            // in ascending order; several events at one time share a list and run in insertion
            // order.
            if (!_actionEvents.ContainsKey(time))
            {
                AwakeTimes.Add(time);
                AwakeTimes.Sort();
            }
            List<IActionEvent> list;
            if (!_actionEvents.TryGetValue(time, out list))
            {
                list = new List<IActionEvent>();
                _actionEvents[time] = list;
            }
            list.Add(eEvent);
        }

        public void RemoveActionEvent(double time)
        {
            // Drops every event registered at that time, not just one.
            _actionEvents.Remove(time);
            AwakeTimes.Remove(time);
        }


        /// <summary>
        /// 行动开始触发函数
        /// </summary>
        /// <param name="avatar">执行行动的角色</param>
        public virtual void OnBehaviorStart(Avatar avatar)
        {
            // Activity events receive this dictionary only between start and end; after
            // OnBehaviorEnd it is null.
            ProcessData = new Dictionary<string, object>();
        }
        /// <summary>
        /// 行动活动触发函数
        /// </summary>
        /// <param name="avatar">执行行动的角色</param>
        /// <param name="time">关键帧触发时间节点</param>
        public virtual void OnBehaviorActivity(Avatar avatar, double time)
        {
            List<IActionEvent> list;
            if (_actionEvents.TryGetValue(time, out list))
            {
                for (int n = 0; n < list.Count; n++)
                {
                    // Each event runs first, then a BehaviorActivity event naming it is dispatched
                    // on the avatar.
                    list[n].OnEvent(avatar, ProcessData);
                    avatar.DispatchEvent(EAvatarEvent.BehaviorActivity, avatar, this, list[n]);
                }
            }
        }
        /// <summary>
        /// 行动更新触发函数
        /// </summary>
        /// <param name="avatar">执行行动的角色</param>
        /// <returns>返回行动是否应该继续</returns>
        public virtual bool OnBehaviorUpdate(Avatar avatar)
        {
            return true;
        }
        /// <summary>
        /// 行动结束触发函数
        /// </summary>
        /// <param name="avatar">执行行动的角色</param>
        public virtual void OnBehaviorEnd(Avatar avatar)
        {
            ProcessData = null;
        }
        /// <summary>
        /// 行动刷新触发函数
        /// </summary>
        /// <param name="avatar">执行行动的角色</param>
        public virtual void OnBehaviorRefresh(Avatar avatar, Behavior incomingBehavior)
        {
        }
        /// <summary>
        /// 行动是否允许被其他行动中断？
        /// </summary>
        public virtual bool OnBehaviorInterrupt(Behavior incomingBehavior)
        {
            // Returning false means DoBehavior switches away from this behavior only when forced.
            return false;
        }
        /// <summary>
        /// 行动开始执行前条件判定触发函数
        /// </summary>
        /// <param name="avatar">执行行动的角色</param>
        public virtual bool StartConditionCheck(Avatar avatar)
        {
            return true;
        }
    }
}
