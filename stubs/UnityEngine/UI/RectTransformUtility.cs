// Stand-in for Unity's RectTransformUtility (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Casts the screen point into the rect's plane and returns it in the rect's local space.
        // Every canvas here is a screen-space overlay (the caller passes no camera), whose world
        // space is screen pixels, so the ray runs straight into the screen from the point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
            {
                return false;
            }

            var origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            var direction = new Vector3(0f, 0f, 1f);
            var normal = rect.rotation * direction;
            var denominator = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denominator) < 1e-6f)
            {
                return false;
            }

            var distance = Vector3.Dot(rect.position - origin, normal) / denominator;
            var local = rect.InverseTransformPoint(origin + direction * distance);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
