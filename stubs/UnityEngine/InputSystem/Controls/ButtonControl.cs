// Stand-in for Unity's ButtonControl (UnityEngine.InputSystem.Controls), written for this project's scripts.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        private bool _hostDown;
        // A press (or release) between two input updates counts even when it is undone before the
        // update, as Unity's event queue would see it.
        private bool _wentDownSinceUpdate;
        private bool _isPressed;
        private bool _wasPressedThisFrame;
        private bool _wasHeldAtPreviousUpdate;

        internal ButtonControl(string controlName)
            : base(controlName)
        {
        }

        public bool isPressed => _isPressed;

        public bool wasPressedThisFrame => _wasPressedThisFrame;

        internal bool WasHeldAtPreviousUpdate => _wasHeldAtPreviousUpdate;

        internal override float Magnitude => _isPressed ? 1f : 0f;

        internal void SetFromHost(bool down)
        {
            if (down && !_hostDown)
            {
                _wentDownSinceUpdate = true;
            }

            _hostDown = down;
        }

        internal override void Latch()
        {
            _wasHeldAtPreviousUpdate = _isPressed;
            _wasPressedThisFrame = _wentDownSinceUpdate;
            _isPressed = _hostDown;
            _wentDownSinceUpdate = false;
        }

        internal override void Clear()
        {
            _hostDown = false;
            _wentDownSinceUpdate = false;
            _isPressed = false;
            _wasPressedThisFrame = false;
            _wasHeldAtPreviousUpdate = false;
        }
    }
}
