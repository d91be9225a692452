// Stand-in for Unity's UI ScrollRect: holds the settings; drags move the content, which is kept within the view's
// bounds as the movement type says, and the normalized positions are read and set from the content's place in the view, as Unity does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public Vector2 velocity { get; set; }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        private RectTransform viewRect
        {
            get { return viewport != null ? viewport : (RectTransform)transform; }
        }

        // The content's rect in the view's space (the content is a child of the view).
        private Rect ContentBounds()
        {
            Rect r = content.rect;
            Vector3 p = content.localPosition;
            Vector3 s = content.localScale;
            return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
        }

        // Along one axis: where the view and the content begin, and how much of the content lies outside the view.
        private void Measure(int axis, out float viewMin, out float contentMin, out float hidden)
        {
            Rect view = viewRect.rect;
            Rect bounds = ContentBounds();
            viewMin = axis == 0 ? view.xMin : view.yMin;
            contentMin = axis == 0 ? bounds.xMin : bounds.yMin;
            hidden = axis == 0 ? bounds.width - view.width : bounds.height - view.height;
        }

        private float GetNormalizedPosition(int axis)
        {
            if (content == null)
                return 0;
            Measure(axis, out float viewMin, out float contentMin, out float hidden);
            if (hidden <= 0)
                return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / hidden;
        }

        private void Move(int axis, float offset)
        {
            if (Mathf.Abs(offset) <= 0.01f)
                return;
            Vector2 position = content.anchoredPosition;
            if (axis == 0)
                position.x += offset;
            else
                position.y += offset;
            content.anchoredPosition = position;
            velocity = Vector2.zero;
            onValueChanged.Invoke(normalizedPosition);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (content == null)
                return;
            Measure(axis, out float viewMin, out float contentMin, out float hidden);
            Move(axis, viewMin - value * hidden - contentMin);
        }

        // Brings the content back within the view's bounds along the axes that scroll (a smaller content stays inside the view).
        private void ClampContent()
        {
            for (int axis = 0; axis < 2; axis++)
            {
                if (content == null || !(axis == 0 ? horizontal : vertical))
                    continue;
                Measure(axis, out float viewMin, out float contentMin, out float hidden);
                float clamped = Mathf.Clamp(contentMin, Mathf.Min(viewMin, viewMin - hidden), Mathf.Max(viewMin, viewMin - hidden));
                Move(axis, clamped - contentMin);
            }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private bool m_Dragging;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
            m_Dragging = true;
        }

        // The content follows the pointer along the axes that scroll.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive())
                return;
            Vector2 delta = eventData.delta;
            content.anchoredPosition += new Vector2(horizontal ? delta.x : 0, vertical ? delta.y : 0);
            onValueChanged.Invoke(normalizedPosition);
            if (movementType == MovementType.Clamped)
                ClampContent();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        // Out of a drag, an elastic or clamped content goes back within bounds (at once: no spring is timed here).
        protected virtual void LateUpdate()
        {
            if (!m_Dragging && movementType != MovementType.Unrestricted)
                ClampContent();
        }
    }
}
