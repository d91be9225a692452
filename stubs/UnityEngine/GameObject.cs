// Stand-in for Unity: GameObject, a node of the scene that holds components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] string m_Name;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.Register(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != typeof(RectTransform) && t != typeof(Transform))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        internal override string GetName()
        {
            return m_Name;
        }

        internal override void SetName(string value)
        {
            m_Name = value;
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and reports an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive)
            {
                EngineLoop.HierarchyActiveChanged(this, nowActive);
            }
        }

        /// <summary>
        /// A plain string comparison with no tag list behind it; Unity reports an error when the
        /// tag is not defined in the project.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // No DisallowMultipleComponent check is made, so a second such component is simply
            // added; Unity refuses it and returns null.
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent req = (RequireComponent)a;
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            // Asking for Transform returns the existing transform here, while Unity refuses to add
            // a second Transform and returns null.
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    m_Transform.ReplaceWith(new RectTransform());
                }
                return m_Transform;
            }
            if (componentType.IsSubclassOf(typeof(Transform)))
            {
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (c.GetType().Name == type && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(this, typeof(T), list);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            Collect(this, type, list);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                Component c = GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                Component c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, typeof(T), includeInactive, list);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(this, type, includeInactive, list);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.activeInHierarchy)
                {
                    Component c = t.m_GameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        static void Collect<T>(GameObject go, Type type, List<T> list)
        {
            foreach (Component c in go.m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
        }

        static void CollectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.m_ActiveSelf)
            {
                return;
            }
            if (includeInactive || go.activeInHierarchy)
            {
                Collect(go, type, list);
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectInChildren(child.m_GameObject, type, includeInactive, list);
            }
        }

        /// <summary>An active object by name, or by a path "a/b/c" that ends at it ("/a/b/c": a is a root).</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.m_Transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.m_GameObject.m_Name == parts[i])
                {
                    t = t.m_Parent;
                    i--;
                }
                if (i < 0 && (!rooted || t == null))
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// Unity throws for a tag that is not defined in the project; with no tag list here, such a
        /// tag just gives an empty array.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }

    }
}
