// Stand-in for Unity's Camera (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // Screen points are pixels of the Screen (origin bottom-left), viewport points run 0..1, and
    // the z of both is the distance in front of the camera along its forward axis.
    public class Camera : Behaviour
    {
        [SerializeField]
        private bool _orthographic;

        [SerializeField]
        private float _orthographicSize = 5f;

        // Unity's default vertical field of view, used only by perspective cameras.
        [SerializeField]
        private float _fieldOfView = 60f;

        [SerializeField]
        private Color _backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsByType<Camera>(FindObjectsSortMode.None);
                for (int i = 0; i < cameras.Length; i++)
                {
                    Camera camera = cameras[i];
                    if (camera != null && camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }

                return null;
            }
        }

        public bool orthographic
        {
            get => _orthographic;
            set => _orthographic = value;
        }

        public float orthographicSize
        {
            get => _orthographicSize;
            set => _orthographicSize = value;
        }

        /// <summary>
        /// This is always worked out from the full Screen size, is 1 when the height is 0, and
        /// cannot be set, unlike Unity, where aspect follows the camera's pixel rect and has a
        /// setter.
        /// </summary>
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        public Color backgroundColor
        {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Screen pixels are taken to span the whole Screen because this stub has no viewport
            // rect, whereas Unity maps them through the camera's own pixel rect.
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float depth = position.z;
            float halfHeight = HalfHeightAt(depth);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3(
                (position.x - 0.5f) * 2f * halfWidth,
                (position.y - 0.5f) * 2f * halfHeight,
                depth);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            if (halfHeight == 0f || halfWidth == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }

            return new Vector3(
                local.x / (2f * halfWidth) + 0.5f,
                local.y / (2f * halfHeight) + 0.5f,
                local.z);
        }

        private float HalfHeightAt(float depth)
        {
            if (_orthographic)
            {
                return _orthographicSize;
            }

            return depth * System.MathF.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }
    }
}
