// Stand-in for Unity's Vector2Control (UnityEngine.InputSystem.Controls), written for this project's scripts.
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl
    {
        private Vector2 _hostValue;
        private Vector2 _value;

        internal Vector2Control(string controlName)
            : base(controlName)
        {
        }

        internal override float Magnitude => _value.magnitude;

        public Vector2 ReadValue()
        {
            return _value;
        }

        internal void SetFromHost(Vector2 value)
        {
            _hostValue = value;
        }

        internal override void Latch()
        {
            _value = _hostValue;
        }

        internal override void Clear()
        {
            _hostValue = Vector2.zero;
            _value = Vector2.zero;
        }
    }
}
