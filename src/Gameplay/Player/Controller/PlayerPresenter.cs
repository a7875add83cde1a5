/*
 * On each fixed step, reads the body's velocity and the current input, then asks the model for a
 * new horizontal speed and a capped fall speed. It applies a jump when one is allowed and writes
 * both velocities back to the view.
 */
using JamProject.Features.Gameplay.Player.Model;
using JamProject.Features.Gameplay.Player.Services;
using JamProject.Features.Gameplay.Player.View;

namespace JamProject.Features.Gameplay.Player.Controller
{
    public sealed class PlayerPresenter
    {
        private readonly PlayerMovementModel _model;
        private readonly PlayerInputReader _input;
        private readonly PlayerMovementView _view;

        public PlayerPresenter(PlayerMovementModel model, PlayerInputReader input, PlayerMovementView view)
        {
            _model = model;
            _input = input;
            _view = view;
        }

        public void Tick(float deltaTime)
        {
            float horizontalVelocity = _model.CalculateHorizontalVelocity(_view.HorizontalVelocity, _input.HorizontalInput, deltaTime, _input.IsSprinting);
            // Only downward speed is capped, and upward speed passes through unchanged.
            float verticalVelocity = _model.LimitFallSpeed(_view.VerticalVelocity);
            bool isGrounded = _view.IsGrounded();

            // A jump needs a pending request, ground contact and no upward motion above 0.01, so
            // it cannot fire mid-rise. The request is consumed first on every tick, so a press
            // made in the air is dropped rather than held.
            if (_input.ConsumeJumpRequest() && isGrounded && verticalVelocity <= 0.01f)
            {
                verticalVelocity = _model.JumpVelocity;
            }

            _view.SetVelocity(horizontalVelocity, verticalVelocity);
        }
    }
}
