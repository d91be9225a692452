using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace YoukiaUnity.GUI.AorUI.events
{
    /// <summary>
    /// Turns the pointer's events on a UI object into events (object, pointer data). Each kind is passed on only
    /// while its switch is on (Click is on from the start). With LongPress on, a press held LongPressTime seconds
    /// is a long press, and the release after it is not a click.
    /// </summary>
    public class AorUIEventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public class AorUIEventListenerEvent : UnityEvent<GameObject, PointerEventData>
        {
        }

        public const float LongPressTime = 0.5f;

        public bool Click = true;
        public bool Down;
        public bool Up;
        public bool Drag;
        public bool LongPress;

        public AorUIEventListenerEvent onEventClick = new AorUIEventListenerEvent();
        public AorUIEventListenerEvent onEventDown = new AorUIEventListenerEvent();
        public AorUIEventListenerEvent onEventUp = new AorUIEventListenerEvent();
        public AorUIEventListenerEvent onEventDrag = new AorUIEventListenerEvent();
        public AorUIEventListenerEvent onEventLongPress = new AorUIEventListenerEvent();

        private PointerEventData _pressed;
        private float _pressTime;
        private bool _longPressed;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Click && !_longPressed && onEventClick != null)
            {
                onEventClick.Invoke(gameObject, eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pressed = eventData;
            _pressTime = Time.realtimeSinceStartup;
            _longPressed = false;
            if (Down && onEventDown != null)
            {
                onEventDown.Invoke(gameObject, eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _pressed = null;
            if (Up && onEventUp != null)
            {
                onEventUp.Invoke(gameObject, eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (Drag && onEventDrag != null)
            {
                onEventDrag.Invoke(gameObject, eventData);
            }
        }

        private void Update()
        {
            if (LongPress && _pressed != null && !_longPressed && Time.realtimeSinceStartup - _pressTime >= LongPressTime)
            {
                _longPressed = true;
                if (onEventLongPress != null)
                {
                    onEventLongPress.Invoke(gameObject, _pressed);
                }
            }
        }
    }
}
