// Stand-in for Unity's RectTransformUtility (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Casts the screen point into the rect's plane and returns it in the rect's local space.
        // A null camera means a screen-space overlay canvas, whose world space is screen pixels.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
            {
                return false;
            }

            Vector3 origin;
            Vector3 direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
                direction = new Vector3(0f, 0f, 1f);
            }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
                direction = cam.transform.forward;
            }

            var planePoint = rect.position;
            var normal = rect.rotation * new Vector3(0f, 0f, 1f);
            var denominator = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denominator) < 1e-6f)
            {
                return false;
            }

            var distance = Vector3.Dot(planePoint - origin, normal) / denominator;
            var hit = origin + direction * distance;
            var local = rect.InverseTransformPoint(hit);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
