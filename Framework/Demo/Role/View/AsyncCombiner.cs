/*
 * Joins several asynchronous operations. Each CreateAsyncHandle raises a pending count, and each
 * handle's first Finish lowers it. When the count falls to zero, every added completion call runs
 * in the order it was added. Create all handles before any of them can finish, since a count that
 * reaches zero early runs the calls at that moment.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace Demo.Role.View
{
    /// <summary>
    /// 合并多个异步操作：所有句柄都Finish后调用完成回调
    /// </summary>
    public class AsyncCombiner
    {
        public class AsyncHandle
        {
            private AsyncCombiner _combiner;
            private bool _finished;

            public AsyncHandle(AsyncCombiner combiner)
            {
                _combiner = combiner;
            }

            public void Finish()
            {
                // A second Finish on the same handle returns here, so one handle can't lower the
                // count twice.
                if (_finished)
                {
                    return;
                }
                _finished = true;
                _combiner.onHandleFinish();
            }
        }

        private int _pending;
        private List<CallBack> _completionCalls = new List<CallBack>();

        public AsyncHandle CreateAsyncHandle()
        {
            _pending++;
            return new AsyncHandle(this);
        }

        public void AddCompletionCall(CallBack call)
        {
            _completionCalls.Add(call);
        }

        private void onHandleFinish()
        {
            _pending--;
            if (_pending > 0)
            {
                return;
            }
            for (int i = 0; i < _completionCalls.Count; i++)
            {
                _completionCalls[i]();
            }
        }
    }
}
