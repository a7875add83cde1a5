// Stand-in for Unity's Mathf (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Abs(float f) => MathF.Abs(f);

        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Exp(float power) => MathF.Exp(power);
        public static float Sin(float f) => MathF.Sin(f);

        // Math.Round rounds halves to even, as Unity's RoundToInt does (0.5 -> 0, 1.5 -> 2).
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            if (value < 0f)
            {
                return 0f;
            }
            return value > 1f ? 1f : value;
        }

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float InverseLerp(float a, float b, float value)
        {
            return a != b ? Clamp01((value - a) / (b - a)) : 0f;
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            // A NaN target makes MathF.Sign throw ArithmeticException, whereas Unity's Mathf.Sign
            // gives -1 for NaN, so MoveTowards there returns a number. With equal values and a
            // negative maxDelta, this returns current, but Unity returns current plus maxDelta
            // because its Sign of 0 is 1.
            if (MathF.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + MathF.Sign(target - current) * maxDelta;
        }

        // Classic 2D gradient (Perlin) noise on a unit lattice, mapped to about 0..1 with 0.5 on
        // lattice points. Repeats every 256 units, like the usual permutation-table form.
        public static float PerlinNoise(float x, float y)
        {
            float fx = MathF.Floor(x);
            float fy = MathF.Floor(y);
            int ix = (int)((long)fx & 255);
            int iy = (int)((long)fy & 255);
            float dx = x - fx;
            float dy = y - fy;

            float u = Fade(dx);
            float v = Fade(dy);

            int a = Permutation[ix] + iy;
            int b = Permutation[ix + 1] + iy;
            float n00 = Gradient(Permutation[a], dx, dy);
            float n10 = Gradient(Permutation[b], dx - 1f, dy);
            float n01 = Gradient(Permutation[a + 1], dx, dy - 1f);
            float n11 = Gradient(Permutation[b + 1], dx - 1f, dy - 1f);

            float nx0 = n00 + (n10 - n00) * u;
            float nx1 = n01 + (n11 - n01) * u;
            // Unity notes that its PerlinNoise may return slightly below 0 or above 1. Here the
            // result is clamped below, so 0 and 1 are hard limits.
            float noise = nx0 + (nx1 - nx0) * v;

            // The raw value lies within about +-0.71 (gradients of length 1); stretch to 0..1.
            return Clamp01(0.5f + noise * 0.7071f);
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        private static float Gradient(int hash, float x, float y)
        {
            // Eight unit gradients around the circle.
            switch (hash & 7)
            {
                case 0: return x;
                case 1: return -x;
                case 2: return y;
                case 3: return -y;
                case 4: return (x + y) * 0.70710678f;
                case 5: return (-x + y) * 0.70710678f;
                case 6: return (x - y) * 0.70710678f;
                default: return (-x - y) * 0.70710678f;
            }
        }

        private static readonly int[] Permutation = BuildPermutation();

        // A fixed shuffle of 0..255 (own seed), doubled so lookups need no wrap.
        private static int[] BuildPermutation()
        {
            var table = new int[256];
            for (int i = 0; i < 256; i++)
            {
                table[i] = i;
            }
            var shuffle = new System.Random(20240611);
            for (int i = 255; i > 0; i--)
            {
                int j = shuffle.Next(i + 1);
                (table[i], table[j]) = (table[j], table[i]);
            }
            var doubled = new int[512];
            for (int i = 0; i < 512; i++)
            {
                doubled[i] = table[i & 255];
            }
            return doubled;
        }
    }
}
