// Stand-in for Unity's KeyControl (UnityEngine.InputSystem.Controls), written for this project's scripts.
namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl : ButtonControl
    {
        internal KeyControl(string controlName)
            : base(controlName)
        {
        }
    }
}
