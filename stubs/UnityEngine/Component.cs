// Stand-in for Unity: Component and Behaviour, the parts attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject
        {
            // No destroyed check in this stub; Unity throws MissingReferenceException when members
            // of a destroyed component are used.
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.m_Transform; }
        }

        internal override string GetName()
        {
            return m_GameObject.name;
        }

        internal override void SetName(string value)
        {
            m_GameObject.name = value;
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            // Compares the strings directly with no check that the tag is defined, unlike Unity,
            // which reports an error for a tag missing from the tag list.
            return m_GameObject.tag == tag;
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return m_GameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type t)
        {
            return m_GameObject.GetComponentInChildren(t);
        }

        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren(t, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type t)
        {
            return m_GameObject.GetComponentsInChildren(t);
        }

        public Component[] GetComponentsInChildren(Type t, bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren(t, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        public Component GetComponentInParent(Type t)
        {
            return m_GameObject.GetComponentInParent(t);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                EngineLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
