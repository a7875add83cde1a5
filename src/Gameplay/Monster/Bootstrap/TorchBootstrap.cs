/*
 * Turns a circular trigger into a safe zone. The player's entry and exit toggle the monster's
 * player-safe state, and entry also tells the chase sequence the torch was reached. A monster
 * entering the zone is sent into its torch-repel behaviour. The light's intensity flickers with
 * Perlin noise every frame.
 */
using JamProject.Features.Gameplay.Player.Bootstrap;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace JamProject.Features.Gameplay.Monster.Bootstrap
{
    [RequireComponent(typeof(CircleCollider2D))]
    public sealed class TorchBootstrap : MonoBehaviour
    {
        [SerializeField] private CircleCollider2D _safeZoneCollider;
        [SerializeField] private Light2D _light;
        [SerializeField] private ParticleSystem _fireParticles;
        [SerializeField, Min(0.1f)] private float _escapeDistance = 18f;
        [SerializeField, Min(0f)] private float _screechDelay = 2f;

        private MonsterBootstrap _monster;
        private PlayerBootstrap _player;
        /// <summary>
        /// Remembered so a monster assigned later through SetMonster receives the current state.
        /// </summary>
        private bool _playerIsSafe;
        private float _baseLightIntensity;
        private float _lightNoiseOffset;

        private void Awake()
        {
            if (_safeZoneCollider == null)
            {
                _safeZoneCollider = GetComponent<CircleCollider2D>();
            }

            if (_safeZoneCollider != null)
            {
                _safeZoneCollider.isTrigger = true;
            }

            if (_light != null)
            {
                _baseLightIntensity = _light.intensity;
            }

            // Random offset so torches sample different noise and flicker out of step.
            _lightNoiseOffset = Random.Range(0f, 1000f);

            _monster = FindFirstObjectByType<MonsterBootstrap>();
            _player = FindFirstObjectByType<PlayerBootstrap>();
            // A player already inside the zone at Awake counts as safe immediately.
            if (_player != null
                && _safeZoneCollider != null
                && _safeZoneCollider.OverlapPoint(_player.transform.position))
            {
                _playerIsSafe = true;
                _monster?.SetPlayerSafe(true);
            }

            if (_fireParticles != null && !_fireParticles.isPlaying)
            {
                _fireParticles.Play();
            }
        }

        private void Update()
        {
            if (_light == null)
            {
                return;
            }

            float noise = Mathf.PerlinNoise(_lightNoiseOffset, Time.time * 5f);
            // Intensity ranges from 90% to 110% of the base value. A noise value of 0.5 gives
            // exactly the base.
            _light.intensity = _baseLightIntensity * Mathf.Lerp(0.9f, 1.1f, noise);
        }

        public void SetMonster(MonsterBootstrap monster)
        {
            _monster = monster;
            _monster?.SetPlayerSafe(_playerIsSafe);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            PlayerBootstrap player = other.GetComponentInParent<PlayerBootstrap>();
            if (player != null)
            {
                _player = player;

                _playerIsSafe = true;
                // Notifies the first chase sequence found in the scene, if any.
                FindFirstObjectByType<MonsterChaseSequence>()
                    ?.NotifyPlayerReachedTorch();
                if (_monster == null)
                {
                    _monster = FindFirstObjectByType<MonsterBootstrap>();
                }
                _monster?.SetPlayerSafe(true);
            }

            // Checked independently of the player branch, so one collider could trigger both.
            MonsterBootstrap monster = other.GetComponentInParent<MonsterBootstrap>();
            if (monster != null)
            {
                SetMonster(monster);
                monster.BeginTorchRepel(transform.position, _escapeDistance, _screechDelay);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            PlayerBootstrap player = other.GetComponentInParent<PlayerBootstrap>();
            // Only the player recorded on entry can clear the safe state.
            if (player == null || player != _player)
            {
                return;
            }

            _player = null;
            _playerIsSafe = false;
            _monster?.SetPlayerSafe(false);
        }
    }
}
