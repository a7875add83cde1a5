/*
 * Turns model state into view calls. It stores the latest target, asks the model for the next
 * position on each tick, and converts the horizontal part of that step into a velocity for the
 * view. Vertical motion is left to the view's physics. Each method that can change the state calls
 * RefreshVisibility, keeping the view hidden exactly while the state is Hidden. Vectors here are
 * System.Numerics types, not Unity's.
 */
using System;
using System.Numerics;
using JamProject.Features.Gameplay.Monster.Model;
using JamProject.Features.Gameplay.Monster.View;

namespace JamProject.Features.Gameplay.Monster.Controller
{
    /// <summary>
    /// Reacts to threat changes, moves the monster toward its target and hides it while its state is hidden.
    /// </summary>
    public sealed class MonsterPresenter
    {
        private readonly MonsterModel _model;
        private readonly MonsterMovementView _view;

        private Vector2 _targetPosition;
        private bool _hasTarget;

        public MonsterPresenter(MonsterModel model, MonsterMovementView view)
        {
            _model = model;
            _view = view;
            // The view starts visible and still, whatever the model's initial state, until the
            // first refresh.
            _view.SetVisible(true);
            _view.SetHorizontalVelocity(0f);
        }

        /// <summary>
        /// Assigns the monster's chase destination.
        /// </summary>
        public void SetTarget(float x, float y)
        {
            _targetPosition = new Vector2(x, y);
            _hasTarget = true;
            _model.SetTargetAvailable(true);
            RefreshVisibility();
        }

        /// <summary>
        /// Clears the target while preserving the monster's normal threat state.
        /// </summary>
        public void ClearTarget()
        {
            _hasTarget = false;
            _model.SetTargetAvailable(false);
            _view.SetHorizontalVelocity(0f);
            RefreshVisibility();
        }

        public void SetThreatActive(bool isActive)
        {
            _model.SetThreatActive(isActive);
            RefreshVisibility();

            // Stops motion at once instead of waiting for the next Tick.
            if (_model.State == MonsterState.Dormant || _model.State == MonsterState.Hidden)
            {
                _view.SetHorizontalVelocity(0f);
            }
        }

        /// <summary>
        /// Starts a retreat away from a lit torch.
        /// </summary>
        public void BeginEscape(float originX, float originY, float escapeDistance)
        {
            _model.BeginEscape(new Vector2(originX, originY), escapeDistance);
            RefreshVisibility();
        }

        public void Tick(float deltaTime)
        {
            // With no target, or in a resting state, velocity is forced to zero each tick.
            if (!_hasTarget || _model.State == MonsterState.Dormant || _model.State == MonsterState.Hidden)
            {
                _view.SetHorizontalVelocity(0f);
                RefreshVisibility();
                return;
            }

            // A negative delta is clamped to 0.
            float stepTime = Math.Max(0f, deltaTime);
            Vector2 currentPosition = new Vector2(_view.PositionX, _view.PositionY);
            Vector2 nextPosition = _model.CalculateNextPosition(
                currentPosition,
                _targetPosition,
                stepTime);

            // Example: x goes from 1.00 to 1.13 over 0.02 s, giving 6.5 units/s. The guard avoids
            // dividing by a zero or near-zero step. The model's Y result is discarded here.
            float horizontalVelocity = stepTime > 0.0001f
                ? (nextPosition.X - currentPosition.X) / stepTime
                : 0f;

            _view.SetHorizontalVelocity(horizontalVelocity);
            RefreshVisibility();

            // The state is read again after CalculateNextPosition. If it is now Dormant or Hidden,
            // the velocity just set is zeroed.
            if (_model.State == MonsterState.Dormant || _model.State == MonsterState.Hidden)
            {
                _view.SetHorizontalVelocity(0f);
            }
        }

        private void RefreshVisibility()
        {
            _view.SetVisible(_model.State != MonsterState.Hidden);
        }
    }
}
