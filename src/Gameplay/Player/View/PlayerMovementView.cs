/*
 * Drives the player's Rigidbody2D for callers through SetVelocity, ConfigurePhysics,
 * SetFacingDirection and IsGrounded, and animates the visuals from the resulting motion. Each
 * Update picks a body state from ground contacts and velocity. It starts a DOTween scale tween on
 * the visual root only when that state changes: a looping squash while running or sprinting, a
 * stretch or squash in the air, a punch on landing, and an ease back to base scale at idle.
 * Separately, a looping rotate sequence swings the lantern pivot, with angle and speed chosen by
 * horizontal speed. Facing flips the sprite, mirrors the lantern position and forwards to the
 * weapon view. On disable and destroy, tweens are killed and base scale and rotation restored.
 */
using DG.Tweening;
using UnityEngine;

namespace JamProject.Features.Gameplay.Player.View
{
    [RequireComponent(typeof(Rigidbody2D), typeof(CapsuleCollider2D))]
    public sealed class PlayerMovementView : MonoBehaviour
    {
        /// <summary>
        /// A change of state is what starts a new scale tween; Landing holds off ground transitions
        /// until its punch completes.
        /// </summary>
        private enum VisualState
        {
            Idle,
            Running,
            Sprinting,
            Rising,
            Falling,
            Landing
        }

        /// <summary>
        /// None is set only by ResetLanternAnimation, and it differs from every target state, so
        /// the next Update always starts a fresh sequence.
        /// </summary>
        private enum LanternMotionState
        {
            None,
            Idle,
            Moving,
            Sprinting
        }

        /// <summary>
        /// ~0 sets every bit, so by default contacts on any layer count as ground.
        /// </summary>
        [SerializeField] private LayerMask _groundLayers = ~0;

        [SerializeField] private Rigidbody2D _rigidbody;
        [SerializeField] private Collider2D _collider;
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private Transform _visualRoot;
        [SerializeField] private Transform _lanternPivot;
        [SerializeField] private PlayerWeaponView _weaponView;

        [Header("Movement Visuals")]
        [SerializeField, Min(0f)] private float _runSpeedThreshold = 0.1f;
        [SerializeField, Min(0f)] private float _sprintSpeedThreshold = 6f;
        [SerializeField, Min(0.01f)] private float _runHalfCycleDuration = 0.17f;
        [SerializeField, Min(0.01f)] private float _sprintHalfCycleDuration = 0.11f;
        [SerializeField, Range(0f, 0.3f)] private float _runSquashAmount = 0.07f;
        [SerializeField, Range(0f, 0.3f)] private float _sprintSquashAmount = 0.13f;
        [SerializeField, Range(0f, 0.3f)] private float _jumpStretchAmount = 0.12f;
        [SerializeField, Range(0f, 0.3f)] private float _fallSquashAmount = 0.04f;
        [SerializeField, Min(0.01f)] private float _airTransitionDuration = 0.12f;
        [SerializeField, Min(0.01f)] private float _landingDuration = 0.16f;
        [SerializeField, Min(0.01f)] private float _idleRecoveryDuration = 0.12f;

        [Header("Lantern Motion")]
        [SerializeField, Min(0f)] private float _lanternMoveSpeedThreshold = 0.1f;
        [SerializeField, Min(0f)] private float _lanternSprintSpeedThreshold = 6f;
        [SerializeField, Range(0f, 15f)] private float _lanternIdleSwayAngle = 1.25f;
        [SerializeField, Range(0f, 15f)] private float _lanternMoveShakeAngle = 4f;
        [SerializeField, Range(0f, 15f)] private float _lanternSprintShakeAngle = 6f;
        [SerializeField, Min(0.01f)] private float _lanternIdleSwayHalfCycle = 0.9f;
        [SerializeField, Min(0.01f)] private float _lanternMoveShakeHalfCycle = 0.12f;
        [SerializeField, Min(0.01f)] private float _lanternSprintShakeHalfCycle = 0.085f;

        /// <summary>
        /// Preallocated so IsGrounded allocates nothing per frame; GetContacts fills at most 16
        /// entries and any further contacts are not examined.
        /// </summary>
        private readonly ContactPoint2D[] _groundContacts = new ContactPoint2D[16];
        private int _facingDirection = 1;
        /// <summary>
        /// Stored with a positive x so ApplyFacingDirection can multiply it by the facing sign to
        /// mirror the lantern.
        /// </summary>
        private Vector3 _lanternRightLocalPosition;
        private Vector3 _lanternBaseLocalEulerAngles;
        /// <summary>
        /// Captured once in Awake; every squash and stretch target is a multiple of it, and
        /// OnDisable and the landing callback restore it exactly.
        /// </summary>
        private Vector3 _visualBaseScale;
        private Tween _visualTween;
        private Tween _lanternTween;
        private LanternMotionState _lanternMotionState;
        private bool _wasGrounded;
        private VisualState _visualState;

