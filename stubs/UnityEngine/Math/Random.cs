// Stand-in for Unity's Random (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public static class Random
    {
        // 2^24 steps: every step is an exact float, and both 0 and 1 can come out.
        private const int ValueSteps = 1 << 24;

        private static readonly System.Random _generator = new System.Random();

        // 0..1, both inclusive.
        public static float value => _generator.Next(ValueSteps + 1) / (float)ValueSteps;

        // min..max, both inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
    }
}
