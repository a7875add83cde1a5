/*
 * Persistent singleton that owns the saved volume settings and applies them to registered
 * AudioSources. Each source's final volume is its base volume times its channel's music or effects
 * value. Master volume is never multiplied in per source; it goes to AudioListener.volume, which
 * scales the whole mix. Each setter persists through the service, then re-applies the value to the
 * affected sources. Until Awake runs, the volume getters report 1.
 */
using System.Collections.Generic;
using JamProject.Features.Audio.Settings.Service;
using UnityEngine;

namespace JamProject.Features.Audio.Settings.View
{
    /// <summary>
    /// Placed ahead of default-order scripts so Instance can be set before other components look it
    /// up.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    [DisallowMultipleComponent]
    public sealed class AudioSettingsController : MonoBehaviour
    {
        private static AudioSettingsController _instance;

        public static AudioSettingsController Instance => _instance;
        public float MusicVolume => _settings == null ? 1f : _settings.MusicVolume;
        public float EffectsVolume => _settings == null ? 1f : _settings.EffectsVolume;
        public float MasterVolume => _settings == null ? 1f : _settings.MasterVolume;

        private readonly Dictionary<AudioSource, SourceEntry> _sources = new Dictionary<AudioSource, SourceEntry>();
        private AudioSettingsService _settings;

        private sealed class SourceEntry
        {
            public AudioChannel Channel;
            public float BaseVolume;
        }

        private void Awake()
        {
            // A second copy destroys its own GameObject and never creates a service, so only the
            // first instance's settings are applied.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);
            _settings = new AudioSettingsService();
            ApplyAll();
        }

        private void OnDestroy()
        {
            // Only the live singleton clears the static field; a discarded duplicate must not null
            // it.
            if (_instance == this) _instance = null;
        }

        public void RegisterSource(AudioSource source, AudioChannel channel, float baseVolume)
        {
            if (source == null) return;
            // Registering the same source again replaces its entry, which is how a channel change
            // takes effect. Example: base 0.5 on Music at 0.8 gives source.volume 0.4.
            _sources[source] = new SourceEntry { Channel = channel, BaseVolume = Mathf.Clamp01(baseVolume) };
            ApplySource(source);
        }

        public void UnregisterSource(AudioSource source)
        {
            if (source != null) _sources.Remove(source);
        }

        public void SetSourceBaseVolume(AudioSource source, float baseVolume)
        {
            if (source == null || !_sources.TryGetValue(source, out var entry)) return;
            entry.BaseVolume = Mathf.Clamp01(baseVolume);
            ApplySource(source);
        }

        public void SetMusicVolume(float volume)
        {
            _settings.SetMusicVolume(volume);
            ApplyChannel(AudioChannel.Music);
        }

        public void SetEffectsVolume(float volume)
        {
            _settings.SetEffectsVolume(volume);
            ApplyChannel(AudioChannel.Effects);
        }

        public void SetMasterVolume(float volume)
        {
            _settings.SetMasterVolume(volume);
            AudioListener.volume = _settings.MasterVolume;
        }

        private void ApplyAll()
        {
            AudioListener.volume = _settings.MasterVolume;
            var destroyed = new List<AudioSource>();
            // Destroyed sources remain dictionary keys but compare equal to null through Unity's
            // operator. They are collected and removed after the loop because changing a
            // Dictionary while enumerating it throws.
            foreach (var pair in _sources)
            {
                if (pair.Key == null)
                {
                    destroyed.Add(pair.Key);
                    continue;
                }
                ApplySource(pair.Key);
            }
            for (var i = 0; i < destroyed.Count; i++) _sources.Remove(destroyed[i]);
        }

        private void ApplyChannel(AudioChannel channel)
        {
            foreach (var pair in _sources)
                if (pair.Key != null && pair.Value.Channel == channel) ApplySource(pair.Key);
        }

        private void ApplySource(AudioSource source)
        {
            if (!_sources.TryGetValue(source, out var entry)) return;
            var channelVolume = entry.Channel == AudioChannel.Music ? _settings.MusicVolume : _settings.EffectsVolume;
            source.volume = entry.BaseVolume * channelVolume;
        }
    }
}