        public float HorizontalVelocity => _rigidbody.linearVelocity.x;
        public float VerticalVelocity => _rigidbody.linearVelocity.y;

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

            if (_spriteRenderer == null && _visualRoot != null)
            {
                _spriteRenderer = _visualRoot.GetComponentInChildren<SpriteRenderer>();
            }

            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (_visualRoot == null && _spriteRenderer != null && _spriteRenderer.transform != transform)
            {
                // A sprite directly under this object is its own visual root, so squash never
                // rescales the collider and body.
                _visualRoot = _spriteRenderer.transform.parent != null
                    && _spriteRenderer.transform.parent != transform
                    ? _spriteRenderer.transform.parent
                    : _spriteRenderer.transform;
            }

            if (_visualRoot != null)
            {
                _visualBaseScale = _visualRoot.localScale;
            }

            if (_lanternPivot != null)
            {
                _lanternRightLocalPosition = _lanternPivot.localPosition;
                // Abs makes the authored offset count as the right-hand side whichever side it was
                // placed on.
                _lanternRightLocalPosition.x = Mathf.Abs(_lanternRightLocalPosition.x);
                _lanternBaseLocalEulerAngles = _lanternPivot.localEulerAngles;
            }

            // Recording the starting ground state keeps a player spawned on the ground from
            // playing a landing in its first Update.
            _wasGrounded = IsGrounded();
            // Pushes the default facing of 1 out to the sprite, lantern and weapon so they agree
            // from the start.
            ApplyFacingDirection();
        }

        private void Update()
        {
            if (_visualRoot == null || _rigidbody == null)
            {
                return;
            }

            UpdateMovementAnimation();
            UpdateLanternAnimation();
        }

        private void OnEnable()
        {
            if (_collider != null)
            {
                // Re-reading on enable keeps a re-enabled player that was airborne when disabled
                // from playing a landing it never made.
                _wasGrounded = IsGrounded();
            }
        }

        private void OnDisable()
        {
            KillVisualTween();
            if (_visualRoot != null)
            {
                _visualRoot.localScale = _visualBaseScale;
            }

            // Idle plus restored scale means the next grounded frame either stays idle or starts a
            // run tween from base scale.
            _visualState = VisualState.Idle;
            ResetLanternAnimation();
        }

        private void OnDestroy()
        {
            KillVisualTween();
            KillLanternTween();
        }

        public void ConfigurePhysics(float gravityScale)
        {
            _rigidbody.gravityScale = gravityScale;
            // The OR keeps whatever other constraints the body already had.
            _rigidbody.constraints |= RigidbodyConstraints2D.FreezeRotation;
        }

