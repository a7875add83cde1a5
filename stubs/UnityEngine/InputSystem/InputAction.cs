// Stand-in for Unity's InputAction (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public sealed class InputAction
    {
        // Unity's default button press point: an action counts as pressed from this actuation on.
        private const float PressPoint = 0.5f;

        private string _name;
        private InputActionType _type;
        private string _id;
        private string _expectedControlType;
        private string _processors;
        private string _interactions;
        private bool _initialStateCheck;

        [NonSerialized] private InputActionMap _map;
        [NonSerialized] private bool _enabled;
        [NonSerialized] private List<Source> _sources;

        [field: NonSerialized]
        public event Action<CallbackContext> performed;

        internal InputAction(InputActionJson json, InputActionMap map)
        {
            _name = json.Name ?? string.Empty;
            _type = ParseType(json.Type);
            _id = string.IsNullOrEmpty(json.Id) ? Guid.NewGuid().ToString() : json.Id;
            _expectedControlType = json.ExpectedControlType ?? string.Empty;
            _processors = json.Processors ?? string.Empty;
            _interactions = json.Interactions ?? string.Empty;
            _initialStateCheck = json.InitialStateCheck;
            _map = map;
        }

        public string name => _name;

        public InputActionType type => _type;

        public bool enabled => _enabled;

        internal string Id => _id;

        internal bool OwnerWasDestroyed => _map != null && _map.OwnerWasDestroyed;

        public void Enable()
        {
            if (_enabled)
            {
                return;
            }

            _enabled = true;
            InputRuntime.Register(this);
        }

        public void Disable()
        {
            if (!_enabled)
            {
                return;
            }

            _enabled = false;
            InputRuntime.Unregister(this);
        }

        /// <summary>
        /// The value of the most actuated binding, as Unity's conflict resolution picks it;
        /// default while the action is disabled or nothing is actuated.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            Source active = _enabled ? FindMostActuated() : null;

            if (typeof(TValue) == typeof(Vector2))
            {
                if (active == null)
                {
                    return default;
                }

                if (!active.GivesVector2)
                {
                    throw ValueTypeMismatch(typeof(TValue), active);
                }

                return (TValue)(object)active.ReadVector2();
            }

            if (typeof(TValue) == typeof(float))
            {
                if (active == null)
                {
                    return default;
                }

                if (active.GivesVector2)
                {
                    throw ValueTypeMismatch(typeof(TValue), active);
                }

                return (TValue)(object)active.Magnitude;
            }

            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from action '{_name}'; this stand-in reads Vector2 and float.");
        }

        public bool IsPressed()
        {
            if (!_enabled)
            {
                return false;
            }

            Source active = FindMostActuated();
            return active != null && active.Magnitude >= PressPoint;
        }

        internal InputActionJson ToJson()
        {
            return new InputActionJson
            {
                Name = _name,
                Type = _type.ToString(),
                Id = _id,
                ExpectedControlType = _expectedControlType,
                Processors = _processors,
                Interactions = _interactions,
                InitialStateCheck = _initialStateCheck,
            };
        }

        internal bool Matches(string nameOrId)
        {
            if (string.Equals(_name, nameOrId, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            string trimmed = nameOrId.Trim('{', '}');
            return string.Equals(_id.Trim('{', '}'), trimmed, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A button action performs when one of its buttons went down in this update while none of
        /// them was already held before it.
        /// </summary>
        internal bool WasPressedInThisUpdate()
        {
            if (_type != InputActionType.Button)
            {
                return false;
            }

            bool wentDown = false;

            foreach (Source source in GetSources())
            {
                if (source.Control is ButtonControl button)
                {
                    if (button.WasHeldAtPreviousUpdate)
                    {
                        return false;
                    }

                    wentDown |= button.wasPressedThisFrame;
                }
            }

            return wentDown;
        }

        internal void RaisePerformed()
        {
            Action<CallbackContext> handlers = performed;

            if (handlers == null)
            {
                return;
            }

            // As in Unity, an exception in one callback is logged and does not stop the others.
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(new CallbackContext(this));
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception.ToString());
                }
            }
        }

        private static InputActionType ParseType(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return InputActionType.Value;
            }

            if (Enum.TryParse(text, true, out InputActionType parsed))
            {
                return parsed;
            }

            throw new ArgumentException($"Unknown input action type '{text}'.");
        }

        private Exception ValueTypeMismatch(Type requested, Source active)
        {
            string controlType = active.GivesVector2 ? "Vector2" : "float";
            return new InvalidOperationException(
                $"Cannot read value of type '{requested.Name}' from action '{_name}': its active binding gives '{controlType}'.");
        }

        private Source FindMostActuated()
        {
            Source best = null;
            float bestMagnitude = 0f;

            foreach (Source source in GetSources())
            {
                float magnitude = source.Magnitude;

                if (magnitude > bestMagnitude)
                {
                    best = source;
                    bestMagnitude = magnitude;
                }
            }

            return best;
        }

        private List<Source> GetSources()
        {
            if (_sources != null)
            {
                return _sources;
            }

            _sources = new List<Source>();
            Source composite = null;

            foreach (InputBinding binding in _map.Bindings)
            {
                if (binding.IsPartOfComposite)
                {
                    if (composite != null)
                    {
                        composite.AddPart(binding.Name, InputRuntime.ResolvePath(binding.Path) as ButtonControl);
                    }

                    continue;
                }

                composite = null;

                if (!_map.BindingTargets(binding, this))
                {
                    continue;
                }

                if (binding.IsComposite)
                {
                    composite = Source.ForComposite(binding.Path);

                    if (composite != null)
                    {
                        _sources.Add(composite);
                    }

                    continue;
                }

                InputControl control = InputRuntime.ResolvePath(binding.Path);

                // A binding to a device that is not here (a gamepad, say) resolves to nothing, as in Unity.
                if (control != null)
                {
                    _sources.Add(new Source(control));
                }
            }

            return _sources;
        }

        public struct CallbackContext
        {
            private readonly InputAction _action;

            internal CallbackContext(InputAction action)
            {
                _action = action;
            }

            public InputAction action => _action;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return _action != null ? _action.ReadValue<TValue>() : default;
            }
        }

        // One thing an action reads: a single control, or a 2DVector composite of buttons.
        private sealed class Source
        {
            private readonly List<ButtonControl> _up = new List<ButtonControl>();
            private readonly List<ButtonControl> _down = new List<ButtonControl>();
            private readonly List<ButtonControl> _left = new List<ButtonControl>();
            private readonly List<ButtonControl> _right = new List<ButtonControl>();
            private readonly bool _isComposite;
            private readonly bool _normalize;

            internal Source(InputControl control)
            {
                Control = control;
            }

            private Source(bool normalize)
            {
                _isComposite = true;
                _normalize = normalize;
            }

            internal InputControl Control { get; }

            internal bool GivesVector2 => _isComposite || Control is Vector2Control;

            internal float Magnitude => _isComposite ? ReadVector2().magnitude : Control.Magnitude;

            /// <summary>
            /// A 2DVector (or its alias Dpad) composite; its mode parameter 0 (the default) is
            /// DigitalNormalized, 1 Digital, 2 Analog. Other composite kinds are not read here.
            /// </summary>
            internal static Source ForComposite(string path)
            {
                string kind = path ?? string.Empty;
                string parameters = string.Empty;
                int open = kind.IndexOf('(');

                if (open >= 0)
                {
                    parameters = kind.Substring(open + 1).TrimEnd(')');
                    kind = kind.Substring(0, open);
                }

                kind = kind.Trim();

                if (!string.Equals(kind, "2DVector", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(kind, "Dpad", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                bool normalize = true;

                foreach (string parameter in parameters.Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = parameter.Split('=');

                    if (pair.Length == 2 && string.Equals(pair[0].Trim(), "mode", StringComparison.OrdinalIgnoreCase))
                    {
                        normalize = pair[1].Trim() == "0";
                    }
                }

                return new Source(normalize);
            }

            internal void AddPart(string part, ButtonControl control)
            {
                if (control == null)
                {
                    return;
                }

                switch ((part ?? string.Empty).ToLowerInvariant())
                {
                    case "up":
                        _up.Add(control);
                        break;
                    case "down":
                        _down.Add(control);
                        break;
                    case "left":
                        _left.Add(control);
                        break;
                    case "right":
                        _right.Add(control);
                        break;
                }
            }

            internal Vector2 ReadVector2()
            {
                if (!_isComposite)
                {
                    return Control is Vector2Control vector ? vector.ReadValue() : Vector2.zero;
                }

                float x = AnyPressed(_right) - AnyPressed(_left);
                float y = AnyPressed(_up) - AnyPressed(_down);
                Vector2 value = new Vector2(x, y);

                if (_normalize && (x != 0f || y != 0f))
                {
                    float length = Mathf.Sqrt((x * x) + (y * y));
                    value = new Vector2(x / length, y / length);
                }

                return value;
            }

            private static float AnyPressed(List<ButtonControl> controls)
            {
                foreach (ButtonControl control in controls)
                {
                    if (control.isPressed)
                    {
                        return 1f;
                    }
                }

                return 0f;
            }
        }
    }
}
