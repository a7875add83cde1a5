// Stand-in for Unity's AudioListener (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        private static float _volume = 1f;

        static AudioListener()
        {
            EngineHost.ResetState += () => _volume = 1f;
        }

        // Master volume over every source; Unity keeps it in 0..1.
        public static float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }
    }
}