        public bool IsGrounded()
        {
            if (_collider == null)
            {
                return false;
            }

            ContactFilter2D contactFilter = new ContactFilter2D();
            contactFilter.SetLayerMask(_groundLayers);
            // Trigger colliders are excluded, so only solid contacts on the ground layers can
            // ground the player.
            contactFilter.useTriggers = false;

            int contactCount = _collider.GetContacts(contactFilter, _groundContacts);
            Bounds bounds = _collider.bounds;

            for (int i = 0; i < contactCount; i++)
            {
                ContactPoint2D contact = _groundContacts[i];
                // |normal.y| ≥ 0.5 accepts surfaces tilted up to 60 degrees; because Abs also
                // admits downward normals, the feet check is what rejects contacts at the top of
                // the collider.
                bool hasGroundNormal = Mathf.Abs(contact.normal.y) >= 0.5f;
                // Example: with bounds.min.y at 0, a contact at y 0.03 counts and one at y 0.2
                // does not.
                bool isAtCapsuleFeet = contact.point.y <= bounds.min.y + 0.05f;
                if (hasGroundNormal && isAtCapsuleFeet)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetVelocity(float horizontalVelocity, float verticalVelocity)
        {
            _rigidbody.linearVelocity = new Vector2(horizontalVelocity, verticalVelocity);
        }

        public void SetFacingDirection(float horizontalDirection)
        {
            // Values within ±0.05 leave facing as it is, and ApplyFacingDirection runs only on an
            // actual change.
            if (horizontalDirection > 0.05f && _facingDirection != 1)
            {
                _facingDirection = 1;
                ApplyFacingDirection();
            }
            else if (horizontalDirection < -0.05f && _facingDirection != -1)
            {
                _facingDirection = -1;
                ApplyFacingDirection();
            }
        }

        private void UpdateMovementAnimation()
        {
            if (IsGrounded())
            {
                if (!_wasGrounded)
                {
                    _wasGrounded = true;
                    PlayLandingAnimation();
                    // Returning here keeps the run check from replacing the landing punch in the
                    // same frame.
                    return;
                }

                // Landing is left only by the punch's OnComplete or by leaving the ground, so run
                // and idle wait until it ends.
                if (_visualState == VisualState.Landing)
                {
                    return;
                }

                float horizontalSpeed = Mathf.Abs(HorizontalVelocity);
                if (horizontalSpeed > _runSpeedThreshold)
                {
                    // Example with defaults: speed 0.05 goes idle, 4 runs, and 7 sprints.
                    VisualState targetState = horizontalSpeed >= _sprintSpeedThreshold
                        ? VisualState.Sprinting
                        : VisualState.Running;
                    // Restarting the looping tween every frame would reset it, so it restarts only
                    // when the state changes.
                    if (_visualState != targetState)
                    {
                        PlayRunAnimation(targetState);
                    }
                }
                else if (_visualState != VisualState.Idle)
                {
                    ReturnToIdle();
                }
            }
            else
            {
                _wasGrounded = false;
                // Vertical speed at or below 0.05, including the jump apex, counts as falling.
                VisualState targetState = VerticalVelocity > 0.05f
                    ? VisualState.Rising
                    : VisualState.Falling;
                if (_visualState != targetState)
                {
                    PlayAirAnimation(targetState);
                }
            }
        }

        private void PlayRunAnimation(VisualState state)
        {
            KillVisualTween();
            _visualState = state;
            bool sprinting = state == VisualState.Sprinting;
            float squash = sprinting ? _sprintSquashAmount : _runSquashAmount;
            float duration = sprinting ? _sprintHalfCycleDuration : _runHalfCycleDuration;
            // Example: squash 0.07 on a base of (1,1,1) gives (1.07, 0.93, 1); the yoyo loop
            // swings between the scale at tween start and this.
            Vector3 squished = new Vector3(
                _visualBaseScale.x * (1f + squash),
                _visualBaseScale.y * (1f - squash),
                _visualBaseScale.z);

            _visualTween = _visualRoot.DOScale(squished, duration)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo);
        }

        private void PlayAirAnimation(VisualState state)
        {
            KillVisualTween();
            _visualState = state;
            bool rising = state == VisualState.Rising;
            // Example with defaults: rising aims for (0.94, 1.12) of base, falling for (1.04,
            // 0.96).
            float widthMultiplier = rising
                ? 1f - _jumpStretchAmount * 0.5f
                : 1f + _fallSquashAmount;
            float heightMultiplier = rising
                ? 1f + _jumpStretchAmount
                : 1f - _fallSquashAmount;
            Vector3 target = new Vector3(
                _visualBaseScale.x * widthMultiplier,
                _visualBaseScale.y * heightMultiplier,
                _visualBaseScale.z);

            _visualTween = _visualRoot.DOScale(target, _airTransitionDuration)
                .SetEase(Ease.OutCubic);
        }

        private void PlayLandingAnimation()
        {
            KillVisualTween();
            _visualState = VisualState.Landing;

            // DOPunchScale offsets the scale by this vector and springs back; on a base of 1 the
            // body briefly widens by 0.12 and flattens by 0.16.
            Vector3 punch = new Vector3(
                _visualBaseScale.x * 0.12f,
                -_visualBaseScale.y * 0.16f,
                0f);

            _visualTween = _visualRoot.DOPunchScale(
                    punch,
                    _landingDuration,
                    vibrato: 1,
                    elasticity: 0.3f)
                .SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    if (_visualRoot != null)
                    {
                        // Snaps to the exact base scale in case the punch did not end precisely on
                        // it.
                        _visualRoot.localScale = _visualBaseScale;
                    }

                    if (_visualState == VisualState.Landing)
                    {
                        _visualState = VisualState.Idle;
                    }
                });
        }

        private void ReturnToIdle()
        {
            KillVisualTween();
            _visualState = VisualState.Idle;
            // OutBack slightly overshoots the base scale before settling on it.
            _visualTween = _visualRoot.DOScale(_visualBaseScale, _idleRecoveryDuration)
                .SetEase(Ease.OutBack);
        }

        private void KillVisualTween()
        {
            if (_visualTween != null && _visualTween.IsActive())
            {
                // Kill(false) skips completion callbacks, so a killed landing punch leaves the
                // scale where it stopped and the next tween starts from there.
                _visualTween.Kill(false);
            }

            _visualTween = null;
        }

        private void UpdateLanternAnimation()
        {
            if (_lanternPivot == null)
            {
                return;
            }

            float horizontalSpeed = Mathf.Abs(HorizontalVelocity);
            LanternMotionState targetState;
            if (horizontalSpeed <= _lanternMoveSpeedThreshold)
            {
                targetState = LanternMotionState.Idle;
            }
            else if (horizontalSpeed >= Mathf.Max(_lanternSprintSpeedThreshold, _lanternMoveSpeedThreshold))
            {
                targetState = LanternMotionState.Sprinting;
            }
            else
            {
                targetState = LanternMotionState.Moving;
            }

            // A running sequence is left alone while the state holds; otherwise, or if it has
            // stopped, a new one is built.
            if (_lanternMotionState == targetState && _lanternTween != null && _lanternTween.IsActive())
            {
                return;
            }

            KillLanternTween();
            _lanternMotionState = targetState;
            // Snapping back to the base rotation lets the new sequence swing symmetrically around
            // it.
            _lanternPivot.localRotation = Quaternion.Euler(_lanternBaseLocalEulerAngles);

            float shakeAngle;
            float halfCycleDuration;
            if (targetState == LanternMotionState.Sprinting)
            {
                shakeAngle = _lanternSprintShakeAngle;
                halfCycleDuration = _lanternSprintShakeHalfCycle;
            }
            else if (targetState == LanternMotionState.Moving)
            {
                shakeAngle = _lanternMoveShakeAngle;
                halfCycleDuration = _lanternMoveShakeHalfCycle;
            }
            else
            {
                shakeAngle = _lanternIdleSwayAngle;
                halfCycleDuration = _lanternIdleSwayHalfCycle;
            }

            Vector3 firstAngle = _lanternBaseLocalEulerAngles + new Vector3(0f, 0f, shakeAngle);
            Vector3 secondAngle = _lanternBaseLocalEulerAngles - new Vector3(0f, 0f, shakeAngle);

            // One loop swings to +angle over the half-cycle, to -angle over 1.6 half-cycles, then
            // back to base over 0.8. Idle at 0.9 s therefore loops every 3.06 s, and moving at
            // 0.12 s every 0.408 s.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(_lanternPivot.DOLocalRotate(firstAngle, halfCycleDuration).SetEase(Ease.InOutSine));
            sequence.Append(_lanternPivot.DOLocalRotate(secondAngle, halfCycleDuration * 1.6f).SetEase(Ease.InOutSine));
            sequence.Append(_lanternPivot.DOLocalRotate(
                _lanternBaseLocalEulerAngles,
                halfCycleDuration * 0.8f).SetEase(Ease.OutSine));

            // SetLink ties the sequence's lifetime to this GameObject.
            _lanternTween = sequence.SetLoops(-1, LoopType.Restart).SetLink(gameObject);
        }

        private void ResetLanternAnimation()
        {
            KillLanternTween();
            if (_lanternPivot != null)
            {
                _lanternPivot.localRotation = Quaternion.Euler(_lanternBaseLocalEulerAngles);
            }

            _lanternMotionState = LanternMotionState.None;
        }

        private void KillLanternTween()
        {
            if (_lanternTween != null && _lanternTween.IsActive())
            {
                _lanternTween.Kill(false);
            }

            _lanternTween = null;
        }

        private void ApplyFacingDirection()
        {
            if (_spriteRenderer != null)
            {
                // flipX is set when facing left (-1).
                _spriteRenderer.flipX = _facingDirection < 0;
            }

            if (_weaponView != null)
            {
                _weaponView.SetFacingDirection(_facingDirection);
            }

            if (_lanternPivot != null)
            {
                Vector3 lanternPosition = _lanternRightLocalPosition;
                // Multiplying by the facing sign puts the lantern on the same side the player
                // faces.
                lanternPosition.x *= _facingDirection;
                _lanternPivot.localPosition = lanternPosition;
            }
        }
    }
}
