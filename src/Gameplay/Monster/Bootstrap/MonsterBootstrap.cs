/*
 * Connects a monster GameObject to its presenter and model, feeds the presenter the player's
 * position every physics step, and runs the whisper loop, the torch repel and the catch-on-contact
 * reaction. Awake builds the presenter from the config and the death sequence from components on
 * the object. Start and FixedUpdate look up a PlayerBootstrap whenever no target is held. Shared
 * flags gate the behaviour: _isDefeated stops movement and contact handling after a catch,
 * _torchRepelStarted holds the monster still until the delayed escape sets _torchEscapeStarted,
 * and _threatActive enables the whisper and the pause under an elevated player. One AudioSource
 * serves both the looping whisper and the one-shot screech.
 */
using JamProject.Features.Gameplay.Monster.Config;
using JamProject.Features.Gameplay.Monster.Controller;
using JamProject.Features.Gameplay.Monster.View;
using JamProject.Features.Gameplay.Player.Bootstrap;
using UnityEngine;

namespace JamProject.Features.Gameplay.Monster.Bootstrap
{
    [RequireComponent(typeof(Rigidbody2D), typeof(CapsuleCollider2D))]
    public sealed class MonsterBootstrap : MonoBehaviour
    {
        /// <summary>
        /// Distances are in world units. The speed is volume per second: at 60 fps MoveTowards
        /// changes volume by at most about 0.042 per frame, so a full 0 to 1 fade takes 0.4 s.
        /// </summary>
        private const float WhisperFullVolumeDistance = 2f;
        private const float WhisperMaxDistance = 18f;
        private const float WhisperVolumeChangeSpeed = 2.5f;

        [SerializeField]
        private MonsterConfig _config;

        [SerializeField]
        private MonsterMovementView _view;

        [SerializeField]
        private string _menuSceneName = "MainMenu";

        [SerializeField]
        private AudioClip _whisperClip;

        [SerializeField]
        private AudioClip _screechClip;

        private MonsterPresenter _presenter;
        private MonsterDeathSequence _deathSequence;
        private AudioSource _approachAudioSource;
        /// <summary>
        /// Set when the player is caught. SetTarget, SetThreatActive, BeginTorchRepel, contact
        /// handling and both update loops return early once it is set.
        /// </summary>
        private bool _isDefeated;
        private Transform _target;
        /// <summary>
        /// Records whether the presenter last received a target, so FixedUpdate calls ClearTarget
        /// once when the target disappears rather than every step.
        /// </summary>
        private bool _hasTarget;
        private bool _threatActive;
        private bool _playerIsSafe;
        /// <summary>
        /// Between repel start and escape start the monster is held still while the screech plays.
        /// </summary>
        private bool _torchRepelStarted;
        private bool _torchEscapeStarted;
        private bool _approachWhisperEnabled = true;
        private const string PlatformPassThroughLayerName = "MonsterPassThrough";
        /// <summary>
        /// The player counts as elevated when its y is more than 0.9 units above the monster's.
        /// </summary>
        private const float ElevatedPlayerHeightThreshold = 0.9f;
        /// <summary>
        /// The player counts as directly overhead when the horizontal gap is at most 0.55 units.
        /// </summary>
        private const float HorizontalAlignmentTolerance = 0.55f;
        private const float PursuitResumeDelay = 1.5f;

        private PlayerBootstrap _targetPlayer;
        /// <summary>
        /// _resumePursuitAt of 0 means no resume timer is running.
        /// </summary>
        private bool _waitingUnderElevatedPlayer;
        private float _resumePursuitAt;

