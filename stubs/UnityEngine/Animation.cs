// Stand-in for Unity: the legacy Animation component and Animator, as plain state (clips play on the frame clock, nothing moves).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; }
        public WrapMode wrapMode { get; set; }
    }

    public class TrackedReference
    {
        public static bool operator ==(TrackedReference x, TrackedReference y)
        {
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(TrackedReference x, TrackedReference y)
        {
            return !ReferenceEquals(x, y);
        }

        public static implicit operator bool(TrackedReference exists)
        {
            return !ReferenceEquals(exists, null);
        }

        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>One clip on an Animation; its time runs with Time.time while it plays.</summary>
    public sealed class AnimationState : TrackedReference
    {
        internal float m_StartTime;
        internal bool m_Playing;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool enabled { get; set; }

        public float length
        {
            get { return clip.length; }
        }

        public float time
        {
            get { return m_Playing ? (Time.time - m_StartTime) * speed : 0f; }
            set { m_StartTime = Time.time - (speed == 0f ? 0f : value / speed); }
        }

        internal bool IsRunning
        {
            get { return m_Playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); }
        }

        internal void Start()
        {
            m_Playing = true;
            enabled = true;
            m_StartTime = Time.time;
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        readonly Queue<string> m_Queue = new Queue<string>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get { return m_States.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return m_States.Exists(s => s.IsRunning);
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s == null ? null : s.clip;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(clip, newName));
        }

        public bool IsPlaying(string name)
        {
            Advance();
            AnimationState s = this[name];
            return s != null && s.IsRunning;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                return false;
            }
            Stop();
            s.Start();
            return true;
        }

        public AnimationState PlayQueued(string animation)
        {
            return PlayQueued(animation, QueueMode.CompleteOthers);
        }

        /// <summary>
        /// This returns the named clip's own state, while Unity makes and returns a separate queued
        /// copy, so changing speed or wrapMode on the result changes the clip itself.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                return null;
            }
            Advance();
            if (queue == QueueMode.PlayNow || !m_States.Exists(x => x.IsRunning))
            {
                Play(animation);
            }
            else
            {
                m_Queue.Enqueue(animation);
            }
            return s;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States)
            {
                s.m_Playing = false;
                s.enabled = false;
            }
            m_Queue.Clear();
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null)
            {
                s.m_Playing = false;
                s.enabled = false;
            }
        }

        /// <summary>
        /// Queued clips move on only when isPlaying, IsPlaying or PlayQueued is called. A queued
        /// clip starts at the moment of that call, not when the clip before it ended as in Unity,
        /// and with no such call it never starts.
        /// </summary>
        void Advance()
        {
            while (m_Queue.Count > 0 && !m_States.Exists(s => s.IsRunning))
            {
                string next = m_Queue.Dequeue();
                AnimationState s = this[next];
                if (s != null)
                {
                    s.Start();
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.GetEnumerator();
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public sealed class AnimationClipPair
    {
        public AnimationClip originalClip;
        public AnimationClip overrideClip;
    }

    public sealed class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly List<AnimationClipPair> m_Clips = new List<AnimationClipPair>();

        public AnimationClipPair[] clips
        {
            get { return m_Clips.ToArray(); }
            set { m_Clips.Clear(); m_Clips.AddRange(value); }
        }
    }

    /// <summary>Animator as plain state: the state last played; parameters come from a controller, which has none here.</summary>
    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public string currentState { get; private set; }

        public void Play(string stateName)
        {
            currentState = stateName;
        }

        public float GetFloat(string name)
        {
            return 0f;
        }
    }

    /// <summary>
    /// The body is empty: Unity's AnimationCurve holds keyframes and can evaluate them, while this
    /// one carries nothing.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
    }
}
