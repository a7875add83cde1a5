/*
 * A breakable box that takes crowbar hits from a nearby player. Each hit darkens and shrinks it,
 * and when its hit points run out it has the player play the destroy sound, update the box count,
 * and then removes itself.
 */
using UnityEngine;

namespace JamProject.Features.Gameplay.Player.Bootstrap
{
    [RequireComponent(typeof(BoxCollider2D))]
    public sealed class WoodenBoxBootstrap : MonoBehaviour
    {
        [SerializeField] private int _hitPoints = 3;
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private AudioClip _hitSound;
        [SerializeField] private AudioClip _destroySound;
        [SerializeField] private float _hitDistance = 1.75f;

        public bool TryHit(PlayerBootstrap player)
        {
            // A hit is refused when there is no player, when the player has no crowbar, or when
            // the player is farther away than _hitDistance (1.75 units by default).
            if (player == null || !player.HasCrowbar || Vector2.Distance(player.transform.position, transform.position) > _hitDistance)
            {
                return false;
            }

            _hitPoints--;

            if (_hitPoints <= 0)
            {
                player.PlayWoodenBoxHitSound(_destroySound);
                player.NotifyWoodenBoxDestroyed();
                Destroy(gameObject);
                return true;
            }

            player.PlayWoodenBoxHitSound(_hitSound);

            if (_spriteRenderer != null)
            {
                // The tone assumes 3 starting hit points. After the first hit (2 left) it is 0.82,
                // and after the second (1 left) it is 0.64.
                float tone = 1f - (3 - _hitPoints) * 0.18f;
                _spriteRenderer.color = new Color(tone, tone, tone, 1f);
            }

            // Each hit the box survives shrinks it by 3%.
            transform.localScale *= 0.97f;
            return true;
        }
    }
}
