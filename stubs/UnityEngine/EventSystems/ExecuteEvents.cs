// Stand-in for Unity's ExecuteEvents: sends an event to the handlers on a GameObject, as the input module does for a touch.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, e) => h.OnScroll((PointerEventData)e);

        // The handlers of type T on the target: components that are not behaviours, or behaviours that are active and enabled.
        private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
                return handlers;
            foreach (Component component in target.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component is T handler && (behaviour == null || behaviour.isActiveAndEnabled))
                    handlers.Add(handler);
            }
            return handlers;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return Handlers<T>(go).Count > 0;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
                functor(handler, eventData);
            return handlers.Count > 0;
        }

        // The nearest GameObject from root upwards that handles T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                    return t.gameObject;
            }
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
                Execute(handler, eventData, callbackFunction);
            return handler;
        }
    }
}
