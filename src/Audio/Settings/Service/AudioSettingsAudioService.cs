using System;
using JamProject.Features.Audio.Settings.View;

namespace JamProject.Features.Audio.Settings.Service
{
    /// <summary>
    /// Service-layer facade for applying validated settings to scene audio. The View layer
    /// still owns AudioSource registration; this type keeps the presenter free of that detail.
    /// </summary>
    public sealed class AudioSettingsAudioService
    {
        private readonly AudioSettingsController _audioController;

        public AudioSettingsAudioService(AudioSettingsController audioController)
        {
            // Requires a controller and throws on null, so every call below has a target.
            _audioController = audioController ?? throw new ArgumentNullException(nameof(audioController));
        }

        /// <summary>
        /// These forward unchanged; the controller clamps, saves to PlayerPrefs and applies each
        /// value.
        /// </summary>
        public void SetMasterVolume(float value) => _audioController.SetMasterVolume(value);
        public void SetMusicVolume(float value) => _audioController.SetMusicVolume(value);
        public void SetEffectsVolume(float value) => _audioController.SetEffectsVolume(value);
    }
}
