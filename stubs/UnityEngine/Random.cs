// Stand-in for Unity: Random, a seedable xorshift128 generator like Unity's.
namespace UnityEngine
{
    public static class Random
    {
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        static State s_State = Seeded(System.Environment.TickCount);

        public static State state
        {
            get { return s_State; }
            set { s_State = value; }
        }

        public static void InitState(int seed)
        {
            s_State = Seeded(seed);
        }

        static State Seeded(int seed)
        {
            State s;
            s.s0 = (uint)seed;
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        static uint Next()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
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
