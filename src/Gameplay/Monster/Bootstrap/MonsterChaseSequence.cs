/*
 * Runs a one-shot scripted monster chase. Crickets loop in the background until a player enters
 * this trigger. The player then loses the crowbar and control, the crickets fade out, and a
 * passive monster spawns at a visible screen edge. After an 8-second real-time intro clip, the
 * monster targets the player and control returns under a chase track. Update loops the opening
 * part of that track until NotifyPlayerReachedTorch jumps to its final segment, or
 * NotifyMonsterCaughtPlayer silences everything. The four bool flags are shared by the coroutines,
 * Update and both notifications, so each stage runs at most once and nothing resumes after the
 * outcome is decided.
 */
using System.Collections;
using JamProject.Features.Audio.Settings.Service;
using JamProject.Features.Audio.Settings.View;
using JamProject.Features.Gameplay.Player.Bootstrap;
using UnityEngine;

namespace JamProject.Features.Gameplay.Monster.Bootstrap
{
    [RequireComponent(typeof(BoxCollider2D), typeof(AudioSource))]
    public sealed class MonsterChaseSequence : MonoBehaviour
    {
        [SerializeField] private GameObject _monsterPrefab;
        [SerializeField] private AudioClip _whimsicalClip;
        [SerializeField] private AudioClip _chaseClip;
        [SerializeField] private AudioClip _cricketsClip;
        [SerializeField, Min(0.1f)] private float _cricketsFadeDuration = 2f;
        [SerializeField, Min(0.5f)] private float _stopDistanceFromPlayer = 5.5f;
        /// <summary>
        /// Playback position in seconds where Update rewinds the chase clip to 0. With the
        /// defaults, the span from 0 to 47 s repeats during the chase.
        /// </summary>
        [SerializeField, Min(1f)] private float _chaseLoopEnd = 47f;
        /// <summary>
        /// Position the torch notification jumps to, so the tail of the chase clip after the loop
        /// span plays as an ending.
        /// </summary>
        [SerializeField, Min(1f)] private float _finalSegmentStart = 48f;

        /// <summary>
        /// Carries the sequence music: first the whimsical clip, then the chase clip.
        /// </summary>
        private AudioSource _audioSource;
        /// <summary>
        /// Second source, created in Awake, used only for the looping crickets so they can fade
        /// independently of the music.
        /// </summary>
        private AudioSource _cricketsAudioSource;
        private MonsterBootstrap _monster;
        private PlayerBootstrap _player;
        /// <summary>
        /// Set by the first player to enter the trigger and never cleared, so the sequence runs
        /// once per instance.
        /// </summary>
        private bool _started;
        private bool _torchReached;
        private bool _monsterCaughtPlayer;
        private bool _finalSegmentPlaying;

        private void Awake()
        {
            if (_cricketsClip == null)
            {
                // Falls back to a Resources asset when no clip was assigned in the inspector.
                _cricketsClip = Resources.Load<AudioClip>("night-crickets");
            }

            GetComponent<BoxCollider2D>().isTrigger = true;
            _audioSource = GetComponent<AudioSource>();
            _audioSource.playOnAwake = false;
            _audioSource.loop = false;
            _audioSource.spatialBlend = 0f;
            // Keeps the music audible even while the AudioListener is paused.
            _audioSource.ignoreListenerPause = true;
            // Registered on the Effects channel with base volume 1, so player audio settings scale
            // it. Without a controller, the volume stays as set here.
            AudioSettingsController.Instance?.RegisterSource(_audioSource, AudioChannel.Effects, 1f);

            _cricketsAudioSource = gameObject.AddComponent<AudioSource>();
            _cricketsAudioSource.playOnAwake = false;
            _cricketsAudioSource.loop = true;
            _cricketsAudioSource.spatialBlend = 0f;
            _cricketsAudioSource.ignoreListenerPause = true;
            _cricketsAudioSource.volume = 1f;
            _cricketsAudioSource.mute = false;
            _cricketsAudioSource.clip = _cricketsClip;
            AudioSettingsController.Instance?.RegisterSource(_cricketsAudioSource, AudioChannel.Effects, 1f);

            if (_cricketsClip != null)
            {
                // Loading may finish asynchronously, so the coroutine waits for the load before
                // playing. The return skips the error log below.
                _cricketsClip.LoadAudioData();
                StartCoroutine(StartCricketsWhenReady());
                return;
            }

            Debug.LogError("Monster chase sequence requires the night-crickets audio clip.", this);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Later entries, including re-entering the trigger, are ignored once the sequence has
            // begun.
            if (_started)
            {
                return;
            }

            // Uses GetComponentInParent so a collider on a child of the player still counts.
            PlayerBootstrap player = other.GetComponentInParent<PlayerBootstrap>();
            if (player == null)
            {
                return;
            }

            _started = true;
            _player = player;
            _player.RemoveCrowbar();
            _player.SetControlsEnabled(false);
            StartCoroutine(RunSequence());
        }

