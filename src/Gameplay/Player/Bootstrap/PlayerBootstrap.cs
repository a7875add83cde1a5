/*
 * Sets up the player and runs it each frame. Awake builds an input reader, a movement presenter
 * and an audio source for box hits. Update handles the interact and attack presses, and
 * FixedUpdate drives movement through the presenter. Crowbar pickups report themselves as nearby
 * through their trigger callbacks, and pressing interact collects one. While the crowbar is held,
 * a click at the cursor hits a wooden box. Start counts the boxes in the scene, and the crowbar is
 * removed when that count reaches zero. SetControlsEnabled pauses input and movement.
 */
using JamProject.Features.Audio.Settings.Service;
using JamProject.Features.Audio.Settings.View;
using JamProject.Features.Gameplay.Player.Config;
using JamProject.Features.Gameplay.Monster.Bootstrap;
using JamProject.Features.Gameplay.Player.Controller;
using JamProject.Features.Gameplay.Player.Services;
using JamProject.Features.Gameplay.Player.View;
using UnityEngine;
using UnityEngine.InputSystem;

namespace JamProject.Features.Gameplay.Player.Bootstrap
{
    public sealed class PlayerBootstrap : MonoBehaviour
    {
        [SerializeField] private PlayerMovementConfig _movementConfig;
        [SerializeField] private PlayerMovementView _movementView;
        [SerializeField] private InputActionAsset _inputActions;
        [SerializeField] private string _actionMapName = "Player";
        [SerializeField] private string _moveActionName = "Move";
        [SerializeField] private string _jumpActionName = "Jump";
        [SerializeField] private string _sprintActionName = "Sprint";
        [SerializeField] private PlayerWeaponView _weaponView;

        private PlayerInputReader _inputReader;
        private PlayerPresenter _presenter;
        private CrowbarPickup _nearbyCrowbar;
        private bool _hasCrowbar;
        /// <summary>
        /// This flag is kept apart from the component's enabled flag, so re-enabling the component
        /// does not turn back on input that SetControlsEnabled(false) switched off.
        /// </summary>
        private bool _controlsEnabled = true;
        private AudioSource _boxHitAudioSource;
        /// <summary>
        /// This count is taken once in Start, so boxes spawned later are not included in it.
        /// </summary>
        private int _remainingWoodenBoxes;

        public bool HasCrowbar => _hasCrowbar;
        public bool IsGrounded => _movementView != null && _movementView.IsGrounded();

        private void Awake()
        {
            // Disabling the component here keeps OnEnable, Update and FixedUpdate from running
            // without a reader or presenter.
            if (_movementConfig == null || _movementView == null || _inputActions == null)
            {
                Debug.LogError("PlayerBootstrap requires a movement config, movement view and input actions asset.", this);
                enabled = false;
                return;
            }

            try
            {
                _inputReader = new PlayerInputReader(_inputActions, _actionMapName, _moveActionName, _jumpActionName, _sprintActionName);
                _movementView.ConfigurePhysics(_movementConfig.GravityScale);
                _presenter = new PlayerPresenter(_movementConfig.CreateModel(), _inputReader, _movementView);
                _boxHitAudioSource = gameObject.AddComponent<AudioSource>();
                _boxHitAudioSource.playOnAwake = false;
                _boxHitAudioSource.spatialBlend = 0f;
                // The source is registered only if an audio settings controller instance exists,
                // on the effects channel with 1f. OnDestroy unregisters it.
                AudioSettingsController.Instance?.RegisterSource(
                    _boxHitAudioSource,
                    AudioChannel.Effects,
                    1f);
            }
            catch (System.InvalidOperationException exception)
            {
                // The reader throws this exception when the action map or the move or jump action
                // is missing, and the player is then disabled.
                Debug.LogError(exception.Message, this);
                enabled = false;
            }
        }

        private void OnEnable()
        {
            // Input stays off here if SetControlsEnabled(false) was called earlier.
            if (_controlsEnabled)
            {
                _inputReader?.Enable();
            }
        }

        private void Start()
        {
            _remainingWoodenBoxes = FindObjectsByType<WoodenBoxBootstrap>(FindObjectsSortMode.None).Length;
        }

        private void OnDisable()
        {
            _inputReader?.Disable();
        }

        private void OnDestroy()
        {
            _inputReader?.Dispose();
            AudioSettingsController.Instance?.UnregisterSource(_boxHitAudioSource);
            _inputReader = null;
            _presenter = null;
        }

