// Stand-in for Unity's Keyboard device (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        // Control names as they appear in binding paths such as "<Keyboard>/leftShift": the keys the
        // player's actions, the scripts and the host's commands use.
        private static readonly string[] ControlNames =
        {
            "space", "tab", "e", "a", "d", "w", "s", "leftShift",
            "leftArrow", "rightArrow", "upArrow", "downArrow",
        };

        private readonly Dictionary<string, ButtonControl> _keys =
            new Dictionary<string, ButtonControl>(StringComparer.OrdinalIgnoreCase);

        internal Keyboard()
        {
            foreach (string controlName in ControlNames)
            {
                _keys.Add(controlName, new ButtonControl());
            }
        }

        public static Keyboard current => InputRuntime.Keyboard;

        public ButtonControl tabKey => _keys["tab"];

        public ButtonControl eKey => _keys["e"];

        internal IEnumerable<ButtonControl> AllKeys => _keys.Values;

        /// <summary>Finds a key by its control name ("w", "leftShift"; case does not matter); null when there is none.</summary>
        internal ButtonControl FindKey(string name)
        {
            return _keys.TryGetValue(name, out ButtonControl key) ? key : null;
        }
    }
}
