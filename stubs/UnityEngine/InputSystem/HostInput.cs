// Stand-in host API for the Input System devices (UnityEngine.InputSystem), written for this project's scripts.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// What the host (the example or a test) uses to press keys and move the pointer. Changes show
    /// at the next frame's input update.
    /// </summary>
    public static class HostInput
    {
        /// <summary>
        /// Presses or releases a keyboard key by its control name ("tab", "e", "space", "a", "d",
        /// "w", "s", "leftShift", "upArrow", ...; case does not matter). Returns false for an unknown name.
        /// </summary>
        public static bool SetKey(string name, bool down)
        {
            ButtonControl key = InputRuntime.Keyboard.FindKey(name);

            if (key == null)
            {
                return false;
            }

            key.SetFromHost(down);
            return true;
        }

        /// <summary>Moves the pointer, in screen pixels with the origin at the bottom left.</summary>
        public static void SetMousePosition(Vector2 screenPixels)
        {
            InputRuntime.Mouse.position.SetFromHost(screenPixels);
        }

        /// <summary>Presses or releases the left mouse button.</summary>
        public static void SetMouseButton(bool down)
        {
            InputRuntime.Mouse.leftButton.SetFromHost(down);
        }
    }
}
