/*
 * Maps each event key to an ordered list of listeners. AddEvent appends, and RemoveEvent drops
 * listeners by callback or drops the whole key. DispatchEvent walks a copy of the list and passes
 * the same args array to every callback. One-shot listeners are taken out before their callback
 * runs. Keys use default equality, so boxed enum values of the same type and value match.
 */
using System;
using System.Collections.Generic;

namespace YoukiaCore
{
    /// <summary>
    /// 事件派发器：按事件名（枚举值）登记回调，派发时依登记顺序调用
    /// </summary>
    public class YKEvent
    {
        class Listener
        {
            public EventCallBack Call;
            public bool Once;
        }

        /// <summary>
        /// A key's list stays behind, possibly empty, after its listeners are removed, which is why
        /// ContainedEvent checks Count.
        /// </summary>
        readonly Dictionary<object, List<Listener>> _events = new Dictionary<object, List<Listener>>();

        /// <param name="isCalledOnce">派发一次后自动移除</param>
        /// <param name="isUnique">同一回调已登记时不再登记</param>
        public void AddEvent(object type, EventCallBack call, bool isCalledOnce = false, bool isUnique = false)
        {
            List<Listener> list;
            if (!_events.TryGetValue(type, out list))
            {
                list = new List<Listener>();
                _events.Add(type, list);
            }
            // Uniqueness is judged by delegate equality with any listener already registered,
            // whatever its Once flag.
            if (isUnique && list.Exists(l => l.Call == call))
            {
                return;
            }
            list.Add(new Listener { Call = call, Once = isCalledOnce });
        }

        public void RemoveEvent(object type, EventCallBack call)
        {
            List<Listener> list;
            if (_events.TryGetValue(type, out list))
            {
                // Every listener holding this callback is removed, including duplicates.
                list.RemoveAll(l => l.Call == call);
            }
        }

        public void RemoveEvent(object type)
        {
            // A dispatch already running for this key still holds the removed list unchanged, so
            // its remaining listeners are still called.
            _events.Remove(type);
        }

        public bool ContainedEvent(object type)
        {
            List<Listener> list;
            return _events.TryGetValue(type, out list) && list.Count > 0;
        }

        public bool ContainedEvent(object type, EventCallBack call)
        {
            List<Listener> list;
            return _events.TryGetValue(type, out list) && list.Exists(l => l.Call == call);
        }

        public void DispatchEvent(object type, params object[] args)
        {
            List<Listener> list;
            if (!_events.TryGetValue(type, out list))
            {
                return;
            }
            // Listeners added during a dispatch are not in this copy and first run on the next
            // dispatch.
            foreach (Listener l in list.ToArray())
            {
                // 派发过程中已被移除的回调不再调用
                if (!list.Contains(l))
                {
                    continue;
                }
                if (l.Once)
                {
                    // Removing it before the call means a nested dispatch of the same event from
                    // inside this callback does not call it again.
                    list.Remove(l);
                }
                // An exception here stops the remaining listeners of this dispatch.
                l.Call(args);
            }
        }

        public virtual void Dispose()
        {
            _events.Clear();
        }
    }
}
