/*
 * Movement math with no Unity types. Given the current velocity, stick input and time step, it
 * moves horizontal speed toward a target at a fixed rate and caps fall speed. All tuning values
 * are fixed at construction.
 */
using System;

namespace JamProject.Features.Gameplay.Player.Model
{
    public sealed class PlayerMovementModel
    {
        private readonly float _moveSpeed;
        private readonly float _moveAcceleration;
        private readonly float _moveDeceleration;
        private readonly float _jumpVelocity;
        private readonly float _maxFallSpeed;
        private readonly float _sprintMultiplier;

        public float JumpVelocity => _jumpVelocity;

        public PlayerMovementModel(
            float moveSpeed,
            float moveAcceleration,
            float moveDeceleration,
            float jumpVelocity,
            float maxFallSpeed,
            float sprintMultiplier)
        {
            _moveSpeed = moveSpeed;
            _moveAcceleration = moveAcceleration;
            _moveDeceleration = moveDeceleration;
            _jumpVelocity = jumpVelocity;
            _maxFallSpeed = maxFallSpeed;
            _sprintMultiplier = Math.Max(1f, sprintMultiplier);
        }

        public float CalculateHorizontalVelocity(float currentVelocity, float input, float deltaTime, bool sprinting)
        {
            // The input is clamped to between -1 and 1 and then scaled. For example, input 0.5
            // with speed 5 while sprinting at 1.55 gives a target of 3.875.
            float targetVelocity = Clamp(input, -1, 1) * _moveSpeed * (sprinting ? _sprintMultiplier : 1f);
            // Deceleration is used only when the target is essentially zero (no input). Reversing
            // direction uses acceleration.
            float acceleration = Math.Abs(targetVelocity) > 0.0001f ? _moveAcceleration : _moveDeceleration;
            // A negative deltaTime is treated as 0, which leaves the velocity unchanged unless it
            // already equals the target.
            return MoveTowards(currentVelocity, targetVelocity, acceleration * Math.Max(deltaTime, 0f));
        }

        public float LimitFallSpeed(float verticalVelocity)
        {
            // Negative values point down. With a maximum of 20, a velocity of -25 becomes -20.
            return Math.Max(verticalVelocity, -_maxFallSpeed);
        }

        private static float MoveTowards(float current, float target, float maxDelta)
        {
            float delta = target - current;

            // For example, with current 0, target 5 and maxDelta 0.9 (45 × 0.02), the result is
            // 0.9. Once the speed is within 0.9 of 5 it snaps to 5, so it never overshoots.
            if (Math.Abs(delta) <= maxDelta)
            {
                return target;
            }

            return current + Math.Sign(delta) * maxDelta;
        }

        private static float Clamp(float value, float min, float max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
