// Stand-in for Unity's InputControl (UnityEngine.InputSystem), written for this project's scripts.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Base of every control on a device. The host writes a pending state at any time; the input
    /// update at the start of a frame latches it, so a change shows from the next frame on.
    /// </summary>
    public abstract class InputControl
    {
        internal InputControl(string controlName)
        {
            ControlName = controlName;
        }

        internal string ControlName { get; }

        // How far the control is actuated: 0..1 for buttons, the vector length for vectors.
        internal abstract float Magnitude { get; }

        internal abstract void Latch();

        internal abstract void Clear();
    }
}