        private void Awake()
        {
            // Disabling the component stops Update and FixedUpdate. _presenter stays null, so the
            // public methods below guard against it.
            if (_config == null || _view == null)
            {
                Debug.LogError("MonsterBootstrap requires a MonsterConfig and MonsterMovementView.", this);
                enabled = false;
                return;
            }

            _view.ConfigurePhysics(_config.GravityScale);
            _presenter = new MonsterPresenter(_config.CreateModel(), _view);
            _deathSequence = new MonsterDeathSequence(
                this,
                GetComponentInChildren<SpriteRenderer>(true),
                GetComponent<Rigidbody2D>(),
                GetComponent<Collider2D>(),
                _whisperClip,
                _screechClip,
                _menuSceneName);
            ConfigureApproachWhisper();

            // SetTarget may run before Awake, when there is no presenter yet; it then only stores
            // the transform, and this block passes it on.
            if (_target == null)
            {
                TryFindPlayer();
            }

            if (_target != null)
            {
                _hasTarget = true;
                _presenter.SetTarget(_target.position.x, _target.position.y);
            }

            // Pushes any threat state stored by SetThreatActive calls that arrived before the
            // presenter existed.
            _presenter.SetThreatActive(_threatActive);
        }

        private void Start()
        {
            // Retried because the player may not exist yet during Awake; it does nothing if a
            // target is already set.
            TryFindPlayer();
        }

        /// <summary>
        /// Moves the monster onto the Monster layer, lets it pass through the MonsterPassThrough
        /// layer and ignores every collider of the named platform group.
        /// </summary>
        public void IgnoreCollisionsWithPlatforms()
        {
            // NameToLayer returns -1 for an undefined layer, so each step below runs only when its
            // layers exist.
            int monsterLayer = LayerMask.NameToLayer("Monster");
            int platformLayer = LayerMask.NameToLayer(PlatformPassThroughLayerName);
            if (monsterLayer >= 0)
            {
                SetLayerRecursively(gameObject, monsterLayer);
            }

            if (monsterLayer >= 0 && platformLayer >= 0)
            {
                // The layer rule is global to Physics2D and affects every object on these two
                // layers, not just this monster.
                Physics2D.IgnoreLayerCollision(monsterLayer, platformLayer, true);
            }

            // Also ignores each collider pair with the named scene group, whatever layers those
            // colliders use.
            IgnoreCollisionsWithPlatformGroup("14 - CHOICE 1 - UP IS CORRECT");
        }

        private void IgnoreCollisionsWithPlatformGroup(string groupName)
        {
            Collider2D[] monsterColliders = GetComponentsInChildren<Collider2D>(true);
            // Scans every transform in the loaded scenes, inactive ones included. Every transform
            // with the matching name is processed, not only the first.
            Transform[] sceneTransforms = FindObjectsByType<Transform>(
                FindObjectsInactive.Include,
                FindObjectsSortMode.None);

            var foundGroup = false;
            for (var transformIndex = 0; transformIndex < sceneTransforms.Length; transformIndex++)
            {
                Transform sceneTransform = sceneTransforms[transformIndex];
                if (sceneTransform == null || sceneTransform.name != groupName)
                {
                    continue;
                }

                foundGroup = true;
                Collider2D[] platformColliders = sceneTransform.GetComponentsInChildren<Collider2D>(true);

                for (var monsterColliderIndex = 0; monsterColliderIndex < monsterColliders.Length; monsterColliderIndex++)
                {
                    Collider2D monsterCollider = monsterColliders[monsterColliderIndex];
                    if (monsterCollider == null)
                    {
                        continue;
                    }

                    for (var platformColliderIndex = 0; platformColliderIndex < platformColliders.Length; platformColliderIndex++)
                    {
                        Collider2D platformCollider = platformColliders[platformColliderIndex];
                        // Skips the self-pair in case a monster collider sits inside the group.
                        if (platformCollider == null || platformCollider == monsterCollider)
                        {
                            continue;
                        }

                        Physics2D.IgnoreCollision(monsterCollider, platformCollider, true);
                    }
                }
            }

            if (!foundGroup)
            {
                Debug.LogWarning("Platform group '" + groupName + "' was not found in the loaded scene.", this);
            }
        }

