using UnityEngine;

namespace JamProject.Features.Audio.Settings.Service
{
    /// <summary>
    /// In-memory state for player-adjustable audio settings. It contains no Unity scene
    /// references and exposes only validated volume changes to its callers.
    /// </summary>
    public sealed class AudioSettingsModel
    {
        public float MasterVolume { get; private set; }
        public float MusicVolume { get; private set; }
        public float EffectsVolume { get; private set; }

        /// <summary>
        /// Every value is clamped to 0..1 here and in each setter, e.g. 1.3 becomes 1 and -0.2
        /// becomes 0. Nothing is persisted.
        /// </summary>
        public AudioSettingsModel(float masterVolume, float musicVolume, float effectsVolume)
        {
            MasterVolume = Mathf.Clamp01(masterVolume);
            MusicVolume = Mathf.Clamp01(musicVolume);
            EffectsVolume = Mathf.Clamp01(effectsVolume);
        }

        public void SetMasterVolume(float value) => MasterVolume = Mathf.Clamp01(value);
        public void SetMusicVolume(float value) => MusicVolume = Mathf.Clamp01(value);
        public void SetEffectsVolume(float value) => EffectsVolume = Mathf.Clamp01(value);
    }
}
