// Stand-in for Unity's Slider (UnityEngine.UI), written for this project's scripts.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    // Left to right over 0..1, the only slider the scripts build.
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        private RectTransform _fillRect;
        private RectTransform _handleRect;
        private float _value;

        [NonSerialized]
        private readonly UnityEvent<float> _onValueChanged = new UnityEvent<float>();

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

        public float value
        {
            get => _value;
            set => Set(value, true);
        }

        public UnityEvent<float> onValueChanged => _onValueChanged;

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback)
        {
            var newValue = Mathf.Clamp01(input);
            // An unchanged value raises nothing, as in Unity.
            if (_value == newValue)
            {
                return;
            }
            _value = newValue;
            UpdateVisuals();
            if (sendCallback)
            {
                _onValueChanged.Invoke(newValue);
            }
        }

        // Moves the fill's right edge and the handle's anchors to the value, as the real slider's layout does.
        private void UpdateVisuals()
        {
            if (_fillRect != null && _fillRect != transform)
            {
                _fillRect.anchorMin = Vector2.zero;
                _fillRect.anchorMax = new Vector2(_value, 1f);
            }

            if (_handleRect != null && _handleRect != transform)
            {
                _handleRect.anchorMin = new Vector2(_value, 0f);
                _handleRect.anchorMax = new Vector2(_value, 1f);
            }
        }
    }
}