        /// <summary>
        /// Recurses over the whole hierarchy, inactive children included.
        /// </summary>
        private static void SetLayerRecursively(GameObject target, int layer)
        {
            target.layer = layer;
            Transform targetTransform = target.transform;

            for (var childIndex = 0; childIndex < targetTransform.childCount; childIndex++)
            {
                SetLayerRecursively(targetTransform.GetChild(childIndex).gameObject, layer);
            }
        }

        /// <summary>
        /// Starts or stops the distance-based whisper without changing the monster's movement.
        /// Disabling also silences an audio fade that is still in progress.
        /// </summary>
        public void SetApproachWhisperEnabled(bool isEnabled)
        {
            // Re-enabling does not start playback directly; Update resumes the loop on the next
            // frame if the other conditions hold.
            _approachWhisperEnabled = isEnabled;
            if (!isEnabled)
            {
                StopApproachWhisper();
            }
        }

        private void ConfigureApproachWhisper()
        {
            if (_whisperClip == null)
            {
                return;
            }

            // Reuses an AudioSource already on the object; BeginTorchRepel later uses the same
            // source for the screech.
            _approachAudioSource = GetComponent<AudioSource>();
            if (_approachAudioSource == null)
            {
                _approachAudioSource = gameObject.AddComponent<AudioSource>();
            }

            _approachAudioSource.playOnAwake = false;
            _approachAudioSource.loop = true;
            // A 2D source, so loudness comes only from the distance formula in
            // UpdateApproachWhisper. Starting at volume 0 makes the first play fade in.
            _approachAudioSource.spatialBlend = 0f;
            _approachAudioSource.volume = 0f;
            _approachAudioSource.clip = _whisperClip;
            // Keeps the whisper audible while AudioListener.pause is set.
            _approachAudioSource.ignoreListenerPause = true;
        }

        private void Update()
        {
            UpdateApproachWhisper();
        }

        private void UpdateApproachWhisper()
        {
            // These returns leave playback untouched. The paths that set the flags
            // (SetApproachWhisperEnabled, SetThreatActive, BeginTorchRepel, HandlePlayerContact)
            // already stop the loop themselves.
            if (!_approachWhisperEnabled || !_threatActive || _isDefeated || _torchRepelStarted || _approachAudioSource == null)
            {
                return;
            }

            if (_target == null)
            {
                StopApproachWhisper();
                return;
            }

            float distance = Vector2.Distance(transform.position, _target.position);
            if (distance >= WhisperMaxDistance)
            {
                StopApproachWhisper();
                return;
            }

            // Example: at distance 6, InverseLerp gives (6 - 2) / 16 = 0.25, SmoothStep gives
            // 3·0.0625 − 2·0.015625 = 0.156, and the target volume is about 0.84. Below 2 units
            // the value clamps to 0.
            float normalizedDistance = Mathf.InverseLerp(
                WhisperFullVolumeDistance,
                WhisperMaxDistance,
                distance);
            // Keep the loop driven by distance: full volume at 2 units and silent at 18 units.
            float targetVolume = 1f - Mathf.SmoothStep(0f, 1f, normalizedDistance);
            // Uses scaled Time.deltaTime, so the volume holds still while Time.timeScale is 0.
            _approachAudioSource.volume = Mathf.MoveTowards(
                _approachAudioSource.volume,
                targetVolume,
                WhisperVolumeChangeSpeed * Time.deltaTime);

            // Play starts from whatever the current volume is, which after a stop is 0, so the
            // loop always fades in.
            if (!_approachAudioSource.isPlaying)
            {
                _approachAudioSource.Play();
            }
        }

        private void StopApproachWhisper()
        {
            if (_approachAudioSource == null)
            {
                return;
            }

            // Zeroing the volume makes the next Play fade up from silence.
            _approachAudioSource.volume = 0f;
            if (_approachAudioSource.isPlaying)
            {
                _approachAudioSource.Stop();
            }
        }

