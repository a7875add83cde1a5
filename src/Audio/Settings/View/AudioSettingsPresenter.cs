/*
 * Mediates between the settings view and the audio side: the model clamps each slider value, and
 * the clamped value goes to the audio service, which persists and applies it. Initialize pushes
 * the model's current values to both audio and view, and must be called after construction for the
 * view to show them. Dispose detaches the handlers from the view's events.
 */
using System;
using JamProject.Features.Audio.Settings.Service;

namespace JamProject.Features.Audio.Settings.View
{
    /// <summary>
    /// Connects the settings view to the settings model and to the runtime audio service. The view
    /// knows nothing about persistence or AudioSource routing; each layer has a single job.
    /// </summary>
    public sealed class AudioSettingsPresenter : IDisposable
    {
        private readonly AudioSettingsModel _model;
        private readonly SettingsMenuView _view;
        private readonly AudioSettingsAudioService _audioService;

        public AudioSettingsPresenter(
            AudioSettingsModel model,
            SettingsMenuView view,
            AudioSettingsAudioService audioService)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _view = view ?? throw new ArgumentNullException(nameof(view));
            _audioService = audioService ?? throw new ArgumentNullException(nameof(audioService));

            // Handlers are attached here, before Initialize, so view events already reach the
            // model even if Initialize is never called.
            _view.MasterVolumeChanged += HandleMasterVolumeChanged;
            _view.MusicVolumeChanged += HandleMusicVolumeChanged;
            _view.EffectsVolumeChanged += HandleEffectsVolumeChanged;
        }

        public void Initialize()
        {
            _audioService.SetMasterVolume(_model.MasterVolume);
            _audioService.SetMusicVolume(_model.MusicVolume);
            _audioService.SetEffectsVolume(_model.EffectsVolume);

            // Audio is set before the view. The view setters raise no change events, so this does
            // not loop back into the handlers.
            _view.SetMasterVolume(_model.MasterVolume);
            _view.SetMusicVolume(_model.MusicVolume);
            _view.SetEffectsVolume(_model.EffectsVolume);
        }

        public void Dispose()
        {
            _view.MasterVolumeChanged -= HandleMasterVolumeChanged;
            _view.MusicVolumeChanged -= HandleMusicVolumeChanged;
            _view.EffectsVolumeChanged -= HandleEffectsVolumeChanged;
        }

        private void HandleMasterVolumeChanged(float value)
        {
            // The model value, not the raw argument, is forwarded: -0.2 reaches the audio service
            // as 0.
            _model.SetMasterVolume(value);
            _audioService.SetMasterVolume(_model.MasterVolume);
        }

        private void HandleMusicVolumeChanged(float value)
        {
            _model.SetMusicVolume(value);
            _audioService.SetMusicVolume(_model.MusicVolume);
        }

        private void HandleEffectsVolumeChanged(float value)
        {
            _model.SetEffectsVolume(value);
            _audioService.SetEffectsVolume(_model.EffectsVolume);
        }
    }
}
