/*
 * Builds and runs the Tab-toggled audio settings panel. On Start it recovers missing scene
 * references and initializes the view. It then seeds a model from the audio singleton's saved
 * volumes, connects model, view and audio through a presenter, and hides the panel. Visibility
 * goes through a CanvasGroup, so the panel's GameObject stays active while hidden. On destroy it
 * detaches the exit handler and disposes the presenter.
 */
using System;
using JamProject.Features.Audio.Settings.Service;
using UnityEngine;
using UnityEngine.InputSystem;

namespace JamProject.Features.Audio.Settings.View
{
    /// <summary>
    /// Tab-driven settings overlay. The controller owns visibility and the presenter lifecycle,
    /// while the view emits user intent and never touches persistence directly.
    /// </summary>
    public sealed class SettingsMenuController : MonoBehaviour
    {
        [SerializeField] private GameObject _settingsPanel;
        [SerializeField] private SettingsMenuView _settingsView;
        [SerializeField] private AudioSettingsController _audioSettings;

        private CanvasGroup _canvasGroup;
        private AudioSettingsPresenter _presenter;
        private bool _isOpen;

        public event Action Opened;
        public event Action Closed;

        /// <summary>
        /// Only useful before Start, which reads these fields; any argument left null is still
        /// looked up by ResolveReferences.
        /// </summary>
        public void Configure(GameObject settingsPanel, SettingsMenuView settingsView, AudioSettingsController audioSettings)
        {
            _settingsPanel = settingsPanel;
            _settingsView = settingsView;
            _audioSettings = audioSettings;
        }

        private void Start()
        {
            ResolveReferences();
            if (_settingsPanel == null || _settingsView == null || _audioSettings == null)
            {
                Debug.LogError(
                    "SettingsMenuController could not resolve its scene references. " +
                    $"Panel: {_settingsPanel != null}, View: {_settingsView != null}, Audio service: {_audioSettings != null}. " +
                    "Re-run Tools > Jam Project > Settings System Generator.",
                    this);
                // Disabling the component also stops Update, so Tab does nothing after a failed
                // setup.
                enabled = false;
                return;
            }
            if (!_settingsView.Initialize())
            {
                enabled = false;
                return;
            }

            _canvasGroup = _settingsPanel.GetComponent<CanvasGroup>();
            if (_canvasGroup == null) _canvasGroup = _settingsPanel.AddComponent<CanvasGroup>();

            // The model starts from the controller's loaded values, so the sliders open at the
            // saved settings.
            var model = new AudioSettingsModel(
                _audioSettings.MasterVolume,
                _audioSettings.MusicVolume,
                _audioSettings.EffectsVolume);
            var audioService = new AudioSettingsAudioService(_audioSettings);

            _presenter = new AudioSettingsPresenter(model, _settingsView, audioService);
            _settingsView.ExitRequested += Close;
            // Re-applies the loaded values to audio and writes them into the sliders without
            // raising change events.
            _presenter.Initialize();
            SetVisible(false);
        }

        /// <summary>
        /// Recovers references from the generated panel when play starts, so the UI is discoverable
        /// even when the serialized wiring is missing.
        /// </summary>
        private void ResolveReferences()
        {
            if (_settingsPanel == null)
            {
                // Lookup order: a direct child named "Settings Panel", then a view on that panel
                // or anywhere below (inactive included), then the view's own object as the panel.
                var child = transform.Find("Settings Panel");
                if (child != null) _settingsPanel = child.gameObject;
            }

            if (_settingsView == null && _settingsPanel != null)
                _settingsView = _settingsPanel.GetComponent<SettingsMenuView>();
            if (_settingsView == null)
                _settingsView = GetComponentInChildren<SettingsMenuView>(true);
            if (_settingsPanel == null && _settingsView != null)
                _settingsPanel = _settingsView.gameObject;

            // A scene search is the fallback when Instance is unset.
            if (_audioSettings == null)
                _audioSettings = AudioSettingsController.Instance;
            if (_audioSettings == null)
                _audioSettings = FindObjectOfType<AudioSettingsController>();
        }

        private void Update()
        {
            // Keyboard.current is null when no keyboard is present, so the toggle is skipped
            // rather than throwing.
            if (Keyboard.current != null && Keyboard.current.tabKey.wasPressedThisFrame)
            {
                if (_isOpen) Close();
                else Open();
            }
        }

        public void Open()
        {
            // These guards make Open and Close idempotent, so Opened and Closed fire only on an
            // actual change.
            if (_isOpen) return;
            SetVisible(true);
            Opened?.Invoke();
        }

        public void Close()
        {
            if (!_isOpen) return;
            SetVisible(false);
            Closed?.Invoke();
        }

        private void SetVisible(bool visible)
        {
            _isOpen = visible;
            // The CanvasGroup is fetched lazily in case Open or Close is called before Start;
            // without one, only the flag changes.
            if (_canvasGroup == null && _settingsPanel != null)
                _canvasGroup = _settingsPanel.GetComponent<CanvasGroup>();
            if (_canvasGroup == null) return;

            // Hidden means invisible, non-interactive and not blocking clicks, with the object
            // left active.
            _canvasGroup.alpha = visible ? 1f : 0f;
            _canvasGroup.interactable = visible;
            _canvasGroup.blocksRaycasts = visible;
        }

        private void OnDestroy()
        {
            if (_settingsView != null) _settingsView.ExitRequested -= Close;
            if (_presenter != null)
            {
                _presenter.Dispose();
                _presenter = null;
            }
        }
    }
}
