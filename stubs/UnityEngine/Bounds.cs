// Stand-in for Unity: Bounds, an axis-aligned box.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
            m_Center = (lo + hi) * 0.5f;
            m_Extents = (hi - lo) * 0.5f;
        }
    }
}
