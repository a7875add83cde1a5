/*
 * Shows or hides a crowbar sprite and mirrors it to the player's facing, flipping the sprite and
 * moving it to the side given by the facing sign.
 */
using UnityEngine;

namespace JamProject.Features.Gameplay.Player.View
{
    public sealed class PlayerWeaponView : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _crowbarRenderer;

        private int _facingDirection = 1;

        public void EquipCrowbar()
        {
            if (_crowbarRenderer != null)
            {
                _crowbarRenderer.enabled = true;
                // Re-applies the stored facing so the shown crowbar's flip and position match it.
                ApplyFacingDirection();
            }
        }

        public void UnequipCrowbar()
        {
            if (_crowbarRenderer != null)
            {
                _crowbarRenderer.enabled = false;
            }
        }

        public void SetFacingDirection(int direction)
        {
            // Zero is ignored and any other value becomes ±1; a repeat of the current direction
            // does nothing.
            if (direction == 0 || direction == _facingDirection)
            {
                return;
            }

            _facingDirection = direction > 0 ? 1 : -1;
            ApplyFacingDirection();
        }

        private void ApplyFacingDirection()
        {
            if (_crowbarRenderer == null)
            {
                return;
            }

            // flipX is true when facing right, the opposite of the player sprite's flip. The x
            // position becomes -0.28 facing right and 0.28 facing left.
            _crowbarRenderer.flipX = _facingDirection > 0;
            Vector3 localPosition = _crowbarRenderer.transform.localPosition;
            localPosition.x = -0.28f * _facingDirection;
            _crowbarRenderer.transform.localPosition = localPosition;
        }
    }
}
