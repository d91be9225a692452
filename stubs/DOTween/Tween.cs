// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences that move their values over the engine's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// In this stub the fields are internal and there is no timeScale, onPlay, onPause,
    /// onStepComplete or onKill, unlike DOTween, whose Tween exposes id, target, isBackwards,
    /// timeScale and those callbacks as public fields.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = DOTween.defaultEaseType;
        internal float delay;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal TweenCallback onStart, onUpdate, onComplete, onRewind;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal Sequence sequenceParent;
        internal bool withCallbacks;
        internal float elapsedDelay;
        // Position on the whole timeline: completed loops * duration + position in the current loop.
        internal float fullPosition;

        internal float FullDuration()
        {
            return loops < 0 ? float.PositiveInfinity : duration * loops;
        }

        // The start value is read when the tween first plays, as DOTween does.
        internal virtual void Startup()
        {
        }

        // Shows the tween at this point of one loop (0..1, before easing); loopIndex counts the loops done.
        internal abstract void Apply(float t, int loopIndex);

        internal void Update(float deltaTime)
        {
            if (!isBackwards && elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                    return;
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(isBackwards ? fullPosition - deltaTime : fullPosition + deltaTime, true);
        }

        internal void Goto(float to, bool withCallbacks)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (withCallbacks && !playedOnce)
            {
                playedOnce = true;
                onStart?.Invoke();
            }
            // A point before the start (to < 0) shows the start, even of a tween that takes no time.
            float full = FullDuration();
            fullPosition = Math.Max(0, Math.Min(to, full));
            bool wasComplete = isComplete;
            this.withCallbacks = withCallbacks;
            isComplete = to >= 0 && fullPosition >= full;
            if (duration <= 0)
            {
                Apply(isComplete ? 1 : 0, 0);
            }
            else
            {
                int loopIndex = (int)Math.Floor(fullPosition / duration);
                float position = fullPosition - loopIndex * duration;
                if (isComplete)
                {
                    loopIndex = loops - 1;
                    position = duration;
                }
                Apply(position / duration, loopIndex);
            }
            if (!withCallbacks)
                return;
            onUpdate?.Invoke();
            if (isBackwards && fullPosition <= 0)
            {
                isPlaying = false;
                onRewind?.Invoke();
            }
            else if (!isBackwards && isComplete && !wasComplete)
            {
                isPlaying = false;
                onComplete?.Invoke();
                if (autoKill && isComplete && sequenceParent == null)
                    DOTween.DoKill(this);
            }
        }

        internal void Rewind(bool includeDelay)
        {
            bool moved = fullPosition > 0 || isComplete;
            isPlaying = false;
            isBackwards = false;
            if (includeDelay)
                elapsedDelay = 0;
            if (startupDone)
                Goto(-1, false);
            isComplete = false;
            if (moved)
                onRewind?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public float end;
            public Tween tween;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private float m_Shown;

        internal Sequence()
        {
            // A sequence has no ease of its own unless one is set.
            easeType = Ease.Linear;
        }

        internal void Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            t.sequenceParent = this;
            t.isPlaying = false;
            float start = atPosition + t.delay;
            float end = start + t.duration * Math.Max(1, t.loops);
            m_Items.Add(new Item { start = start, end = end, tween = t });
            duration = Math.Max(duration, end);
        }

        internal bool HasDestroyedTarget()
        {
            return m_Items.Exists(i => i.tween.target is UnityEngine.Object o && o == null || i.tween is Sequence s && s.HasDestroyedTarget());
        }

        internal void AppendInterval(float interval)
        {
            duration += interval;
        }

        internal override void Apply(float t, int loopIndex)
        {
            bool backwards = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
            float to = duration * DOTween.Evaluate(easeType, backwards ? 1 - t : t);
            bool forwards = to >= m_Shown;
            float from = m_Shown;
            m_Shown = to;
            for (int i = 0; i < m_Items.Count; i++)
            {
                Item item = m_Items[forwards ? i : m_Items.Count - 1 - i];
                bool touched = forwards ? item.start <= to && item.end >= from : item.end >= to && item.start <= from;
                // Going back to or past its start rewinds a nested tween to its start.
                float local = to - item.start;
                if (touched && item.tween.active)
                    item.tween.Goto(!forwards && local <= 0 ? -1 : local, withCallbacks);
            }
        }

        internal void KillNested()
        {
            foreach (Item item in m_Items)
                item.tween.active = false;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Here the getter, setter, start and end values are private and each value is blended by a
    /// passed-in function, unlike DOTween's TweenerCore, which exposes startValue, endValue,
    /// getter, setter and plugOptions as public fields and computes values through a plugin.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> m_Getter;
        private readonly DOSetter<T1> m_Setter;
        private readonly Func<T1, T2, float, T1> m_Lerp;
        private readonly T2 m_EndValue;
        private T1 m_StartValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_EndValue = endValue;
            m_Lerp = lerp;
            this.duration = duration;
        }

        internal override void Startup()
        {
            m_StartValue = m_Getter();
        }

        internal override void Apply(float t, int loopIndex)
        {
            bool backwards = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
            m_Setter(m_Lerp(m_StartValue, m_EndValue, DOTween.Evaluate(easeType, backwards ? 1 - t : t)));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// These option structs have no fields in this stub, unlike DOTween, where FloatOptions and
    /// VectorOptions carry snapping and ColorOptions carries alphaOnly, so no plugin setting can be
    /// stored here.
    /// </summary>
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
    public struct NoOptions { }
}
