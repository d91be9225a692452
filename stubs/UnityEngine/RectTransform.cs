// Stand-in for Unity: RectTransform, a Transform laid out by anchors, pivot and size inside its parent's rect.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RectTransform also has GetWorldCorners, GetLocalCorners and
    /// ForceUpdateRectTransforms, which this stub lacks.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; hasChanged = true; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            // Unity sets hasChanged when this moves the transform; unlike the anchoredPosition
            // setter, this one leaves hasChanged as it was.
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y);
                m_LocalPosition.z = value.z;
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            // Unity sends OnRectTransformDimensionsChange to the object's components when its size
            // changes; this setter only stores the value and notifies nothing.
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>The rect in local space: size from the parent's rect, the anchors and sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize(), m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                // Unity sizes such a canvas to the screen divided by the canvas scale factor; this
                // stub uses the raw screen size, as if the factor were always 1.
                if (IsScreenCanvas)
                {
                    size = new Vector2(Screen.width, Screen.height);
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>A root canvas drawn over the screen: it covers the screen, its world units are screen pixels.</summary>
        bool IsScreenCanvas
        {
            get
            {
                Canvas c = m_Parent == null ? m_GameObject.GetComponent<Canvas>() : null;
                return c != null && c.renderMode != RenderMode.WorldSpace;
            }
        }

        Vector2 ParentSize()
        {
            RectTransform p = m_Parent as RectTransform;
            if (p != null)
            {
                return p.rect.size;
            }
            return Vector2.zero;
        }

        // The anchored position is the stored truth; the local position is derived from it and the parent's rect.
        internal override Vector3 GetLocalPosition()
        {
            if (IsScreenCanvas)
            {
                return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            }
            Vector2 xy = AnchorReference() + m_AnchoredPosition;
            return new Vector3(xy.x, xy.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition.z = value.z;
            m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
            hasChanged = true;
        }

        Vector2 AnchorReference()
        {
            RectTransform p = m_Parent as RectTransform;
            if (p == null)
            {
                return Vector2.zero;
            }
            Rect pr = p.rect;
            Vector2 anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
            return pr.position + Vector2.Scale(pr.size, anchor);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            sd[i] = size - ParentSize()[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchorValue = end ? 1f : 0f;
            Vector2 v = m_AnchorMin;
            v[axis] = anchorValue;
            m_AnchorMin = v;
            v = m_AnchorMax;
            v[axis] = anchorValue;
            m_AnchorMax = v;
            Vector2 sd = m_SizeDelta;
            sd[axis] = size;
            m_SizeDelta = sd;
            Vector2 ap = m_AnchoredPosition;
            ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            m_AnchoredPosition = ap;
        }
    }
}
