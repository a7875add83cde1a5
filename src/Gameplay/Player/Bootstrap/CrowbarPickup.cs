/*
 * A crowbar pickup that bobs up and down around where it started and tells a player in its trigger
 * area that it is within reach. The player's Update picks it up on interact and calls Collect,
 * which destroys it.
 */
using UnityEngine;

namespace JamProject.Features.Gameplay.Player.Bootstrap
{
    [RequireComponent(typeof(CircleCollider2D))]
    public sealed class CrowbarPickup : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _arrowRenderer;
        [SerializeField] private float _bobAmplitude = 0.08f;
        [SerializeField] private float _bobFrequency = 2f;

        private Vector3 _startPosition;

        private void Awake()
        {
            // The bob is applied relative to this position, so the pickup stays centred on where
            // it was placed.
            _startPosition = transform.position;
        }

        private void Update()
        {
            // With amplitude 0.08 and frequency 2, the pickup moves up to 0.08 units above and
            // below its start, completing one cycle every pi seconds (about 3.14 s).
            float offset = Mathf.Sin(Time.time * _bobFrequency) * _bobAmplitude;
            transform.position = _startPosition + Vector3.up * offset;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            PlayerBootstrap player = other.GetComponentInParent<PlayerBootstrap>();

            if (player != null)
            {
                player.SetNearbyCrowbar(this);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            PlayerBootstrap player = other.GetComponentInParent<PlayerBootstrap>();

            if (player != null)
            {
                // Passing this lets the player ignore an exit from a pickup other than the one it
                // remembers.
                player.ClearNearbyCrowbar(this);
            }
        }

        public void Collect()
        {
            Destroy(gameObject);
        }
    }
}
