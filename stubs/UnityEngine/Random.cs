// Stand-in for the engine: Random (one generator with a fixed start seed, so every run, and every fresh start of the
// engine, draws the same numbers)
namespace UnityEngine
{
    public static class Random
    {
        // xorshift128; the state is never all zero.
        private static uint s0 = 123456789u, s1 = 362436069u, s2 = 521288629u, s3 = 88675123u;

        internal static void Reset()
        {
            s0 = 123456789u;
            s1 = 362436069u;
            s2 = 521288629u;
            s3 = 88675123u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (float)(Next() / (double)uint.MaxValue); }
        }

        // In [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return (float)(min + (max - (double)min) * (Next() / (double)uint.MaxValue));
        }

        // In [min, max), max excluded; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            long span = (long)max - min;
            return (int)(min + (long)(Next() % (ulong)span));
        }
    }
}
