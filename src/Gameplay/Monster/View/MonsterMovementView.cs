/*
 * Applies the monster's movement to a Rigidbody2D. It exposes the body's position, sets horizontal
 * velocity while leaving vertical velocity to physics, flips the sprite to face the direction of
 * travel, and shows or hides the sprite and collider together. Empty serialized references are
 * filled from the GameObject, and Awake disables the component if any is still missing.
 */
using UnityEngine;

namespace JamProject.Features.Gameplay.Monster.View
{
    [RequireComponent(typeof(Rigidbody2D), typeof(CapsuleCollider2D))]
    public sealed class MonsterMovementView : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody2D _rigidbody;

        [SerializeField]
        private Collider2D _collider;

        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Both coordinates come from the Rigidbody2D position, not the Transform.
        /// </summary>
        public float PositionX
        {
            get { return _rigidbody.position.x; }
        }

        public float PositionY
        {
            get { return _rigidbody.position.y; }
        }

        private void Awake()
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody2D>();
            }

            if (_collider == null)
            {
                _collider = GetComponent<Collider2D>();
            }

            if (_spriteRenderer == null)
            {
                // The true argument also finds a SpriteRenderer on an inactive child.
                _spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
            }

            if (_rigidbody == null || _collider == null || _spriteRenderer == null)
            {
                Debug.LogError("MonsterMovementView requires a Rigidbody2D, Collider2D and SpriteRenderer.", this);
                enabled = false;
                return;
            }

            _collider.enabled = true;
            _spriteRenderer.enabled = true;
            // The |= adds a rotation freeze while keeping any constraints already set on the body.
            _rigidbody.constraints |= RigidbodyConstraints2D.FreezeRotation;
        }

        /// <summary>
        /// Looks the references up again, because this can be called before Awake has run. Gravity
        /// has a 0.01 floor, detection is continuous and the collider is made solid, so the monster
        /// stands on ground rather than passing through it.
        /// </summary>
        public void ConfigurePhysics(float gravityScale)
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody2D>();
            }

            if (_collider == null)
            {
                _collider = GetComponent<Collider2D>();
            }

            if (_rigidbody == null)
            {
                Debug.LogError("Monster Rigidbody2D was not found.", this);
                return;
            }

            _rigidbody.bodyType = RigidbodyType2D.Dynamic;
            _rigidbody.simulated = true;
            _rigidbody.gravityScale = Mathf.Max(0.01f, gravityScale);
            _rigidbody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            _rigidbody.constraints |= RigidbodyConstraints2D.FreezeRotation;

            if (_collider != null)
            {
                _collider.enabled = true;
                _collider.isTrigger = false;
            }
        }

        public void SetHorizontalVelocity(float velocity)
        {
            if (_rigidbody == null)
            {
                return;
            }

            // Only X is replaced, so falling and landing stay under physics control.
            Vector2 linearVelocity = _rigidbody.linearVelocity;
            _rigidbody.linearVelocity = new Vector2(velocity, linearVelocity.y);

            // Speeds within ±0.01 leave flipX unchanged, so a stopped monster keeps facing its
            // last direction.
            if (_spriteRenderer != null && velocity > 0.01f)
            {
                _spriteRenderer.flipX = false;
            }
            else if (_spriteRenderer != null && velocity < -0.01f)
            {
                _spriteRenderer.flipX = true;
            }
        }

        /// <summary>
        /// Disabling the collider together with the sprite means a hidden monster cannot touch
        /// anything.
        /// </summary>
        public void SetVisible(bool isVisible)
        {
            if (_spriteRenderer != null)
            {
                _spriteRenderer.enabled = isVisible;
            }

            if (_collider != null)
            {
                _collider.enabled = isVisible;
            }
        }
    }
}
