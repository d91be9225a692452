using System.Collections.Generic;

namespace YoukiaCore
{
    /// <summary>An event dispatcher: callbacks listed per event key (usually an enum value), called in order with the dispatched arguments.</summary>
    public class YKEvent
    {
        class Listener
        {
            public EventCallBack CallBack;
            public bool IsCalledOnce;
        }

        readonly Dictionary<object, List<Listener>> _events = new Dictionary<object, List<Listener>>();

        /// <summary>Adds callBack for type (once); isCalledOnce removes it after its first call, isFirst puts it before the others.</summary>
        public void AddEvent(object type, EventCallBack callBack, bool isCalledOnce = false, bool isFirst = false)
        {
            List<Listener> list;
            if (!_events.TryGetValue(type, out list))
            {
                list = new List<Listener>();
                _events.Add(type, list);
            }
            if (list.Exists(l => l.CallBack == callBack))
                return;
            Listener listener = new Listener { CallBack = callBack, IsCalledOnce = isCalledOnce };
            if (isFirst)
                list.Insert(0, listener);
            else
                list.Add(listener);
        }

        public void RemoveEvent(object type, EventCallBack callBack)
        {
            List<Listener> list;
            if (_events.TryGetValue(type, out list))
                list.RemoveAll(l => l.CallBack == callBack);
        }

        public bool ContainedEvent(object type, EventCallBack callBack = null)
        {
            List<Listener> list;
            if (!_events.TryGetValue(type, out list))
                return false;
            return callBack == null ? list.Count != 0 : list.Exists(l => l.CallBack == callBack);
        }

        public void DispatchEvent(object type, params object[] args)
        {
            List<Listener> list;
            if (!_events.TryGetValue(type, out list) || list.Count == 0)
                return;
            Listener[] listeners = list.ToArray();
            for (int i = 0; i < listeners.Length; i++)
            {
                if (listeners[i].IsCalledOnce)
                    list.Remove(listeners[i]);
                listeners[i].CallBack(args);
            }
        }
    }
}
