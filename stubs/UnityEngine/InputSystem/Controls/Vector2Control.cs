// Stand-in for Unity's Vector2Control (UnityEngine.InputSystem.Controls), written for this project's scripts.
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// Has no x and y child controls, unlike Unity's Vector2Control.
    /// </summary>
    public class Vector2Control
    {
        private Vector2 _hostValue;
        private Vector2 _value;

        public Vector2 ReadValue()
        {
            return _value;
        }

        internal void SetFromHost(Vector2 value)
        {
            _hostValue = value;
        }

        internal void Latch()
        {
            _value = _hostValue;
        }

        internal void Clear()
        {
            _hostValue = Vector2.zero;
            _value = Vector2.zero;
        }
    }
}
