// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): listeners kept in a list and called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Calls = new List<Delegate>();

        /// <summary>
        /// Clears every listener, since this stub has no listeners set in the Inspector; Unity's
        /// RemoveAllListeners leaves those persistent listeners in place.
        /// </summary>
        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            m_Calls.RemoveAll(c => c.Equals(call));
        }

        // A copy, so that a listener may add or remove listeners while the event runs.
        protected Delegate[] Calls()
        {
            return m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in Calls())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
                ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in Calls())
                ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
