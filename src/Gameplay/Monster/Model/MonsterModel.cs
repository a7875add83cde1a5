/*
 * Runs the movement state machine for a monster that moves only along X. Callers report whether a
 * threat is active and whether a target exists, then ask each frame for the next position from the
 * current position, the target position and the elapsed time. The two flag setters go through
 * RefreshState, which chooses Dormant, Pursuing or Retreating, while BeginEscape forces Escaping.
 * CalculateNextPosition moves Escaping to Hidden and Retreating to Dormant once the set distance
 * is covered. Y is returned unchanged in every branch.
 */
using System;
using System.Numerics;

namespace JamProject.Features.Gameplay.Monster.Model
{
    public sealed class MonsterModel
    {
        /// <summary>
        /// Pursuit speed may be zero, and then the monster never advances. Retreat speed and
        /// distance have positive floors, so with a positive deltaTime a retreat or escape always
        /// makes progress and ends.
        /// </summary>
        public MonsterModel(float pursuitSpeed, float retreatSpeed, float retreatDistance)
        {
            _pursuitSpeed = Math.Max(0.0f, pursuitSpeed);
            _retreatSpeed = Math.Max(0.01f, retreatSpeed);
            _retreatDistance = Math.Max(0.1f, retreatDistance);
        }

        public MonsterState State { get; private set; }

        public void SetThreatActive(bool isActive)
        {
            _threatActive = isActive;
            RefreshState();
        }

        public void SetTargetAvailable(bool isAvailable)
        {
            _hasTarget = isAvailable;
            RefreshState();
        }

        /// <summary>
        /// Sets Escaping directly without going through RefreshState, so the target and threat
        /// flags have no effect until the escape ends. Because RefreshState never leaves Escaping
        /// or Hidden, this is the only shown way out of Hidden.
        /// </summary>
        public void BeginEscape(Vector2 escapeOrigin, float escapeDistance)
        {
            _threatActive = false;
            _escapeOrigin = escapeOrigin;
            _escapeDistance = Math.Max(0.1f, escapeDistance);
            State = MonsterState.Escaping;
        }

        public Vector2 CalculateNextPosition(Vector2 currentPosition, Vector2 targetPosition, float deltaTime)
        {
            // Dormant and Hidden stand still whatever the target does.
            if (State == MonsterState.Dormant || State == MonsterState.Hidden)
            {
                return currentPosition;
            }

            // A negative deltaTime is treated as zero, so time going backwards never moves the
            // monster.
            float safeDeltaTime = Math.Max(0.0f, deltaTime);

            if (State == MonsterState.Escaping)
            {
                // The direction comes from which side of the origin the monster is already on, and
                // a monster exactly at the origin moves toward +X. For example, with origin X=0,
                // distance 5, current X=-2, speed 4 and dt 1: remaining is 3, direction is -1, the
                // step is min(4,3)=3, the result is X=-5, and the state becomes Hidden.
                float escapedDistance = currentPosition.X - _escapeOrigin.X;
                float remainingDistance = _escapeDistance
                    - Math.Abs(escapedDistance);

                if (remainingDistance <= 0.0001f)
                {
                    State = MonsterState.Hidden;
                    return currentPosition;
                }

                float escapeDirection = escapedDistance >= 0.0f
                    ? 1.0f
                    : -1.0f;

                float escapeStep = Math.Min(
                    _retreatSpeed * safeDeltaTime,
                    remainingDistance);

                // Hidden is set on the frame that arrives, so the next call returns early instead
                // of computing a zero step.
                if (escapeStep >= remainingDistance - 0.0001f)
                {
                    State = MonsterState.Hidden;
                }

                return new Vector2(
                    currentPosition.X + escapeDirection * escapeStep,
                    currentPosition.Y);
            }

            float toTarget = targetPosition.X - currentPosition.X;
            float distanceToTarget = Math.Abs(toTarget);

            if (State == MonsterState.Pursuing)
            {
                if (distanceToTarget <= 0.0001f)
                {
                    return currentPosition;
                }

                // The step is capped at the gap so the monster never overshoots the target. At
                // speed 5, dt 0.5 and a gap of 1, the step is 1, not 2.5.
                float step = Math.Min(_pursuitSpeed * safeDeltaTime, distanceToTarget);
                float direction = Math.Sign(toTarget);
                return new Vector2(currentPosition.X + direction * step, currentPosition.Y);
            }

            // Any state that reaches this point is handled as a retreat, which backs away from the
            // target until the gap reaches _retreatDistance. With retreat distance 3, target X=10,
            // current X=9, speed 1 and dt 0.5, the monster moves 0.5 away to X=8.5.
            if (distanceToTarget >= _retreatDistance)
            {
                State = MonsterState.Dormant;
                return currentPosition;
            }

            float retreatDirection = toTarget >= 0.0f ? -1.0f : 1.0f;
            float remaining = _retreatDistance - distanceToTarget;
            float retreatStep = Math.Min(_retreatSpeed * safeDeltaTime, remaining);

            if (retreatStep >= remaining)
            {
                State = MonsterState.Dormant;
            }

            return new Vector2(currentPosition.X + retreatDirection * retreatStep, currentPosition.Y);
        }

        /// <summary>
        /// The checks run in priority order: Escaping and Hidden are left alone, a missing target
        /// gives Dormant, an active threat gives Pursuing, and losing the threat while pursuing
        /// gives Retreating. In every other case the state stays as it is, so Dormant does not wake
        /// up without a threat.
        /// </summary>
        private void RefreshState()
        {
            if (State == MonsterState.Escaping || State == MonsterState.Hidden)
            {
                return;
            }

            if (!_hasTarget)
            {
                State = MonsterState.Dormant;
                return;
            }

            if (_threatActive)
            {
                State = MonsterState.Pursuing;
                return;
            }

            if (State == MonsterState.Pursuing)
            {
                State = MonsterState.Retreating;
            }
        }

        private readonly float _pursuitSpeed;
        private readonly float _retreatSpeed;
        private readonly float _retreatDistance;

        private bool _threatActive;
        private bool _hasTarget;
        private Vector2 _escapeOrigin;
        private float _escapeDistance;
    }
}
