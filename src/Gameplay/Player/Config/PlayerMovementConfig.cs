/*
 * An editor asset holding the player's movement tuning. The Min attributes set lower bounds on the
 * inspector values. GravityScale is read directly for the physics body, and CreateModel packs the
 * other values into a movement model.
 */
using JamProject.Features.Gameplay.Player.Model;
using UnityEngine;

namespace JamProject.Features.Gameplay.Player.Config
{
    [CreateAssetMenu(fileName = "PlayerMovementConfig", menuName = "Jam/Gameplay/Player Movement Config")]
    public sealed class PlayerMovementConfig : ScriptableObject
    {
        [SerializeField, Min(0f)] private float _moveSpeed = 5f;
        [SerializeField, Min(0.01f)] private float _moveAcceleration = 45f;
        [SerializeField, Min(0.01f)] private float _moveDeceleration = 55f;
        [SerializeField, Min(0.01f)] private float _jumpVelocity = 9f;
        [SerializeField, Min(0.1f)] private float _maxFallSpeed = 20f;
        [SerializeField, Min(0f)] private float _gravityScale = 3f;
        /// <summary>
        /// Min(1) keeps sprinting from slowing the player down, and the model also clamps this
        /// value to at least 1.
        /// </summary>
        [SerializeField, Min(1f)] private float _sprintMultiplier = 1.55f;

        public float GravityScale => _gravityScale;

        /// <summary>
        /// Each call returns a new model built from the current field values.
        /// </summary>
        public PlayerMovementModel CreateModel()
        {
            return new PlayerMovementModel(_moveSpeed, _moveAcceleration, _moveDeceleration, _jumpVelocity, _maxFallSpeed, _sprintMultiplier);
        }
    }
}
