// Stand-in for Unity: physics queries; rays meet the box colliders of active objects (axis-aligned, scaled), nothing else is simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }

    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }

        /// <summary>The nearest enabled box collider of an active object that the ray meets within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float nearest = maxDistance;
            // Layers are not checked, so objects on the Ignore Raycast layer are hit too, unlike
            // Unity's default raycast.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || !box.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Vector3 scale = box.transform.lossyScale;
                Vector3 half = new Vector3(Mathf.Abs(box.size.x * scale.x), Mathf.Abs(box.size.y * scale.y), Mathf.Abs(box.size.z * scale.z)) * 0.5f;
                Vector3 c = box.transform.TransformPoint(box.center);
                // Starting enter at 0 makes a ray whose origin lies inside a box hit it at that
                // origin; Unity's raycast does not detect a collider the ray starts inside.
                float enter = 0f, exit = nearest;
                for (int axis = 0; axis < 3 && enter <= exit; axis++)
                {
                    float o = ray.origin[axis] - c[axis], d = ray.direction[axis];
                    if (Mathf.Abs(d) < 1e-8f)
                    {
                        if (Mathf.Abs(o) > half[axis])
                        {
                            exit = -1f;
                        }
                        continue;
                    }
                    float t1 = (-half[axis] - o) / d, t2 = (half[axis] - o) / d;
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (enter <= exit)
                {
                    nearest = enter;
                    hitInfo = new RaycastHit { point = ray.GetPoint(enter), collider = box };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        static readonly System.Collections.Generic.List<string> s_Layers = new System.Collections.Generic.List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Unity's built-in layers; the project's own layer names (its tag manager is not here) take user layers 8..31 as first asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            int i = s_Layers.IndexOf(layerName);
            if (i < 0 && !string.IsNullOrEmpty(layerName) && s_Layers.Count < 32)
            {
                s_Layers.Add(layerName);
                i = s_Layers.Count - 1;
            }
            return i;
        }

    }
}
