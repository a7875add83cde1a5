// Stand-in for Unity's Keyboard device (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        // Control names as they appear in binding paths such as "<Keyboard>/leftShift".
        private static readonly string[] ControlNames =
        {
            "space", "enter", "tab", "escape", "backspace", "backquote", "quote", "semicolon", "comma",
            "period", "slash", "backslash", "leftBracket", "rightBracket", "minus", "equals",
            "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m",
            "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z",
            "1", "2", "3", "4", "5", "6", "7", "8", "9", "0",
            "leftShift", "rightShift", "leftAlt", "rightAlt", "leftCtrl", "rightCtrl",
            "leftArrow", "rightArrow", "upArrow", "downArrow",
            "pageDown", "pageUp", "home", "end", "insert", "delete", "capsLock",
            "numpadEnter", "numpadPlus", "numpadMinus",
            "numpad0", "numpad1", "numpad2", "numpad3", "numpad4",
            "numpad5", "numpad6", "numpad7", "numpad8", "numpad9",
            "f1", "f2", "f3", "f4", "f5", "f6", "f7", "f8", "f9", "f10", "f11", "f12",
        };

        private readonly Dictionary<string, KeyControl> _keys =
            new Dictionary<string, KeyControl>(StringComparer.OrdinalIgnoreCase);

        internal Keyboard()
        {
            foreach (string controlName in ControlNames)
            {
                _keys.Add(controlName, new KeyControl(controlName));
            }
        }

        public static Keyboard current => InputRuntime.Keyboard;

        public KeyControl tabKey => _keys["tab"];

        public KeyControl eKey => _keys["e"];

        internal IEnumerable<KeyControl> AllKeys => _keys.Values;

        /// <summary>
        /// Finds a key by its control name ("w", "leftShift", "1"), also accepting the property
        /// form ("wKey", "digit1Key") and a few common spellings; null when there is none.
        /// </summary>
        internal KeyControl FindKey(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (_keys.TryGetValue(name, out KeyControl key))
            {
                return key;
            }

            string trimmed = name;

            if (trimmed.Length > 3 && trimmed.EndsWith("Key", StringComparison.OrdinalIgnoreCase))
            {
                trimmed = trimmed.Substring(0, trimmed.Length - 3);
            }

            if (trimmed.StartsWith("digit", StringComparison.OrdinalIgnoreCase) && trimmed.Length == 6)
            {
                trimmed = trimmed.Substring(5);
            }
            else if (string.Equals(trimmed, "return", StringComparison.OrdinalIgnoreCase))
            {
                trimmed = "enter";
            }
            else if (string.Equals(trimmed, "esc", StringComparison.OrdinalIgnoreCase))
            {
                trimmed = "escape";
            }

            return _keys.TryGetValue(trimmed, out key) ? key : null;
        }
    }
}
