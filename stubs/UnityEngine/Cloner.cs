// Stand-in for Unity: what Object.Instantiate does, cloning a hierarchy and its serialized fields, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool building = EngineLoop.s_BuildingAsset;
            EngineLoop.s_BuildingAsset = true;
            GameObject root;
            try
            {
                root = CloneTree(source.transform, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component c)
                    {
                        CopyFields(c, pair.Value, map, true, 0);
                    }
                }
            }
            finally
            {
                EngineLoop.s_BuildingAsset = building;
            }
            root.name = source.name + "(Clone)";
            Transform t = root.transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || worldSpace)
            {
                Vector3 p = source.transform.position;
                Quaternion r = source.transform.rotation;
                t.SetParent(parent, false);
                t.position = p;
                t.rotation = r;
            }
            else
            {
                t.SetParent(parent, false);
            }
            if (!building)
            {
                EngineLoop.Publish(root);
            }
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(Transform src, Dictionary<Object, Object> map)
        {
            GameObject srcGo = src.gameObject;
            GameObject go = src is RectTransform ? new GameObject(srcGo.name, typeof(RectTransform)) : new GameObject(srcGo.name);
            go.m_ActiveSelf = srcGo.m_ActiveSelf;
            go.layer = srcGo.layer;
            go.tag = srcGo.tag;
            go.hideFlags = srcGo.hideFlags;
            map[srcGo] = go;
            map[src] = go.transform;
            foreach (Component c in srcGo.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.m_Children)
            {
                Transform ct = CloneTree(child, map).transform;
                ct.m_Parent = go.transform;
                go.transform.m_Children.Add(ct);
            }
            return go;
        }

        /// <summary>Copies what Unity serializes: every stored field of engine types, public or [SerializeField] fields of others (a null List<> as an empty one).</summary>
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool allEngineFields, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = allEngineFields && t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                    {
                        continue;
                    }
                    if (!engine && !IsSerialized(f))
                    {
                        continue;
                    }
                    object value = f.GetValue(src);
                    // Only a List<> field is filled in like this. A null field of a plain
                    // [Serializable] class stays null in the clone, while Unity's serializer would
                    // give it a new instance.
                    if (value == null && !engine && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        // Unity's serializer hands back an empty list, never null, for a serialized List<> field
                        value = Activator.CreateInstance(f.FieldType);
                    }
                    f.SetValue(dst, CopyValue(value, map, depth));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsGenericType)
            {
                return false;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System"))
            {
                return false;
            }
            return type.IsSerializable || (type.IsValueType && type.Assembly == typeof(Object).Assembly);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            // Plain objects nested deeper than this come back null. Unity's serializer likewise
            // stops at depth, but at its own limit of ten levels.
            if (depth > 7)
            {
                return null;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (!IsSerializable(type))
            {
                return value;
            }
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, map, false, depth + 1);
            return instance;
        }
    }
}
