// Stand-in for Unity's ButtonControl (UnityEngine.InputSystem.Controls), written for this project's scripts.
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// A key or mouse button. The host writes a pending state at any time; the input update at the
    /// start of a frame latches it, so a change shows from the next frame on.
    /// </summary>
    public class ButtonControl
    {
        private bool _hostDown;
        // A press (or release) between two input updates counts even when it is undone before the
        // update, as Unity's event queue would see it.
        private bool _wentDownSinceUpdate;
        private bool _isPressed;
        private bool _wasPressedThisFrame;
        private bool _wasHeldAtPreviousUpdate;

        public bool wasPressedThisFrame => _wasPressedThisFrame;

        internal bool IsPressed => _isPressed;

        internal bool WasHeldAtPreviousUpdate => _wasHeldAtPreviousUpdate;

        internal void SetFromHost(bool down)
        {
            if (down && !_hostDown)
            {
                _wentDownSinceUpdate = true;
            }

            _hostDown = down;
        }

        internal void Latch()
        {
            _wasHeldAtPreviousUpdate = _isPressed;
            _wasPressedThisFrame = _wentDownSinceUpdate;
            _isPressed = _hostDown;
            _wentDownSinceUpdate = false;
        }

        internal void Clear()
        {
            _hostDown = false;
            _wentDownSinceUpdate = false;
            _isPressed = false;
            _wasPressedThisFrame = false;
            _wasHeldAtPreviousUpdate = false;
        }
    }
}
