/*
 * Moves the camera after a target while leaning it toward the mouse cursor. The camera-to-target
 * offset is captured at Awake or in SetTarget, so the camera keeps the framing it had at that
 * moment. If no target exists then, LateUpdate retries the capture once one is set. Each
 * LateUpdate maps the cursor to -1..1 per screen axis and scales it by the look offsets. It adds
 * that to target plus captured offset and SmoothDamps toward the result.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace JamProject.Features.Gameplay.Player.View
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Camera))]
    public sealed class PlayerCursorCameraFollow : MonoBehaviour
    {
        [SerializeField] private Transform _target;
        [SerializeField] private Camera _camera;
        [SerializeField, Min(0f)] private float _horizontalLookOffset = 0.7f;
        [SerializeField, Min(0f)] private float _verticalLookOffset = 0.4f;
        [SerializeField, Min(0.01f)] private float _smoothTime = 0.2f;

        /// <summary>
        /// Camera position minus target position at capture time; only meaningful while
        /// _hasCameraOffset is true.
        /// </summary>
        private Vector3 _cameraOffset;
        /// <summary>
        /// SmoothDamp's velocity state, carried between frames so the motion stays continuous.
        /// </summary>
        private Vector3 _smoothVelocity;
        private bool _hasCameraOffset;

        private void Awake()
        {
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            }

            CaptureCameraOffset();
        }

        public void SetTarget(Transform target)
        {
            _target = target;
            // The offset is measured from the camera's current position to the new target, so
            // switching targets keeps the present distance rather than the old offset.
            CaptureCameraOffset();
        }

        private void LateUpdate()
        {
            if (_target == null || _camera == null)
            {
                return;
            }

            if (!_hasCameraOffset)
            {
                CaptureCameraOffset();
            }

            // Without a mouse or with a zero-size screen the pointer stays centred, giving no lean
            // and no division by zero.
            Vector2 normalizedPointer = Vector2.zero;
            if (Mouse.current != null && Screen.width > 0 && Screen.height > 0)
            {
                Vector2 pointer = Mouse.current.position.ReadValue();
                // Example: pointer x 1440 on a 1920-wide screen gives (0.75 - 0.5) * 2 = 0.5, so
                // with the default 0.7 the camera leans 0.35 units right; pointers outside the
                // window clamp to ±1.
                normalizedPointer.x = Mathf.Clamp((pointer.x / Screen.width - 0.5f) * 2f, -1f, 1f);
                normalizedPointer.y = Mathf.Clamp((pointer.y / Screen.height - 0.5f) * 2f, -1f, 1f);
            }

            Vector3 cursorOffset = new Vector3(
                normalizedPointer.x * _horizontalLookOffset,
                normalizedPointer.y * _verticalLookOffset,
                0f);
            // The cursor offset has zero z, so camera depth comes only from the captured offset.
            Vector3 targetPosition = _target.position + _cameraOffset + cursorOffset;
            transform.position = Vector3.SmoothDamp(
                transform.position,
                targetPosition,
                ref _smoothVelocity,
                _smoothTime,
                Mathf.Infinity,
                Time.deltaTime);
        }

        private void CaptureCameraOffset()
        {
            if (_target == null)
            {
                _hasCameraOffset = false;
                return;
            }

            _cameraOffset = transform.position - _target.position;
            _hasCameraOffset = true;
        }
    }
}
