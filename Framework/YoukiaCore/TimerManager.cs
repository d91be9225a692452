/*
 * Keeps a list of repeating or counted timers, which a persistent updater object advances every
 * frame. AddTimer creates that object on first use. While FrameTimer is set, new timers go to that
 * delegate instead and never enter the list. Removing a timer both flags it Removed and takes it
 * out of the list. A timer already copied into the current Update snapshot is therefore skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace YoukiaCore
{
    /// <summary>
    /// 定时器：每帧累加时间，到时调用回调；Update 由挂在常驻物体上的 TimerManagerUpdater 每帧调用
    /// </summary>
    public static class TimerManager
    {
        /// <summary>
        /// Loop 0 means unlimited. Count records firings, and Elapsed carries leftover time from
        /// one firing to the next.
        /// </summary>
        private class Timer
        {
            public float Duration;
            public Action Func;
            public bool Once;
            public bool UnscaledTime;
            public int Loop;
            public int Count;
            public float Elapsed;
            public bool Removed;
        }

        private static readonly List<Timer> _timers = new List<Timer>();

        private static TimerManagerUpdater _updater;

        /// <summary>
        /// 战斗场景更新时设置：期间添加的定时器交给场景，按战斗帧计时（参数：间隔、回调、调用次数）
        /// </summary>
        [ThreadStatic]
        public static Action<float, Action, int> FrameTimer;

        /// <summary>
        /// 添加定时器
        /// </summary>
        /// <param name="nDuration">间隔（秒）</param>
        /// <param name="actionFunc">到时回调</param>
        /// <param name="isOnce">只调用一次</param>
        /// <param name="isUseUnScaleTime">不受 Time.timeScale 影响</param>
        /// <param name="nLoop">调用次数，0 为不限（isOnce 时为一次）</param>
        public static void AddTimer(float nDuration, Action actionFunc, bool isOnce = false, bool isUseUnScaleTime = false, int nLoop = 0)
        {
            if (FrameTimer != null)
            {
                // isOnce forces a count of 1 whatever nLoop says, matching the Loop stored below.
                FrameTimer(nDuration, actionFunc, isOnce ? 1 : nLoop);
                return;
            }
            // The updater is created lazily and marked DontDestroyOnLoad, so the list keeps
            // advancing across scene loads.
            if (_updater == null)
            {
                GameObject go = new GameObject("TimerManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _updater = go.AddComponent<TimerManagerUpdater>();
            }
            _timers.Add(new Timer
            {
                Duration = nDuration,
                Func = actionFunc,
                Once = isOnce,
                UnscaledTime = isUseUnScaleTime,
                Loop = isOnce ? 1 : nLoop
            });
        }

        /// <summary>
        /// 移除以该回调添加的全部定时器
        /// </summary>
        public static void RemoveTimer(Action _CallBack)
        {
            // Walks backwards so RemoveAt does not skip entries. Delegates compare by method and
            // target, so an equal delegate removes timers added with a different instance.
            for (int i = _timers.Count - 1; i >= 0; i--)
            {
                if (_timers[i].Func == _CallBack)
                {
                    _timers[i].Removed = true;
                    _timers.RemoveAt(i);
                }
            }
        }

        public static void Dispose()
        {
            foreach (Timer timer in _timers)
            {
                timer.Removed = true;
            }
            _timers.Clear();
        }

        /// <summary>
        /// 推进全部定时器
        /// </summary>
        public static void Update(float deltaTime, float unscaledDeltaTime)
        {
            // The snapshot lets callbacks add or remove timers during the loop. Timers added here
            // first advance on the next frame.
            Timer[] timers = _timers.ToArray();
            foreach (Timer timer in timers)
            {
                if (timer.Removed)
                {
                    continue;
                }
                // A timer fires at most once per frame and keeps the remainder. With Duration 1
                // and a delta of 2.5, it fires and holds 1.5, then fires again next frame.
                timer.Elapsed += timer.UnscaledTime ? unscaledDeltaTime : deltaTime;
                if (timer.Elapsed < timer.Duration)
                {
                    continue;
                }
                timer.Elapsed -= timer.Duration;
                timer.Count++;
                // With Loop 3, the timer fires on counts 1, 2 and 3. It leaves the list before the
                // third callback runs, so a new timer that callback adds is not affected.
                if (timer.Loop > 0 && timer.Count >= timer.Loop)
                {
                    timer.Removed = true;
                    _timers.Remove(timer);
                }
                // An exception from a callback ends this Update, so later timers in the snapshot
                // wait for the next frame.
                timer.Func();
            }
        }
    }

    /// <summary>
    /// 每帧推进 TimerManager
    /// </summary>
    public class TimerManagerUpdater : MonoBehaviour
    {
        void Update()
        {
            // Both deltas are passed so that each timer can choose scaled or unscaled time.
            TimerManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
