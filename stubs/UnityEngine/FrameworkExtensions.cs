// Stand-in for the maker's framework extensions on Unity types (not Unity's own members), which the files call like Unity's.
namespace UnityEngine
{
    public static class FrameworkExtensions
    {
        /// <summary>The child at the path, with a warning when there is none.</summary>
        public static GameObject GetChild(this GameObject parent, string childPath, bool needLog = true)
        {
            Transform target = parent.transform.Find(childPath);
            if (target == null && needLog)
            {
                Debug.LogWarning(parent.name + " : can't find child: " + childPath);
            }
            return target != null ? target.gameObject : null;
        }

        /// <summary>The component T on the child at the path, with a warning when either is missing.</summary>
        public static T GetChild<T>(this GameObject parent, string childPath, bool needLog = true) where T : Component
        {
            GameObject child = parent.GetChild(childPath, needLog);
            if (child == null)
            {
                return null;
            }
            T component = child.GetComponent<T>();
            if (component == null && needLog)
            {
                Debug.LogWarning(childPath + " is not exist component: " + typeof(T));
            }
            return component;
        }

        public static T Find<T>(this Transform parent, string childPath) where T : Component
        {
            Transform target = parent.Find(childPath);
            return target != null ? target.GetComponent<T>() : null;
        }

        public static T GetInterface<T>(this GameObject go) where T : class
        {
            return go.GetComponent<T>();
        }

        public static RectTransform RectTransform(this Transform transform)
        {
            return transform as RectTransform;
        }

        /// <summary>Puts the transform and everything under it on the layer.</summary>
        public static void SetLayer(this Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).SetLayer(layer);
            }
        }

        public static void ClearChildren(this Transform transform)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
