// Stand-in for Unity's Time (UnityEngine): the host's frame loop advances it, 60 frames per simulated second.
namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        internal static double ScaledTime;
        internal static double UnscaledTime;
        internal static double FixedTime;
        internal static float ScaledDelta;
        internal static float UnscaledDelta;
        internal static bool InFixedStep;

        public static float time => InFixedStep ? (float)FixedTime : (float)ScaledTime;
        /// <summary>
        /// Inside FixedUpdate and the physics step this reads the fixed step, as in Unity.
        /// </summary>
        public static float deltaTime => InFixedStep ? fixedDeltaTime : ScaledDelta;
        public static float unscaledTime => (float)UnscaledTime;
        public static float unscaledDeltaTime => UnscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0f ? 0f : value;
        }

        internal static void Reset()
        {
            _timeScale = 1f;
            ScaledTime = 0d;
            UnscaledTime = 0d;
            FixedTime = 0d;
            ScaledDelta = 0f;
            UnscaledDelta = 0f;
            InFixedStep = false;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
