using System;
using System.Collections.Generic;
using BattleSystem;

namespace YoukiaCore
{
    /// <summary>The objects of one battle: updates them once a frame in the order they were added, finds them by filter, numbers them.</summary>
    public class BattleScene : YKEvent
    {
        public delegate bool QueryFilter(SceneObject obj, object userData);

        class Timer
        {
            public double Duration;
            public double Elapsed;
            public Action Func;
            public int Loop;
            public int Count;
        }

        readonly List<SceneObject> _objects = new List<SceneObject>();
        readonly List<Timer> _timers = new List<Timer>();
        readonly Action<float, Action, int> _addTimer;
        long _uuid;

        public BattleScene()
        {
            _addTimer = (duration, func, loop) => _timers.Add(new Timer { Duration = duration, Func = func, Loop = loop });
        }

        public long GenerateUUID()
        {
            return ++_uuid;
        }

        public void AddObject(SceneObject obj)
        {
            if (_objects.Contains(obj))
                return;
            obj.Scene = this;
            if (obj.UUID == 0)
                obj.UUID = (ulong)GenerateUUID();
            _objects.Add(obj);
            DispatchEvent(ESceneEvent.ObjectAdd, obj);
        }

        public void RemoveObject(SceneObject obj)
        {
            if (_objects.Remove(obj))
                DispatchEvent(ESceneEvent.ObjectRemove, obj);
        }

        /// <summary>
        /// One frame: the timers that the scene's objects started advance by a frame and are called when due,
        /// then the enabled objects that were in the scene when the frame began (and still are) update.
        /// </summary>
        public void Update()
        {
            CountTimers(() =>
            {
                Timer[] timers = _timers.ToArray();
                for (int i = 0; i < timers.Length; i++)
                {
                    Timer timer = timers[i];
                    timer.Elapsed += LateUpdateManager.UpdateInterval;
                    if (timer.Elapsed < timer.Duration)
                        continue;
                    timer.Elapsed -= timer.Duration;
                    timer.Count++;
                    if (timer.Loop > 0 && timer.Count >= timer.Loop)
                        _timers.Remove(timer);
                    timer.Func();
                }
                SceneObject[] objects = _objects.ToArray();
                for (int i = 0; i < objects.Length; i++)
                {
                    if (objects[i].Enable && _objects.Contains(objects[i]))
                        objects[i].Update();
                }
            });
        }

        /// <summary>
        /// An event of the scene; a duel's start and end and a stratagem's cast run their listeners on the game's time: the battle
        /// page's shows and the story after the duel (GameStoryManager.AfterSolo) pause the battle's frames and wait on the timers
        /// they add (BattleManager._onDuelStart, BattleInfoUIComponent._onThirtySixCast, the story's window loads), which the frames
        /// would never count
        /// </summary>
        public new void DispatchEvent(object type, params object[] args)
        {
            Action<float, Action, int> frameTimer = TimerManager.FrameTimer;
            if (EBattleEvent.DuelStart.Equals(type) || EBattleEvent.DuelEnd.Equals(type) || EBattleEvent.ThirtySixSkillCast.Equals(type))
                TimerManager.FrameTimer = null;
            try
            {
                base.DispatchEvent(type, args);
            }
            finally
            {
                TimerManager.FrameTimer = frameTimer;
            }
        }

        /// <summary>Runs body with the timers that it adds to TimerManager kept by this scene and counted in its frames, so that a replay times them alike.</summary>
        internal void CountTimers(Action body)
        {
            Action<float, Action, int> outer = TimerManager.FrameTimer;
            TimerManager.FrameTimer = _addTimer;
            try
            {
                body();
            }
            finally
            {
                TimerManager.FrameTimer = outer;
            }
        }

        /// <summary>Adds to buffer the objects whose Mask shares a bit with mask (only enabled ones if enabledOnly) and that filter accepts.</summary>
        public List<SceneObject> Query(List<SceneObject> buffer, QueryFilter filter, object userData, uint mask, bool enabledOnly)
        {
            buffer = buffer ?? new List<SceneObject>();
            for (int i = 0; i < _objects.Count; i++)
            {
                SceneObject obj = _objects[i];
                if ((obj.Mask & mask) == 0 || enabledOnly && !obj.Enable)
                    continue;
                if (filter == null || filter(obj, userData))
                    buffer.Add(obj);
            }
            return buffer;
        }

        public List<T> Query<T>(List<T> buffer, Predicate<T> filter) where T : SceneObject
        {
            buffer = buffer ?? new List<T>();
            for (int i = 0; i < _objects.Count; i++)
            {
                T obj = _objects[i] as T;
                if (obj != null && (filter == null || filter(obj)))
                    buffer.Add(obj);
            }
            return buffer;
        }

        public List<T> Query<T>(List<T> buffer, Predicate<T> filter, uint mask, bool enabledOnly) where T : SceneObject
        {
            return Query<T>(buffer, obj => (obj.Mask & mask) != 0 && (!enabledOnly || obj.Enable) && (filter == null || filter(obj)));
        }
    }
}
