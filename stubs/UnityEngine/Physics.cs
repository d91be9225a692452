// Stand-in for Unity: physics queries; the stand-in simulates no colliders, so rays hit nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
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
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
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
