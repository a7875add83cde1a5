// Stand-in for Unity's Mouse device (UnityEngine.InputSystem), written for this project's scripts.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        private readonly Vector2Control _position = new Vector2Control();
        private readonly ButtonControl _leftButton = new ButtonControl();

        public static Mouse current => InputRuntime.Mouse;

        /// <summary>Pointer position in screen pixels, origin at the bottom left.</summary>
        public Vector2Control position => _position;

        public ButtonControl leftButton => _leftButton;

        internal void Latch()
        {
            _position.Latch();
            _leftButton.Latch();
        }

        internal void Clear()
        {
            _position.Clear();
            _leftButton.Clear();
        }
    }
}
