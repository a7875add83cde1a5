// Stand-in for Unity's Mouse device (UnityEngine.InputSystem), written for this project's scripts.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        private readonly Vector2Control _position = new Vector2Control("position");
        private readonly ButtonControl _leftButton = new ButtonControl("leftButton");

        internal Mouse()
        {
        }

        public static Mouse current => InputRuntime.Mouse;

        /// <summary>Pointer position in screen pixels, origin at the bottom left.</summary>
        public Vector2Control position => _position;

        public ButtonControl leftButton => _leftButton;

        internal InputControl FindControl(string name)
        {
            if (string.Equals(name, "position", StringComparison.OrdinalIgnoreCase))
            {
                return _position;
            }

            if (string.Equals(name, "leftButton", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "press", StringComparison.OrdinalIgnoreCase))
            {
                return _leftButton;
            }

            return null;
        }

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
