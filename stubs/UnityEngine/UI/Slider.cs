// Stand-in for Unity's Slider (UnityEngine.UI), written for this project's scripts.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private RectTransform _fillRect;
        private RectTransform _handleRect;
        private Direction _direction = Direction.LeftToRight;
        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;
        private float _value;

        [NonSerialized]
        private SliderEvent _onValueChanged = new SliderEvent();

        public RectTransform fillRect
        {
            get => _fillRect;
            set
            {
                _fillRect = value;
                UpdateVisuals();
            }
        }

        public RectTransform handleRect
        {
            get => _handleRect;
            set
            {
                _handleRect = value;
                UpdateVisuals();
            }
        }

        public Direction direction
        {
            get => _direction;
            set
            {
                _direction = value;
                UpdateVisuals();
            }
        }

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                Set(_value, true);
                UpdateVisuals();
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Set(_value, true);
                UpdateVisuals();
            }
        }

        public bool wholeNumbers
        {
            get => _wholeNumbers;
            set
            {
                _wholeNumbers = value;
                Set(_value, true);
                UpdateVisuals();
            }
        }

        public virtual float value
        {
            get => _wholeNumbers ? MathF.Round(_value) : _value;
            set => Set(value, true);
        }

        public float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(_minValue, _maxValue))
                {
                    return 0f;
                }
                return Mathf.Clamp01((value - _minValue) / (_maxValue - _minValue));
            }
            set => this.value = Mathf.Lerp(_minValue, _maxValue, value);
        }

        public SliderEvent onValueChanged
        {
            get => _onValueChanged ??= new SliderEvent();
            set => _onValueChanged = value;
        }

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        // What a pointer drag does once the event system has let it through.
        internal void Drag(float input)
        {
            if (!isActiveAndEnabled || !IsInteractable())
            {
                return;
            }
            Set(input, true);
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            var newValue = ClampValue(input);
            // An unchanged value raises nothing, as in Unity.
            if (_value == newValue)
            {
                return;
            }
            _value = newValue;
            UpdateVisuals();
            if (sendCallback)
            {
                onValueChanged.Invoke(newValue);
            }
        }

        private float ClampValue(float input)
        {
            var low = Mathf.Min(_minValue, _maxValue);
            var high = Mathf.Max(_minValue, _maxValue);
            var clamped = Mathf.Clamp(input, low, high);
            if (_wholeNumbers)
            {
                clamped = MathF.Round(clamped);
            }
            return clamped;
        }

        private bool ReverseValue => _direction == Direction.RightToLeft || _direction == Direction.TopToBottom;

        private int Axis => _direction == Direction.LeftToRight || _direction == Direction.RightToLeft ? 0 : 1;

        // Moves the fill's edge and the handle's anchors to the value, as the real slider's layout does.
        private void UpdateVisuals()
        {
            var normalized = normalizedValue;
            var axis = Axis;
            var reverse = ReverseValue;

            if (_fillRect != null && _fillRect != (transform as RectTransform))
            {
                var anchorMin = Vector2.zero;
                var anchorMax = Vector2.one;
                var fillImage = _fillRect.GetComponent<Image>();
                if (fillImage != null && fillImage.type == Image.Type.Filled)
                {
                    fillImage.fillAmount = normalized;
                }
                else if (reverse)
                {
                    anchorMin = WithAxis(anchorMin, axis, 1f - normalized);
                }
                else
                {
                    anchorMax = WithAxis(anchorMax, axis, normalized);
                }
                _fillRect.anchorMin = anchorMin;
                _fillRect.anchorMax = anchorMax;
            }

            if (_handleRect != null && _handleRect != (transform as RectTransform))
            {
                var position = reverse ? 1f - normalized : normalized;
                var anchorMin = WithAxis(Vector2.zero, axis, position);
                var anchorMax = WithAxis(Vector2.one, axis, position);
                _handleRect.anchorMin = anchorMin;
                _handleRect.anchorMax = anchorMax;
            }
        }

        private static Vector2 WithAxis(Vector2 vector, int axis, float component)
        {
            return axis == 0 ? new Vector2(component, vector.y) : new Vector2(vector.x, component);
        }
    }
}
