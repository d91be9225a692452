// Stand-in for Unity: RectTransformUtility, screen points to rect-local points.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Without a camera, screen pixels are the overlay canvas's world units; with one, the camera ray meets the rect's plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            if (cam == null)
            {
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.rotation * Vector3.back;
                float denom = Vector3.Dot(ray.direction, normal);
                if (Mathf.Abs(denom) < 1e-6f)
                {
                    localPoint = Vector2.zero;
                    return false;
                }
                float d = Vector3.Dot(rect.position - ray.origin, normal) / denom;
                world = ray.GetPoint(d);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }
    }
}