        /// <summary>
        /// Receives the Player transform the monster chases.
        /// </summary>
        public void SetTarget(Transform target)
        {
            if (_isDefeated)
            {
                return;
            }

            _target = target;
            // Uses GetComponent on the transform itself. A target without a PlayerBootstrap on
            // that same object leaves _targetPlayer null, which turns off the elevated-player
            // pause.
            _targetPlayer = target != null ? target.GetComponent<PlayerBootstrap>() : null;
            _hasTarget = target != null;
            // Clears any pending wait under the old target so the new target starts fresh.
            _waitingUnderElevatedPlayer = false;
            _resumePursuitAt = 0f;

            if (_presenter == null)
            {
                return;
            }

            if (_hasTarget)
            {
                _presenter.SetTarget(_target.position.x, _target.position.y);
                return;
            }

            _presenter.ClearTarget();
        }

        /// <summary>
        /// The torch flow owns the hide sequence; late lighting events are ignored after repel starts.
        /// </summary>
        public void SetThreatActive(bool isActive)
        {
            if (_isDefeated || _torchRepelStarted)
            {
                return;
            }

            _threatActive = isActive;
            // Before Awake the presenter is null; _threatActive is still stored for Awake to
            // apply.
            _presenter?.SetThreatActive(isActive);
            // Update skips the whisper while there is no threat, so a loop still playing is stopped here.
            if (!isActive)
            {
                StopApproachWhisper();
            }
        }

        /// <summary>
        /// Prevents player contact from starting the death sequence while set.
        /// </summary>
        public void SetPlayerSafe(bool isSafe)
        {
            _playerIsSafe = isSafe;
        }

        /// <summary>
        /// Starts the immediate reaction to a lit torch: a screech, then a retreat after the delay.
        /// </summary>
        public void BeginTorchRepel(Vector3 torchPosition, float escapeDistance, float screechDelay)
        {
            // Only the first call has an effect, and none after a catch.
            if (_isDefeated || _torchRepelStarted)
            {
                return;
            }

            _torchRepelStarted = true;
            StopApproachWhisper();
            _view?.SetHorizontalVelocity(0f);

            // No source exists if there was no whisper clip, so one is created here for the
            // screech.
            if (_approachAudioSource == null)
            {
                _approachAudioSource = GetComponent<AudioSource>();
                if (_approachAudioSource == null)
                {
                    _approachAudioSource = gameObject.AddComponent<AudioSource>();
                }
            }

            _approachAudioSource.playOnAwake = false;
            // Reconfigures the shared source from the quiet whisper loop to full-volume one-shot
            // playback.
            _approachAudioSource.loop = false;
            _approachAudioSource.spatialBlend = 0f;
            _approachAudioSource.volume = 1f;
            _approachAudioSource.mute = false;

            if (_screechClip != null)
            {
                _approachAudioSource.PlayOneShot(_screechClip);
            }

            StartCoroutine(TorchRepelSequence(torchPosition, escapeDistance, screechDelay));
        }

        private System.Collections.IEnumerator TorchRepelSequence(
            Vector3 torchPosition,
            float escapeDistance,
            float screechDelay)
        {
            // Uses real time, so the delay still elapses while Time.timeScale is 0. A negative
            // delay is clamped to 0.
            yield return new WaitForSecondsRealtime(Mathf.Max(0f, screechDelay));
            // Releases the hold in FixedUpdate so the presenter ticks the escape.
            _torchEscapeStarted = true;
            _presenter?.BeginEscape(torchPosition.x, torchPosition.y, escapeDistance);
        }

