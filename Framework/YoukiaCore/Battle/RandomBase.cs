namespace YoukiaCore
{
    /// <summary>Draws the battle's numbers from one integer source, so that a seeded source gives the same numbers again.</summary>
    public abstract class RandomBase
    {
        /// <summary>The next number in [0, 2^31).</summary>
        public abstract int randomInt();

        /// <summary>The next number in [0, 1).</summary>
        public double randomDouble()
        {
            return randomInt() / 2147483648.0;
        }

        /// <summary>The next number in [min, max).</summary>
        public double randomValue(double min, double max)
        {
            return min + (max - min) * randomDouble();
        }

        public float randomValue(float min, float max)
        {
            return (float)randomValue((double)min, max);
        }

        public int randomValue(int min, int max)
        {
            return min + (int)((max - min) * randomDouble());
        }
    }
}
