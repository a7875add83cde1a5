// Stand-in for Unity's InputActionMap (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        private readonly string _name;
        private readonly List<InputAction> _actions = new List<InputAction>();

        internal InputActionMap(InputActionMapJson json)
        {
            _name = json.Name;

            foreach (InputActionJson action in json.Actions)
            {
                _actions.Add(new InputAction(action, json.Bindings));
            }
        }

        internal string Name => _name;

        public InputAction FindAction(string actionName)
        {
            // Matches only an action's name; Unity's FindAction also accepts an action's ID.
            return _actions.Find(action => string.Equals(action.Name, actionName, StringComparison.OrdinalIgnoreCase));
        }

        public void Enable()
        {
            foreach (InputAction action in _actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in _actions)
            {
                action.Disable();
            }
        }
    }
}
