// Stand-in for Unity's RectTransformUtility: a screen point cast onto a RectTransform's plane (through the camera,
// or straight in for a screen-space overlay when the camera is null), in world or the rect's local space.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null) return cam.ScreenPointToRay(screenPos);
            Vector3 pos = screenPos;
            pos.z -= 100f;
            return new Ray(pos, Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float along = Vector3.Dot(ray.direction, normal);
            if (Mathf.Approximately(along, 0f)) return false;
            float enter = Vector3.Dot(rect.position - ray.origin, normal) / along;
            if (enter <= 0f) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint)) return false;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }
    }
}
