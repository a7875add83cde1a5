// Stand-in for Unity's Random (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public static class Random
    {
        // 2^24 steps: every step is an exact float, and both 0 and 1 can come out.
        private const int ValueSteps = 1 << 24;

        private static System.Random _generator = new System.Random();

        // Same seed, same sequence (for tests).
        public static void InitState(int seed)
        {
            _generator = new System.Random(seed);
        }

        // 0..1, both inclusive.
        public static float value => _generator.Next(ValueSteps + 1) / (float)ValueSteps;

        // min..max, both inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // min..max-1; min when they are equal; when max < min, max+1..min as Unity does.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return _generator.Next(minInclusive, maxExclusive);
            }
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return _generator.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
