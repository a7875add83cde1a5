/*
 * Wraps the settings panel's sliders, percentage labels, exit button and an animated eye.
 * Initialize resolves references by child name, restyles every Text, makes the slider tracks
 * clickable and hooks the slider and button listeners. It reports failure when any slider or the
 * exit button is missing; labels and the eye are optional. User changes update the label and are
 * raised again as events with the raw slider value, while the public setters update slider and
 * label silently. Update moves the pupil toward the mouse each frame.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace JamProject.Features.Audio.Settings.View
{
    /// <summary>
    /// Exposes Unity UI controls to the settings presenter. It contains no persistence or AudioSource
    /// logic, so the Service layer remains usable without a MonoBehaviour instance.
    /// </summary>
    public sealed class SettingsMenuView : MonoBehaviour
    {
        [Header("Sliders")]
        [SerializeField] private Slider _masterSlider;
        [SerializeField] private Slider _musicSlider;
        [SerializeField] private Slider _effectsSlider;
        [Header("Percentage labels")]
        [SerializeField] private Text _masterValue;
        [SerializeField] private Text _musicValue;
        [SerializeField] private Text _effectsValue;
        [Header("Controls")]
        [SerializeField] private Button _exitButton;
        [Header("Watching eye")]
        [SerializeField] private RectTransform _eyeSocket;
        [SerializeField] private RectTransform _eyePupil;

        private bool _initialized;
        public event Action<float> MasterVolumeChanged;
        public event Action<float> MusicVolumeChanged;
        public event Action<float> EffectsVolumeChanged;
        public event Action ExitRequested;

        public bool Initialize()
        {
            // A repeat call returns true without adding the listeners a second time.
            if (_initialized) return true;
            ResolveMissingReferences();
            if (_masterSlider == null || _musicSlider == null || _effectsSlider == null || _exitButton == null)
            {
                Debug.LogError(
                    "SettingsMenuView is missing UI references. " +
                    $"Master slider: {_masterSlider != null}, Music slider: {_musicSlider != null}, Effects slider: {_effectsSlider != null}, Exit button: {_exitButton != null}. " +
                    "Regenerate the settings panel.",
                    this);
                // Nothing is subscribed or restyled on failure and the flag stays false, so a
                // later call tries again.
                return false;
            }

            ApplyReadableTextStyle();
            EnableTrackClick(_masterSlider);
            EnableTrackClick(_musicSlider);
            EnableTrackClick(_effectsSlider);

            _masterSlider.onValueChanged.AddListener(HandleMasterVolumeChanged);
            _musicSlider.onValueChanged.AddListener(HandleMusicVolumeChanged);
            _effectsSlider.onValueChanged.AddListener(HandleEffectsVolumeChanged);
            _exitButton.onClick.AddListener(HandleExitClicked);
            _initialized = true;
            return true;
        }

        public void SetMasterVolume(float value)
        {
            // SetValueWithoutNotify skips onValueChanged, so the presenter gets no echo; the label
            // is therefore updated explicitly. A null slider or label is ignored.
            if (_masterSlider != null) _masterSlider.SetValueWithoutNotify(value);
            UpdateValue(_masterValue, value);
        }

        public void SetMusicVolume(float value)
        {
            if (_musicSlider != null) _musicSlider.SetValueWithoutNotify(value);
            UpdateValue(_musicValue, value);
        }

        public void SetEffectsVolume(float value)
        {
            if (_effectsSlider != null) _effectsSlider.SetValueWithoutNotify(value);
            UpdateValue(_effectsValue, value);
        }

        private void Update()
        {
            if (_eyeSocket == null || _eyePupil == null || Mouse.current == null) return;

            var mousePosition = Mouse.current.position.ReadValue();
            // A null camera is the convention for a Screen Space Overlay canvas. When the point
            // cannot be mapped, the pupil stays where it is.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_eyeSocket, mousePosition, null, out var localPoint))
                return;

            // Half-extents are floored at 1 so a zero-sized socket cannot divide by zero.
            var halfWidth = Mathf.Max(1f, _eyeSocket.rect.width * 0.5f);
            var halfHeight = Mathf.Max(1f, _eyeSocket.rect.height * 0.5f);
            // A persistent pointer target keeps the pupil smooth, deterministic, and independent
            // of Input System Update/Canvas/PointerEnter event ordering inside the settings overlay.
            var targetPosition = Vector2.ClampMagnitude(new Vector2(localPoint.x / halfWidth, localPoint.y / halfHeight), 1f) * 13f;
            // Example: a 100 by 60 socket with the pointer at (25, 30) gives (0.5, 1.0), clamped
            // to length 1 as (0.447, 0.894), so the target is about (5.8, 11.6). The blend factor
            // 1 - exp(-14·dt) makes the approach frame-rate independent; at 60 fps the pupil
            // covers about 21% of the remaining gap per frame. Unscaled time keeps it moving while
            // timeScale is 0.
            var followSpeed = 1f - Mathf.Exp(-14f * Time.unscaledDeltaTime);
            _eyePupil.anchoredPosition = Vector2.Lerp(_eyePupil.anchoredPosition, targetPosition, followSpeed);
        }

        private void ResolveMissingReferences()
        {
            // The fallbacks look up fixed child names directly under this object; each label must
            // be a direct child named "Value" of its row.
            if (_masterSlider == null) _masterSlider = FindSlider("MasterRow");
            if (_musicSlider == null) _musicSlider = FindSlider("MusicRow");
            if (_effectsSlider == null) _effectsSlider = FindSlider("EffectsRow");
            if (_masterValue == null) _masterValue = FindValue("MasterRow");
            if (_musicValue == null) _musicValue = FindValue("MusicRow");
            if (_effectsValue == null) _effectsValue = FindValue("EffectsRow");
            if (_exitButton == null)
            {
                var exit = transform.Find("Exit Button");
                if (exit != null) _exitButton = exit.GetComponent<Button>();
            }

            if (_eyeSocket == null)
            {
                var watchingEye = transform.Find("Watching Eye");
                if (watchingEye != null) _eyeSocket = watchingEye.GetComponent<RectTransform>();
            }
            if (_eyePupil == null && _eyeSocket != null)
            {
                // Two hierarchies are accepted for the pupil, and the path through the iris is
                // tried first.
                var pupil = _eyeSocket.Find("Sclera/Iris/Pupil");
                if (pupil == null) pupil = _eyeSocket.Find("Sclera/Pupil");
                if (pupil != null) _eyePupil = pupil.GetComponent<RectTransform>();
            }
        }

        private Slider FindSlider(string rowName)
        {
            var row = transform.Find(rowName);
            // The slider may sit anywhere under the row, including on an inactive object.
            return row == null ? null : row.GetComponentInChildren<Slider>(true);
        }

        private Text FindValue(string rowName)
        {
            var row = transform.Find(rowName);
            if (row == null) return null;
            var value = row.Find("Value");
            return value == null ? null : value.GetComponent<Text>();
        }

        private void ApplyReadableTextStyle()
        {
            // Inactive texts are included, so hidden parts of the panel get the same style. Labels
            // stop being raycast targets, so clicks pass through to the sliders and buttons behind
            // them.
            var texts = GetComponentsInChildren<Text>(true);
            for (var i = 0; i < texts.Length; i++)
            {
                var text = texts[i];
                if (text == null) continue;
                text.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
                text.fontStyle = FontStyle.Bold;
                text.resizeTextForBestFit = false;
                text.raycastTarget = false;
                // Font size is chosen by object name; any other name keeps its current size.
                switch (text.gameObject.name)
                {
                    case "Title": text.fontSize = 48; break;
                    case "Subtitle": text.fontSize = 21; break;
                    case "Section": text.fontSize = 24; break;
                    // The exit label uses the same size as the row labels.
                    case "Label":
                    case "Exit Label": text.fontSize = 27; break;
                    case "Value": text.fontSize = 23; break;
                }
            }
        }

        private static void EnableTrackClick(Slider slider)
        {
            // A fully transparent Image on the slider root is the click target for the whole
            // track, so clicking anywhere on the track moves the value, not only the handle.
            var hitArea = slider.GetComponent<Image>();
            if (hitArea == null) hitArea = slider.gameObject.AddComponent<Image>();
            hitArea.color = new Color(0f, 0f, 0f, 0f);
            hitArea.raycastTarget = true;

            var handle = slider.handleRect == null ? null : slider.handleRect.GetComponent<Image>();
            // Every other child image, fill and background included, stops catching raycasts,
            // leaving only the root area and the handle.
            var images = slider.GetComponentsInChildren<Image>(true);
            for (var i = 0; i < images.Length; i++)
                if (images[i] != hitArea && images[i] != handle) images[i].raycastTarget = false;
            if (handle != null) handle.raycastTarget = true;

            // With transition None, the target graphic is not tinted on hover or press.
            slider.targetGraphic = handle != null ? handle : hitArea;
            slider.interactable = true;
            slider.transition = Selectable.Transition.None;
        }

        private static void UpdateValue(Text valueText, float value)
        {
            // Example: 0.456 shows "46%". RoundToInt rounds halves to even, so 0.125 shows "12%".
            if (valueText != null) valueText.text = Mathf.RoundToInt(value * 100f) + "%";
        }

        private void HandleMasterVolumeChanged(float value)
        {
            // The raw slider value is forwarded; clamping happens later in the model.
            UpdateValue(_masterValue, value);
            MasterVolumeChanged?.Invoke(value);
        }

        private void HandleMusicVolumeChanged(float value)
        {
            UpdateValue(_musicValue, value);
            MusicVolumeChanged?.Invoke(value);
        }

        private void HandleEffectsVolumeChanged(float value)
        {
            UpdateValue(_effectsValue, value);
            EffectsVolumeChanged?.Invoke(value);
        }

        private void HandleExitClicked() => ExitRequested?.Invoke();

        private void OnDestroy()
        {
            // Listeners are removed on destroy so the sliders and button keep no callbacks into
            // this destroyed component.
            if (_masterSlider != null) _masterSlider.onValueChanged.RemoveListener(HandleMasterVolumeChanged);
            if (_musicSlider != null) _musicSlider.onValueChanged.RemoveListener(HandleMusicVolumeChanged);
            if (_effectsSlider != null) _effectsSlider.onValueChanged.RemoveListener(HandleEffectsVolumeChanged);
            if (_exitButton != null) _exitButton.onClick.RemoveListener(HandleExitClicked);
        }
    }
}
