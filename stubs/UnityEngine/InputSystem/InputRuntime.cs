// Stand-in for the Input System's update loop (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Owns the devices and the enabled actions. At the start of each frame it latches what the
    /// host set and then raises <c>performed</c> for button actions pressed in that update.
    /// </summary>
    internal static class InputRuntime
    {
        private static readonly List<InputAction> EnabledActions = new List<InputAction>();

        internal static readonly Keyboard Keyboard = new Keyboard();
        internal static readonly Mouse Mouse = new Mouse();

        static InputRuntime()
        {
            EngineHost.InputUpdate += OnInputUpdate;
            EngineHost.ResetState += OnResetState;
        }

        // Touching any static member runs the static constructor above, which hooks the frame.
        internal static void EnsureHooked()
        {
        }

        internal static void Register(InputAction action)
        {
            if (!EnabledActions.Contains(action))
            {
                EnabledActions.Add(action);
            }
        }

        internal static void Unregister(InputAction action)
        {
            EnabledActions.Remove(action);
        }

        /// <summary>Resolves a binding path such as "&lt;Keyboard&gt;/w"; null when nothing matches.</summary>
        internal static InputControl ResolvePath(string path)
        {
            if (string.IsNullOrEmpty(path) || path[0] != '<')
            {
                return null;
            }

            int layoutEnd = path.IndexOf('>');

            if (layoutEnd < 0 || layoutEnd + 2 > path.Length || path[layoutEnd + 1] != '/')
            {
                return null;
            }

            string layout = path.Substring(1, layoutEnd - 1);
            string control = path.Substring(layoutEnd + 2);

            if (string.Equals(layout, "Keyboard", StringComparison.OrdinalIgnoreCase))
            {
                return Keyboard.FindKey(control);
            }

            if (string.Equals(layout, "Mouse", StringComparison.OrdinalIgnoreCase)
                || string.Equals(layout, "Pointer", StringComparison.OrdinalIgnoreCase))
            {
                return Mouse.FindControl(control);
            }

            return null;
        }

        private static void OnInputUpdate()
        {
            foreach (InputControl key in Keyboard.AllKeys)
            {
                key.Latch();
            }

            Mouse.Latch();

            // A handler may enable or disable actions, so the loop runs over a snapshot.
            InputAction[] snapshot = EnabledActions.ToArray();

            foreach (InputAction action in snapshot)
            {
                if (!action.enabled)
                {
                    continue;
                }

                if (action.OwnerWasDestroyed)
                {
                    action.Disable();
                    continue;
                }

                if (action.WasPressedInThisUpdate())
                {
                    action.RaisePerformed();
                }
            }
        }

        private static void OnResetState()
        {
            foreach (InputControl key in Keyboard.AllKeys)
            {
                key.Clear();
            }

            Mouse.Clear();

            foreach (InputAction action in EnabledActions.ToArray())
            {
                action.Disable();
            }

            EnabledActions.Clear();
        }
    }
}
