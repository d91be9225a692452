// Stand-in for Unity's EventTrigger: each handler call fires the entries registered for that event type.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only seven of Unity's event types exist here, under Unity's own numbers. Unity also has
    /// enter, exit, drop, select, submit, cancel and others, which this stub can neither store nor
    /// fire.
    /// </summary>
    public enum EventTriggerType
    {
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Scroll = 7,
        BeginDrag = 13,
        EndDrag = 14
    }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler,
        IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
            set { m_Delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
        public virtual void OnScroll(PointerEventData eventData) { Execute(EventTriggerType.Scroll, eventData); }
    }
}
