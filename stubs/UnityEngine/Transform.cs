// Stand-in for Unity: Transform, the position/rotation/scale of a GameObject and its place in the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        /// <summary>
        /// Set only by this transform's own local setters, so moving a parent leaves a child's flag
        /// as it was; in Unity the child's flag is raised too.
        /// </summary>
        public bool hasChanged { get; set; }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
            hasChanged = true;
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// The product of local scales along the parent chain with rotations ignored, so under a
        /// rotated parent with uneven scale it differs from Unity's value, which comes from the
        /// world matrix.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(m_LocalRotation) * (p - localPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    return;
                }
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = m_GameObject.activeInHierarchy;
            DetachFromParent();
            m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = m_GameObject.activeInHierarchy;
            if (wasActive != nowActive)
            {
                EngineLoop.HierarchyActiveChanged(m_GameObject, nowActive);
            }
        }

        internal void DetachFromParent()
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent = null;
            }
        }

        /// <summary>Puts another transform in this one's place (AddComponent of a RectTransform).</summary>
        internal void ReplaceWith(Transform other)
        {
            GameObject go = m_GameObject;
            other.m_GameObject = go;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            other.m_Parent = m_Parent;
            other.SetLocalPosition(m_LocalPosition);
            if (m_Parent != null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = other;
            }
            foreach (Transform child in m_Children)
            {
                child.m_Parent = other;
                other.m_Children.Add(child);
            }
            go.m_Components[go.m_Components.IndexOf(this)] = other;
            go.m_Transform = other;
            m_Destroyed = true;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return m_Children[index];
        }

        /// <summary>
        /// A root always gives 0 here, and SetSiblingIndex does nothing on a root, while Unity
        /// orders root objects among the scene's roots.
        /// </summary>
        public int GetSiblingIndex()
        {
            return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
            {
                return;
            }
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform found = null;
                foreach (Transform child in t.m_Children)
                {
                    if (child.name == part)
                    {
                        found = child;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        public void DetachChildren()
        {
            foreach (Transform child in m_Children.ToArray())
            {
                child.SetParent(null);
            }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }
    }
}
