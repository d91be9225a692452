using System;

namespace YoukiaCore
{
    /// <summary>A linear congruential generator whose whole state is its seed: getSeed after some draws and setSeed with it later replays them.</summary>
    public class YKRandom : RandomBase
    {
        int _seed;

        public YKRandom() : this(Environment.TickCount)
        {
        }

        public YKRandom(int seed)
        {
            setSeed(seed);
        }

        public void setSeed(int seed)
        {
            _seed = seed & 0x7FFFFFFF;
        }

        public int getSeed()
        {
            return _seed;
        }

        public override int randomInt()
        {
            _seed = (int)((_seed * 1103515245L + 12345) & 0x7FFFFFFF);
            return _seed;
        }
    }
}
