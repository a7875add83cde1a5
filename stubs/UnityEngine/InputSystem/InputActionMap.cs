// Stand-in for Unity's InputActionMap (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public sealed class InputActionMap
    {
        private readonly string _name;
        private readonly string _id;
        private readonly List<InputAction> _actions = new List<InputAction>();
        private readonly List<InputBinding> _bindings = new List<InputBinding>();

        [NonSerialized] private InputActionAsset _asset;

        internal InputActionMap(InputActionMapJson json, InputActionAsset asset)
        {
            _name = json.Name ?? string.Empty;
            _id = string.IsNullOrEmpty(json.Id) ? Guid.NewGuid().ToString() : json.Id;
            _asset = asset;

            foreach (InputActionJson action in json.Actions ?? new List<InputActionJson>())
            {
                _actions.Add(new InputAction(action, this));
            }

            foreach (InputBindingJson binding in json.Bindings ?? new List<InputBindingJson>())
            {
                _bindings.Add(InputBinding.FromJson(binding));
            }
        }

        public string name => _name;

        /// <summary>True while any of the map's actions is enabled.</summary>
        public bool enabled
        {
            get
            {
                foreach (InputAction action in _actions)
                {
                    if (action.enabled)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        internal IReadOnlyList<InputBinding> Bindings => _bindings;

        // An asset destroyed with its actions still enabled must stop raising them.
        internal bool OwnerWasDestroyed => _asset is not null && _asset == null;

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
            {
                throw new ArgumentNullException(nameof(actionNameOrId));
            }

            foreach (InputAction action in _actions)
            {
                if (action.Matches(actionNameOrId))
                {
                    return action;
                }
            }

            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{_name}'.", nameof(actionNameOrId));
            }

            return null;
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

        internal bool Matches(string nameOrId)
        {
            if (string.Equals(_name, nameOrId, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return string.Equals(_id.Trim('{', '}'), nameOrId.Trim('{', '}'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The binding's "action" names the action, its id, or "Map/Action".</summary>
        internal bool BindingTargets(InputBinding binding, InputAction action)
        {
            string target = binding.Action;
            int slash = target.IndexOf('/');

            if (slash >= 0)
            {
                if (!Matches(target.Substring(0, slash)))
                {
                    return false;
                }

                target = target.Substring(slash + 1);
            }

            return target.Length > 0 && action.Matches(target);
        }

        internal InputActionMapJson ToJson()
        {
            var json = new InputActionMapJson
            {
                Name = _name,
                Id = _id,
                Actions = new List<InputActionJson>(),
                Bindings = new List<InputBindingJson>(),
            };

            foreach (InputAction action in _actions)
            {
                json.Actions.Add(action.ToJson());
            }

            foreach (InputBinding binding in _bindings)
            {
                json.Bindings.Add(binding.ToJson());
            }

            return json;
        }
    }
}
