// Stand-in for Unity's ExecuteEvents: sends an event to the handlers on a GameObject, as the input module does for a touch.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, e) => h.OnScroll((PointerEventData)e);

        // Calls the handlers of type T on the target: components that are not behaviours, or behaviours that are active and enabled.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target != null)
            {
                foreach (Component component in target.GetComponents<Component>())
                {
                    Behaviour behaviour = component as Behaviour;
                    if (component is T handler && (behaviour == null || behaviour.isActiveAndEnabled))
                        handlers.Add(handler);
                }
            }
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