        private IEnumerator RunSequence()
        {
            // On missing assets, control is handed back so the player is not left frozen by the
            // trigger.
            if (_monsterPrefab == null || _whimsicalClip == null || _chaseClip == null)
            {
                Debug.LogError("Monster chase sequence requires the monster prefab and both audio clips.", this);
                _player?.SetControlsEnabled(true);
                yield break;
            }

            Camera mainCamera = Camera.main;
            float playerX = _player.transform.position.x;
            float spawnX = CalculateVisibleSpawnX(mainCamera, playerX);
            Vector3 spawnPosition = new Vector3(
                spawnX,
                _player.transform.position.y,
                _player.transform.position.z);

            // Crickets fade to silence over 0.8 real seconds before the monster appears.
            yield return FadeCricketsTo(0f, 0.8f);

            GameObject monsterObject = Instantiate(_monsterPrefab, spawnPosition, Quaternion.identity);
            _monster = monsterObject.GetComponent<MonsterBootstrap>();
            if (_monster == null)
            {
                Debug.LogError("Monster prefab does not contain MonsterBootstrap.", this);
                _player?.SetControlsEnabled(true);
                yield break;
            }

            // The monster starts passive, with no platform collisions, no whisper and no threat,
            // until the intro ends.
            _monster.IgnoreCollisionsWithPlatforms();
            _monster.SetApproachWhisperEnabled(false);
            _monster.SetThreatActive(false);

            Rigidbody2D monsterRigidbody = _monster.GetComponent<Rigidbody2D>();
            if (monsterRigidbody != null)
            {
                monsterRigidbody.linearVelocity = Vector2.zero;
                monsterRigidbody.angularVelocity = 0f;
            }

            SpriteRenderer monsterRenderer = _monster.GetComponentInChildren<SpriteRenderer>();
            if (monsterRenderer != null)
            {
                // Flipped when it spawns to the right of the player.
                monsterRenderer.flipX = spawnX > playerX;
            }

            // Waits one physics step. If a catch was already recorded, the rest of the sequence is
            // dropped.
            yield return new WaitForFixedUpdate();

            if (_monsterCaughtPlayer)
            {
                yield break;
            }

            _audioSource.clip = _whimsicalClip;
            _audioSource.time = 0f;
            _audioSource.Play();

            // Real-time wait, so a changed Time.timeScale does not stretch or shorten the intro.
            yield return new WaitForSecondsRealtime(8f);

            if (_torchReached || _monsterCaughtPlayer)
            {
                yield break;
            }

            // The monster is armed and given its target before the player regains control.
            _monster.SetTarget(_player.transform);
            _monster.SetThreatActive(true);
            _monster.SetApproachWhisperEnabled(true);
            _player.SetControlsEnabled(true);
            _audioSource.clip = _chaseClip;
            // Looping stays off because Update rewinds manually at _chaseLoopEnd, which leaves the
            // clip's tail free for the final segment.
            _audioSource.loop = false;
            _audioSource.time = 0f;
            _audioSource.Play();
        }

