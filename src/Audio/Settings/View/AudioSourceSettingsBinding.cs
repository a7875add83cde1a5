/*
 * Registers the AudioSource on the same GameObject with the settings singleton under a channel and
 * base volume, and unregisters it when disabled. When no singleton exists, the source simply plays
 * at its base volume without channel scaling. Registration runs again on a channel change, so the
 * new channel replaces the old entry.
 */
using JamProject.Features.Audio.Settings.Service;
using UnityEngine;

namespace JamProject.Features.Audio.Settings.View
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(AudioSource))]
    public sealed class AudioSourceSettingsBinding : MonoBehaviour
    {
        [SerializeField]
        private AudioChannel _channel;

        [SerializeField, Range(0f, 1f)]
        private float _baseVolume = 1f;

        private AudioSource _audioSource;
        private AudioSettingsController _settingsController;

        private void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
        }

        private void OnEnable()
        {
            Register();
        }

        // This second registration point makes runtime startup ordering deterministic;
        // RegisterSource refreshes the entry and applies the saved volume.
        private void Start()
        {
            Register();
        }

        private void OnDisable()
        {
            // A source registered with a controller is removed from it, so the controller stops
            // adjusting this source while it is disabled.
            if (_settingsController != null)
                _settingsController.UnregisterSource(_audioSource);
        }

        private void OnValidate()
        {
            _baseVolume = Mathf.Clamp01(_baseVolume);
        }

        public void SetChannel(AudioChannel channel)
        {
            _channel = channel;
            // While disabled, only the field changes; the new channel is used at the next
            // OnEnable.
            if (isActiveAndEnabled) Register();
        }

        public void SetBaseVolume(float volume)
        {
            _baseVolume = Mathf.Clamp01(volume);
            // With a controller, the new base volume only applies if this source is currently
            // registered there.
            if (_settingsController != null)
                _settingsController.SetSourceBaseVolume(_audioSource, _baseVolume);
            else if (_audioSource != null)
                _audioSource.volume = _baseVolume;
        }

        private void Register()
        {
            if (_audioSource == null) _audioSource = GetComponent<AudioSource>();
            _settingsController = AudioSettingsController.Instance;
            if (_settingsController != null)
                _settingsController.RegisterSource(_audioSource, _channel, _baseVolume);
            else if (_audioSource != null)
                _audioSource.volume = _baseVolume;
        }
    }
}
