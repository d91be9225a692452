// Stand-in for Unity: UnityEngine.Object, the base of every engine object (Unity's null semantics, Destroy, Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] int m_InstanceId = ++s_NextId;
        [NonSerialized] string m_Name = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        /// <summary>A field-by-field copy with its own identity (Instantiate of a plain asset).</summary>
        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            return copy;
        }

        internal bool IsAlive
        {
            get { return !m_Destroyed; }
        }

        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null || lhs.m_Destroyed;
            bool rhsNull = (object)rhs == null || rhs.m_Destroyed;
            if (lhsNull || rhsNull)
            {
                return lhsNull && rhsNull;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, other as Object);
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null)
            {
                return;
            }
            // allowDestroyingAssets is ignored here; Unity refuses to destroy an asset with
            // DestroyImmediate unless it is true.
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Unity honours DontDestroyOnLoad only for root objects and warns otherwise; here
                // a child marks its whole root instead.
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
