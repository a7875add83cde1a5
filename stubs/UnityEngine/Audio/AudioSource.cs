// Stand-in for Unity's AudioSource (UnityEngine), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Nothing is heard; what matters is which clip plays, how far along it is and how loud it is
    // set. Playback advances in real (unscaled) time at the end of every frame.
    public sealed class AudioSource : Behaviour
    {
        // Every source that is playing its clip or one-shots, in the order playback started.
        private static readonly List<AudioSource> Active = new List<AudioSource>();

        [SerializeField]
        private AudioClip _clip;

        [SerializeField]
        private float _volume = 1f;

        [SerializeField]
        private bool _loop;

        [SerializeField]
        private bool _playOnAwake = true;

        [SerializeField]
        private float _spatialBlend;

        [SerializeField]
        private bool _mute;

        [SerializeField]
        private bool _ignoreListenerPause;

        [SerializeField]
        private float _dopplerLevel = 1f;

        [SerializeField]
        private float _panStereo;

        [NonSerialized]
        private bool _isPlaying;

        // Playback position of the clip in seconds; double so a long run of frame steps adds up
        // to the clip's length without float drift.
        [NonSerialized]
        private double _time;

        [NonSerialized]
        private readonly List<PlayingOneShot> _oneShots = new List<PlayingOneShot>();

        static AudioSource()
        {
            EngineHost.FrameEnd += AdvanceAll;
            EngineHost.ResetState += Active.Clear;
        }

        public AudioClip clip
        {
            get => _clip;
            set
            {
                if (ReferenceEquals(_clip, value))
                {
                    return;
                }

                // Unity stops the source and rewinds it when its clip is swapped.
                _isPlaying = false;
                _time = 0d;
                _clip = value;
            }
        }

        public float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        public bool loop
        {
            get => _loop;
            set => _loop = value;
        }

        public bool playOnAwake
        {
            get => _playOnAwake;
            set => _playOnAwake = value;
        }

        public float spatialBlend
        {
            get => _spatialBlend;
            set => _spatialBlend = Mathf.Clamp01(value);
        }

        public bool mute
        {
            get => _mute;
            set => _mute = value;
        }

        public bool ignoreListenerPause
        {
            get => _ignoreListenerPause;
            set => _ignoreListenerPause = value;
        }

        public float dopplerLevel
        {
            get => _dopplerLevel;
            set => _dopplerLevel = Mathf.Clamp(value, 0f, 5f);
        }

        public float panStereo
        {
            get => _panStereo;
            set => _panStereo = Mathf.Clamp(value, -1f, 1f);
        }

        // The clip (not the one-shots) is playing; a source switched off is silent even before
        // the frame's end notices it.
        public bool isPlaying => _isPlaying && isActiveAndEnabled;

        // Seconds into the clip. Setting it seeks; a stopped source starts from there on Play.
        public float time
        {
            get => (float)_time;
            set
            {
                if (_clip == null)
                {
                    return;
                }

                _time = Mathf.Clamp(value, 0f, _clip.length);
            }
        }

        // The one-shots still sounding, oldest first (for a host that lists what is heard).
        public IReadOnlyList<PlayingOneShot> PlayingOneShots => _oneShots;

        public void Play()
        {
            if (!CanPlay("Play"))
            {
                return;
            }

            if (_clip == null)
            {
                return;
            }

            // Playing loads a clip whose data is not loaded yet, as in Unity.
            _clip.LoadAudioData();

            // Playing again while playing starts over; a stopped source starts at its seek position.
            if (_isPlaying)
            {
                _time = 0d;
            }

            _isPlaying = true;
            MarkActive();
        }

        // Stops the clip and every one-shot of this source.
        public void Stop()
        {
            _isPlaying = false;
            _time = 0d;
            _oneShots.Clear();
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }

            if (!CanPlay("PlayOneShot"))
            {
                return;
            }

            clip.LoadAudioData();
            _oneShots.Add(new PlayingOneShot(clip, 0d));
            MarkActive();
        }

        private void OnEnable()
        {
            if (_playOnAwake && _clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private bool CanPlay(string call)
        {
            if (isActiveAndEnabled)
            {
                return true;
            }

            Debug.LogWarning($"{call}: can not play a disabled audio source ({name}).");
            return false;
        }

        private void MarkActive()
        {
            if (!Active.Contains(this))
            {
                Active.Add(this);
            }
        }

        private static void AdvanceAll(float unscaledDeltaTime)
        {
            AudioSource[] sources = Active.ToArray();
            foreach (AudioSource source in sources)
            {
                if (source == null || !source.isActiveAndEnabled)
                {
                    // Destroyed or switched off without a message reaching it: it falls silent.
                    if (!ReferenceEquals(source, null))
                    {
                        source.Stop();
                    }

                    Active.Remove(source);
                    continue;
                }

                source.Advance(unscaledDeltaTime);
                if (!source._isPlaying && source._oneShots.Count == 0)
                {
                    Active.Remove(source);
                }
            }
        }

        private void Advance(float deltaTime)
        {
            if (_isPlaying)
            {
                double length = _clip != null ? _clip.length : 0d;
                _time += deltaTime;
                if (length <= 0d)
                {
                    _isPlaying = false;
                    _time = 0d;
                }
                else if (_time >= length - LengthTolerance)
                {
                    if (_loop)
                    {
                        _time %= length;
                        if (length - _time <= LengthTolerance)
                        {
                            _time = 0d;
                        }
                    }
                    else
                    {
                        // A clip that ends on its own rewinds, as Unity reports time 0 after it.
                        _isPlaying = false;
                        _time = 0d;
                    }
                }
            }

            for (int i = _oneShots.Count - 1; i >= 0; i--)
            {
                PlayingOneShot shot = _oneShots[i];
                double elapsed = shot.Elapsed + deltaTime;
                if (elapsed >= shot.Clip.length - LengthTolerance)
                {
                    _oneShots.RemoveAt(i);
                }
                else
                {
                    _oneShots[i] = new PlayingOneShot(shot.Clip, elapsed);
                }
            }
        }

        private const double LengthTolerance = 1e-5;
    }

    // A one-shot still sounding on an AudioSource, heard at the source's volume: its clip and how
    // many seconds of it have played.
    public readonly struct PlayingOneShot
    {
        internal PlayingOneShot(AudioClip clip, double elapsed)
        {
            Clip = clip;
            Elapsed = elapsed;
        }

        public AudioClip Clip { get; }

        public float Time => (float)Elapsed;

        internal double Elapsed { get; }
    }
}
