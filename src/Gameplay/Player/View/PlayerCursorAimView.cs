/*
 * Turns the player to face the mouse cursor once per frame. LateUpdate projects the player's world
 * position to screen space and subtracts its x from the cursor's x. It passes that signed pixel
 * difference to the movement view's SetFacingDirection, but skips the frame when the cursor is
 * inside a small horizontal dead zone.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace JamProject.Features.Gameplay.Player.View
{
    [RequireComponent(typeof(PlayerMovementView))]
    public sealed class PlayerCursorAimView : MonoBehaviour
    {
        [SerializeField] private PlayerMovementView _movementView;
        /// <summary>
        /// Dead zone in screen pixels. With the default 5, a cursor 3 px right of the player
        /// changes nothing, while 12 px right passes 12 on.
        /// </summary>
        [SerializeField, Min(0f)] private float _screenDeadZone = 5f;

        private Camera _worldCamera;

        private void Awake()
        {
            if (_movementView == null)
            {
                _movementView = GetComponent<PlayerMovementView>();
            }

            _worldCamera = Camera.main;
        }

        private void LateUpdate()
        {
            if (_movementView == null || Mouse.current == null)
            {
                return;
            }

            // Camera.main can be null at Awake, so the lookup is retried each frame until a camera
            // tagged as main exists.
            if (_worldCamera == null)
            {
                _worldCamera = Camera.main;
                if (_worldCamera == null)
                {
                    return;
                }
            }

            Vector2 mousePosition = Mouse.current.position.ReadValue();
            Vector3 playerScreenPosition = _worldCamera.WorldToScreenPoint(transform.position);
            float horizontalDistance = mousePosition.x - playerScreenPosition.x;
            if (Mathf.Abs(horizontalDistance) <= _screenDeadZone)
            {
                return;
            }

            _movementView.SetFacingDirection(horizontalDistance);
        }
    }
}
