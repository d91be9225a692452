// Stand-in for Unity: AsyncOperation, what loading calls return; a coroutine yielding it resumes once it is done.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_IsDone ? 1f : 0f; }
        }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_IsDone = true;
            completed?.Invoke(this);
        }
    }
}
