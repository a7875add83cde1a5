// Stand-in for Unity's AudioClip and AudioDataLoadState (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded = 0,
        Loading = 1,
        Loaded = 2,
    }

    // Holds no samples, only the clip's shape: its length follows from samples and frequency.
    public sealed class AudioClip : Object
    {
        private int _samples;
        private int _frequency;
        private AudioDataLoadState _loadState;

        private AudioClip()
        {
        }

        public float length => (float)_samples / _frequency;

        public AudioDataLoadState loadState => _loadState;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return Build(name, lengthSamples, channels, frequency, true);
        }

        // An imported clip, as an asset loader makes one: without preloaded data it starts
        // Unloaded and waits for LoadAudioData (or a Play).
        internal static AudioClip CreateImported(string name, int lengthSamples, int channels, int frequency)
        {
            return Build(name, lengthSamples, channels, frequency, false);
        }

        // There is no decoding to wait for, so loading completes at once, as Unity's does for a
        // clip that does not load in the background.
        public bool LoadAudioData()
        {
            _loadState = AudioDataLoadState.Loaded;
            return true;
        }

        private static AudioClip Build(string name, int lengthSamples, int channels, int frequency, bool loaded)
        {
            if (lengthSamples <= 0)
            {
                throw new ArgumentException("AudioClip.Create: lengthSamples must be positive", nameof(lengthSamples));
            }

            if (channels <= 0)
            {
                throw new ArgumentException("AudioClip.Create: channels must be positive", nameof(channels));
            }

            if (frequency <= 0)
            {
                throw new ArgumentException("AudioClip.Create: frequency must be positive", nameof(frequency));
            }

            return new AudioClip
            {
                name = name,
                _samples = lengthSamples,
                _frequency = frequency,
                _loadState = loaded ? AudioDataLoadState.Loaded : AudioDataLoadState.Unloaded,
            };
        }
    }
}
