// Stand-in for Unity's InputAction (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        private readonly string _name;
        private readonly bool _isButton;
        private readonly List<Source> _sources = new List<Source>();
        private bool _enabled;

        public event Action<CallbackContext> performed;

        internal InputAction(InputActionJson json, List<InputBindingJson> bindings)
        {
            _name = json.Name;
            _isButton = string.Equals(json.Type, "Button", StringComparison.OrdinalIgnoreCase);

            Source composite = null;

            foreach (InputBindingJson binding in bindings)
            {
                if (binding.IsPartOfComposite)
                {
                    composite?.AddPart(binding.Name, InputRuntime.ResolvePath(binding.Path));
                    continue;
                }

                composite = null;

                if (!string.Equals(binding.Action, _name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (binding.IsComposite)
                {
                    // 2DVector is the only composite kind read here.
                    if (string.Equals(binding.Path, "2DVector", StringComparison.OrdinalIgnoreCase))
                    {
                        composite = new Source(null);
                        _sources.Add(composite);
                    }

                    continue;
                }

                ButtonControl control = InputRuntime.ResolvePath(binding.Path);

                // A binding to a device that is not here (a gamepad, say) resolves to nothing, as in Unity.
                if (control != null)
                {
                    _sources.Add(new Source(control));
                }
            }
        }

        internal string Name => _name;

        internal bool Enabled => _enabled;

        internal void Enable()
        {
            if (_enabled)
            {
                return;
            }

            _enabled = true;
            InputRuntime.Register(this);
        }

        internal void Disable()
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
        /// default while the action is disabled or nothing is actuated. Only composites give a Vector2.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (typeof(TValue) != typeof(Vector2))
            {
                throw new InvalidOperationException(
                    $"Cannot read value of type '{typeof(TValue).Name}' from action '{_name}'; this stand-in reads Vector2.");
            }

            Source active = _enabled ? FindMostActuated() : null;

            if (active == null)
            {
                return default;
            }

            if (active.Button != null)
            {
                throw new InvalidOperationException(
                    $"Cannot read value of type 'Vector2' from action '{_name}': its active binding gives 'float'.");
            }

            return (TValue)(object)active.ReadVector2();
        }

        // Every control here is a button, so any actuation passes the press point.
        public bool IsPressed()
        {
            return _enabled && FindMostActuated() != null;
        }

        /// <summary>
        /// A button action performs when one of its buttons went down in this update while none of
        /// them was already held before it.
        /// </summary>
        internal bool WasPressedInThisUpdate()
        {
            if (!_isButton)
            {
                return false;
            }

            bool wentDown = false;

            foreach (Source source in _sources)
            {
                if (source.Button != null)
                {
                    if (source.Button.WasHeldAtPreviousUpdate)
                    {
                        return false;
                    }

                    wentDown |= source.Button.wasPressedThisFrame;
                }
            }

            return wentDown;
        }

        internal void RaisePerformed()
        {
            performed?.Invoke(default);
        }

        private Source FindMostActuated()
        {
            Source best = null;
            float bestMagnitude = 0f;

            foreach (Source source in _sources)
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

        public struct CallbackContext
        {
        }

        // One thing an action reads: a button, or a 2DVector composite of buttons in its default
        // mode (DigitalNormalized).
        private sealed class Source
        {
            private readonly Dictionary<string, ButtonControl> _parts =
                new Dictionary<string, ButtonControl>(StringComparer.OrdinalIgnoreCase);

            internal Source(ButtonControl button)
            {
                Button = button;
            }

            // Null for a composite.
            internal ButtonControl Button { get; }

            internal float Magnitude => Button != null ? (Button.IsPressed ? 1f : 0f) : ReadVector2().magnitude;

            internal void AddPart(string part, ButtonControl control)
            {
                if (control != null)
                {
                    _parts[part] = control;
                }
            }

            internal Vector2 ReadVector2()
            {
                float x = Pressed("right") - Pressed("left");
                float y = Pressed("up") - Pressed("down");
                Vector2 value = new Vector2(x, y);

                if (x != 0f || y != 0f)
                {
                    float length = Mathf.Sqrt((x * x) + (y * y));
                    value = new Vector2(x / length, y / length);
                }

                return value;
            }

            private float Pressed(string part)
            {
                return _parts.TryGetValue(part, out ButtonControl control) && control.IsPressed ? 1f : 0f;
            }
        }
    }
}
