// Stand-in for Unity: Random, a seedable xorshift128 generator like Unity's.
namespace UnityEngine
{
    /// <summary>
    /// Unity's Random also has state, insideUnitSphere, rotation and more; this stub has only these
    /// members.
    /// </summary>
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(System.Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>In [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (Next() & 0x7FFFFF) / 8388607f; }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>min included, max excluded (min when they are equal).</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + Next() % (uint)(max - min));
            }
            if (min > max)
            {
                return (int)(min - Next() % (uint)(min - max));
            }
            return min;
        }
    }
}