        private void TryFindPlayer()
        {
            if (_target != null)
            {
                return;
            }

            // Takes the first PlayerBootstrap found. Going through SetTarget also fills
            // _targetPlayer.
            PlayerBootstrap player = FindFirstObjectByType<PlayerBootstrap>();
            if (player != null)
            {
                SetTarget(player.transform);
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // GetComponentInParent lets a collider on any child of the player count. Other objects
            // yield null, which HandlePlayerContact ignores.
            PlayerBootstrap player = collision.gameObject.GetComponentInParent<PlayerBootstrap>();
            HandlePlayerContact(player);
        }

        /// <summary>
        /// Repeated every step of contact, so a touch that began while the player was safe still
        /// catches them once the safe flag clears.
        /// </summary>
        private void OnCollisionStay2D(Collision2D collision)
        {
            if (_isDefeated)
            {
                return;
            }

            PlayerBootstrap player = collision.gameObject.GetComponentInParent<PlayerBootstrap>();
            HandlePlayerContact(player);
        }

        public void HandlePlayerContact(PlayerBootstrap player)
        {
            if (_isDefeated || _torchRepelStarted || _playerIsSafe || player == null)
            {
                return;
            }

            // Notifies the first MonsterChaseSequence found, if any, before the death sequence
            // begins.
            FindFirstObjectByType<MonsterChaseSequence>()?.NotifyMonsterCaughtPlayer();

            // Set before anything else so later contact callbacks return at the guard.
            _isDefeated = true;
            StopApproachWhisper();
            _view?.SetHorizontalVelocity(0f);
            _deathSequence?.Begin(player);
        }

        private void FixedUpdate()
        {
            if (_isDefeated || _presenter == null)
            {
                return;
            }

            // Holds the monster still during the screech delay.
            if (_torchRepelStarted && !_torchEscapeStarted)
            {
                _view?.SetHorizontalVelocity(0f);
                return;
            }

            // Unity's null check treats a destroyed transform as null, so a destroyed player
            // triggers a new lookup and, failing that, ClearTarget.
            if (_target == null)
            {
                TryFindPlayer();
            }

            // Sent every step so the presenter follows a moving player.
            if (_target != null)
            {
                _hasTarget = true;
                _presenter.SetTarget(_target.position.x, _target.position.y);
            }
            else if (_hasTarget)
            {
                _hasTarget = false;
                _presenter.ClearTarget();
            }

            if (_threatActive && ShouldPauseUnderElevatedPlayer())
            {
                _view?.SetHorizontalVelocity(0f);
                return;
            }

            // The presenter moves with the fixed physics step.
            _presenter.Tick(Time.fixedDeltaTime);
        }

        /// <summary>
        /// A two-state check. Example: the player stands grounded 1.5 units above and 0.3 units to
        /// the side, so waiting starts and the method returns true. While the gap stays within 0.55
        /// the timer stays cleared. If the player moves 2 units aside while still elevated, a 1.5 s
        /// timer starts. Pursuit resumes when it expires, or at once if the player drops, and
        /// realigning restarts the timer.
        /// </summary>
        private bool ShouldPauseUnderElevatedPlayer()
        {
            bool playerIsElevated = _targetPlayer != null
                && _target != null
                && _target.position.y > transform.position.y + ElevatedPlayerHeightThreshold;

            if (_waitingUnderElevatedPlayer)
            {
                if (!playerIsElevated)
                {
                    _waitingUnderElevatedPlayer = false;
                    _resumePursuitAt = 0f;
                    return false;
                }

                // _target is non-null here because playerIsElevated already required it.
                if (Mathf.Abs(_target.position.x - transform.position.x) <= HorizontalAlignmentTolerance)
                {
                    _resumePursuitAt = 0f;
                    return true;
                }

                if (_resumePursuitAt <= 0f)
                {
                    // Time.time is scaled time, so the resume delay stretches with Time.timeScale.
                    _resumePursuitAt = Time.time + PursuitResumeDelay;
                }

                if (Time.time < _resumePursuitAt)
                {
                    return true;
                }

                _waitingUnderElevatedPlayer = false;
                _resumePursuitAt = 0f;
                return false;
            }

            // Requiring a grounded player keeps a jump passing overhead from starting the wait.
            // Short-circuiting means _targetPlayer is read only when it is known to be non-null.
            if (!playerIsElevated
                || !_targetPlayer.IsGrounded
                || Mathf.Abs(_target.position.x - transform.position.x) > HorizontalAlignmentTolerance)
            {
                return false;
            }

            _waitingUnderElevatedPlayer = true;
            _resumePursuitAt = 0f;
            return true;
        }
    }
}