        private void Update()
        {
            if (_inputReader == null || !_controlsEnabled)
            {
                return;
            }

            // The poll runs first so that this frame's E and left-click presses are latched before
            // they are consumed below.
            _inputReader.UpdateInput();

            // The request is consumed even when no crowbar is near, so pressing E away from a
            // crowbar does not pick one up later on approach.
            if (_inputReader.ConsumeInteractRequest() && _nearbyCrowbar != null)
            {
                _hasCrowbar = true;
                _weaponView?.EquipCrowbar();

                // The field is cleared before Collect, so no reference to the destroyed pickup is
                // kept.
                CrowbarPickup collectedCrowbar = _nearbyCrowbar;
                _nearbyCrowbar = null;
                collectedCrowbar.Collect();
            }

            // The attack request is consumed every frame, even without a crowbar, so a click made
            // before pickup does not turn into a hit afterwards.
            bool attackRequested = _inputReader.ConsumeAttackRequest();

            if (_hasCrowbar && attackRequested)
            {
                TryHitWoodenBox();
            }
        }

        public void SetControlsEnabled(bool isEnabled)
        {
            // A repeated call with the same value does nothing, so reader Enable and Disable calls
            // stay paired.
            if (_controlsEnabled == isEnabled)
            {
                return;
            }

            _controlsEnabled = isEnabled;

            if (_controlsEnabled)
            {
                _inputReader?.Enable();
            }
            else
            {
                _inputReader?.Disable();
                // The velocity is zeroed because FixedUpdate stops ticking the presenter while
                // controls are off, and the body would otherwise keep its last motion.
                _movementView?.SetVelocity(0f, 0f);
            }
        }

        public void SetNearbyCrowbar(CrowbarPickup pickup)
        {
            // The last trigger entered wins, so with overlapping pickups only one is remembered.
            _nearbyCrowbar = pickup;
        }

        public void PlayWoodenBoxHitSound(AudioClip clip)
        {
            if (clip != null && _boxHitAudioSource != null)
            {
                _boxHitAudioSource.PlayOneShot(clip);
            }
        }

        public void NotifyWoodenBoxDestroyed()
        {
            // The count is clamped at zero so extra notifications cannot push it negative. For
            // example, with 2 boxes counted, the second box destroyed brings the count to 0 and
            // removes the crowbar.
            _remainingWoodenBoxes = Mathf.Max(0, _remainingWoodenBoxes - 1);

            if (_remainingWoodenBoxes == 0)
            {
                RemoveCrowbar();
            }
        }

        public void RemoveCrowbar()
        {
            _hasCrowbar = false;
            _weaponView?.UnequipCrowbar();
        }

        public void ClearNearbyCrowbar(CrowbarPickup pickup)
        {
            // The field is cleared only when the exiting pickup is the remembered one, so leaving
            // an older pickup does not forget a newer one.
            if (_nearbyCrowbar == pickup)
            {
                _nearbyCrowbar = null;
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            MonsterBootstrap monster = collision.gameObject.GetComponentInParent<MonsterBootstrap>();
            monster?.HandlePlayerContact(this);
        }

        private void FixedUpdate()
        {
            if (!_controlsEnabled)
            {
                return;
            }

            // Running on the fixed timestep keeps the acceleration steps in line with the physics
            // updates.
            _presenter?.Tick(Time.fixedDeltaTime);
        }

        private void TryHitWoodenBox()
        {
            Camera mainCamera = Camera.main;
            Mouse mouse = Mouse.current;

            if (mainCamera == null || mouse == null)
            {
                return;
            }

            // The mouse position is in screen pixels, and only the x and y of the converted world
            // point are used for the 2D point test.
            Vector3 screenPosition = mouse.position.ReadValue();
            Vector3 worldPosition = mainCamera.ScreenToWorldPoint(screenPosition);
            Collider2D[] hits = Physics2D.OverlapPointAll(new Vector2(worldPosition.x, worldPosition.y));

            foreach (Collider2D hit in hits)
            {
                WoodenBoxBootstrap box = hit.GetComponentInParent<WoodenBoxBootstrap>();

                // The loop stops at the first box that accepts the hit, so one click damages at
                // most one box. A box that refuses, for example because it is out of range, lets
                // the loop try the next collider.
                if (box != null && box.TryHit(this))
                {
                    return;
                }
            }
        }
    }
}
