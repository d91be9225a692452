// Stand-in for Unity: MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_OnEnabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            IEnumerator routine = (IEnumerator)m.Invoke(this, value != null ? new[] { value } : null);
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopCoroutines(this, c => c.m_Routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineLoop.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, c => c.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        /// <summary>
        /// Unity throws a UnityException when the repeat rate is not zero but at most 0.00001; this
        /// stub passes any rate on unchecked.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineLoop.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.CancelInvoke(this, methodName);
        }

        public bool IsInvoking()
        {
            return EngineLoop.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineLoop.IsInvoking(this, methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_ResumeAt;
        internal Coroutine m_Waiter;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntilTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f)
                {
                    m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                }
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait)
                {
                    m_WaitUntilTime = -1f;
                }
                return wait;
            }
        }
    }

}
