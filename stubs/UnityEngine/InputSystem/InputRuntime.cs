// Stand-in for the Input System's update loop (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Owns the devices and the enabled actions. At the start of each frame it latches what the
    /// host set and then raises <c>performed</c> for button actions pressed in that update.
    /// Touching any static member runs the static constructor, which hooks the frame.
    /// </summary>
    internal static class InputRuntime
    {
        private const string KeyboardPath = "<Keyboard>/";

        private static readonly List<InputAction> EnabledActions = new List<InputAction>();

        internal static readonly Keyboard Keyboard = new Keyboard();
        internal static readonly Mouse Mouse = new Mouse();

        static InputRuntime()
        {
            EngineHost.InputUpdate += OnInputUpdate;
            EngineHost.ResetState += OnResetState;
        }

        internal static void Register(InputAction action)
        {
            EnabledActions.Add(action);
        }

        internal static void Unregister(InputAction action)
        {
            EnabledActions.Remove(action);
        }

        /// <summary>Resolves a binding path such as "&lt;Keyboard&gt;/w"; null for any other device.</summary>
        internal static ButtonControl ResolvePath(string path)
        {
            return path.StartsWith(KeyboardPath, StringComparison.OrdinalIgnoreCase)
                ? Keyboard.FindKey(path.Substring(KeyboardPath.Length))
                : null;
        }

        private static void OnInputUpdate()
        {
            foreach (ButtonControl key in Keyboard.AllKeys)
            {
                key.Latch();
            }

            Mouse.Latch();

            // A handler may enable or disable actions, so the loop runs over a snapshot.
            foreach (InputAction action in EnabledActions.ToArray())
            {
                if (action.Enabled && action.WasPressedInThisUpdate())
                {
                    action.RaisePerformed();
                }
            }
        }

        private static void OnResetState()
        {
            foreach (ButtonControl key in Keyboard.AllKeys)
            {
                key.Clear();
            }

            Mouse.Clear();

            foreach (InputAction action in EnabledActions.ToArray())
            {
                action.Disable();
            }
        }
    }
}
