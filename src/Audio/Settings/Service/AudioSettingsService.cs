/*
 * Keeps the three volume preferences in memory and in PlayerPrefs, loading them once at
 * construction and writing through on each change. Each setter clamps to 0..1, stores the clamped
 * value under its own key and calls PlayerPrefs.Save, so the value is written to disk before the
 * call returns. AudioChannel picks which per-source multiplier, music or effects, a registered
 * source uses.
 */
using UnityEngine;

namespace JamProject.Features.Audio.Settings.Service
{
    public enum AudioChannel { Music, Effects }

    /// <summary>
    /// Persists and validates audio volume preferences. Sliders and AudioSource integration live
    /// in the view layer; this type owns only preference state and its storage.
    /// </summary>
    public sealed class AudioSettingsService
    {
        private const string MusicVolumeKey = "JamProject.Audio.Music";
        private const string EffectsVolumeKey = "JamProject.Audio.Effects";
        private const string MasterVolumeKey = "JamProject.Audio.Master";

        public float MusicVolume { get; private set; }
        public float EffectsVolume { get; private set; }
        public float MasterVolume { get; private set; }

        public AudioSettingsService()
        {
            // Stored values are taken as read, without clamping; a missing key yields full volume
            // (1).
            MusicVolume = PlayerPrefs.GetFloat(MusicVolumeKey, 1f);
            EffectsVolume = PlayerPrefs.GetFloat(EffectsVolumeKey, 1f);
            MasterVolume = PlayerPrefs.GetFloat(MasterVolumeKey, 1f);
        }

        public void SetMusicVolume(float volume)
        {
            // The clamped value is what gets stored: 1.4 becomes 1 in both the property and
            // PlayerPrefs.
            MusicVolume = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(MusicVolumeKey, MusicVolume);
            PlayerPrefs.Save();
        }

        public void SetEffectsVolume(float volume)
        {
            EffectsVolume = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(EffectsVolumeKey, EffectsVolume);
            PlayerPrefs.Save();
        }

        public void SetMasterVolume(float volume)
        {
            MasterVolume = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(MasterVolumeKey, MasterVolume);
            PlayerPrefs.Save();
        }
    }

}