        /// <summary>
        /// Spawns at 18% or 82% of the viewport width, at the player's depth. Example: view spans x
        /// 0–20 and the player is at 10, giving left 3.6 and right 16.4. The gap 6.4 is at least
        /// 5.5, so left is chosen. With the player at 7, the left gap is 3.4 and the right gap is
        /// 9.4, so right is chosen. If neither gap is large enough, the larger one wins.
        /// </summary>
        private float CalculateVisibleSpawnX(Camera mainCamera, float playerX)
        {
            // The required gap is never below 5.5, even though _stopDistanceFromPlayer allows 0.5.
            float fallbackOffset = Mathf.Max(_stopDistanceFromPlayer, 5.5f);
            if (mainCamera == null)
            {
                return playerX - fallbackOffset;
            }

            // Viewport z must be a distance from the camera, so edge points lie in the player's
            // plane even for a perspective camera.
            float playerDistanceFromCamera = Mathf.Abs(mainCamera.transform.position.z - _player.transform.position.z);
            float leftViewportX = mainCamera.ViewportToWorldPoint(
                new Vector3(0.18f, 0.5f, playerDistanceFromCamera)).x;
            float rightViewportX = mainCamera.ViewportToWorldPoint(
                new Vector3(0.82f, 0.5f, playerDistanceFromCamera)).x;

            if (playerX - leftViewportX >= fallbackOffset)
            {
                return leftViewportX;
            }

            if (rightViewportX - playerX >= fallbackOffset)
            {
                return rightViewportX;
            }

            return playerX - leftViewportX >= rightViewportX - playerX
                ? leftViewportX
                : rightViewportX;
        }

        private void Update()
        {
            // The manual loop only applies while the chase clip is actively playing and no ending
            // has begun.
            if (!_started
                || _torchReached
                || _monsterCaughtPlayer
                || _finalSegmentPlaying
                || _audioSource == null
                || _audioSource.clip != _chaseClip
                || !_audioSource.isPlaying)
            {
                return;
            }

            // Checked once per frame, so playback can run a frame past _chaseLoopEnd before it
            // rewinds.
            if (_audioSource.time >= _chaseLoopEnd)
            {
                _audioSource.time = 0f;
                _audioSource.Play();
            }
        }

        public void NotifyPlayerReachedTorch()
        {
            // A torch reached before the sequence starts, or after a catch, is ignored.
            if (!_started || _torchReached || _monsterCaughtPlayer || _chaseClip == null)
            {
                return;
            }

            _torchReached = true;
            _finalSegmentPlaying = true;
            // Cancels RunSequence and any crickets fade, so the intro cannot arm the monster after
            // this point.
            StopAllCoroutines();

            // If the chase clip is not yet playing, for example during the 8-second intro, only
            // the flags change and no ending music starts.
            if (_audioSource == null || _audioSource.clip != _chaseClip)
            {
                return;
            }

            _audioSource.Stop();
            // Start is clamped to 0.05 s before the clip ends. For a 40 s clip, min(48, 39.95)
            // gives 39.95.
            _audioSource.time = Mathf.Min(
                _finalSegmentStart,
                Mathf.Max(0f, _chaseClip.length - 0.05f));
            _audioSource.Play();
            StartCoroutine(StopFinalSegmentAtClipEnd());
        }

        public void NotifyMonsterCaughtPlayer()
        {
            if (!_started || _monsterCaughtPlayer)
            {
                return;
            }

            _monsterCaughtPlayer = true;
            // Coroutines stop first so no fade can restart the crickets. Clearing the clip makes
            // Update's clip check fail from now on.
            StopAllCoroutines();
            StopCrickets();

            if (_audioSource != null)
            {
                _audioSource.Stop();
                _audioSource.clip = null;
            }
        }

        /// <summary>
        /// Plays the ambient loop once the clip data is ready, retrying the load once. It does
        /// nothing if the sequence has already started or ended.
        /// </summary>
        private IEnumerator StartCricketsWhenReady()
        {
            if (_cricketsClip == null)
            {
                yield break;
            }

            while (_cricketsClip.loadState == AudioDataLoadState.Loading)
            {
                yield return null;
            }

            if (_cricketsClip.loadState != AudioDataLoadState.Loaded)
            {
                _cricketsClip.LoadAudioData();
                while (_cricketsClip.loadState == AudioDataLoadState.Loading)
                {
                    yield return null;
                }
            }

            if (_cricketsClip.loadState != AudioDataLoadState.Loaded)
            {
                Debug.LogError("The night-crickets audio clip could not be loaded.", this);
                yield break;
            }

            if (!_started
                && !_monsterCaughtPlayer
                && _cricketsAudioSource != null
                && !_cricketsAudioSource.isPlaying)
            {
                _cricketsAudioSource.Play();
            }
        }

        private void StopCrickets()
        {
            if (_cricketsAudioSource == null)
            {
                return;
            }

            _cricketsAudioSource.Stop();
            AudioSettingsController controller = AudioSettingsController.Instance;
            if (controller != null)
            {
                // Zeroed as a base volume so later settings changes cannot bring the crickets
                // back.
                controller.SetSourceBaseVolume(_cricketsAudioSource, 0f);
            }
            else
            {
                _cricketsAudioSource.volume = 0f;
            }
        }

        private IEnumerator StopFinalSegmentAtClipEnd()
        {
            // Waits out the rest of the clip. For a 60 s clip at position 48, that is 12 real
            // seconds.
            float remainingFinalClip = Mathf.Max(0f, _chaseClip.length - _audioSource.time);
            yield return new WaitForSecondsRealtime(remainingFinalClip);
            _audioSource.Stop();
            // Ambience returns at full base volume once the music ends.
            yield return FadeCricketsTo(1f, _cricketsFadeDuration);
        }

        /// <summary>
        /// Linear fade over real seconds that sets the base volume when a controller exists,
        /// otherwise the raw volume.
        /// </summary>
        private IEnumerator FadeCricketsTo(float targetVolume, float duration)
        {
            if (_cricketsAudioSource == null || _cricketsClip == null)
            {
                yield break;
            }

            while (_cricketsClip.loadState == AudioDataLoadState.Loading)
            {
                yield return null;
            }

            if (_cricketsClip.loadState != AudioDataLoadState.Loaded)
            {
                yield break;
            }

            // Playback is only started when fading up; a fade to 0 leaves the source as it is.
            if (targetVolume > 0f && !_cricketsAudioSource.isPlaying)
            {
                _cricketsAudioSource.Play();
            }

            AudioSettingsController controller = AudioSettingsController.Instance;
            // With the controller present the source's volume is base volume times the Effects
            // volume, so the fade starts from the base volume that gives the current value.
            float startVolume = controller != null && controller.EffectsVolume > 0f
                ? _cricketsAudioSource.volume / controller.EffectsVolume
                : _cricketsAudioSource.volume;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.unscaledDeltaTime;
                // Clamp01 keeps the last frame from overshooting the target.
                float volume = Mathf.Lerp(startVolume, targetVolume, Mathf.Clamp01(elapsed / duration));
                if (controller != null)
                {
                    controller.SetSourceBaseVolume(_cricketsAudioSource, volume);
                }
                else
                {
                    _cricketsAudioSource.volume = volume;
                }

                yield return null;
            }

            // Sets the exact target, which also covers a duration the loop never entered.
            if (controller != null)
            {
                controller.SetSourceBaseVolume(_cricketsAudioSource, targetVolume);
            }
            else
            {
                _cricketsAudioSource.volume = targetVolume;
            }
        }

        /// <summary>
        /// Unregisters both sources so the settings controller stops tracking them after this
        /// object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (_audioSource != null)
            {
                _audioSource.Stop();
                AudioSettingsController.Instance?.UnregisterSource(_audioSource);
            }

            if (_cricketsAudioSource != null)
            {
                _cricketsAudioSource.Stop();
                AudioSettingsController.Instance?.UnregisterSource(_cricketsAudioSource);
            }
        }
    }
}
