/*
 * Small numeric helpers for the battle code: natural log, clamping a double to a range or to [0,
 * 1], and a float lerp with t clamped.
 */
using System;

namespace YoukiaCore
{
    public static class YKMath
    {
        public static double Ln(double v)
        {
            return Math.Log(v);
        }

        public static double Clamp(double v, double min, double max)
        {
            return v < min ? min : (v > max ? max : v);
        }

        public static double Clamp02(double v)
        {
            return Clamp(v, 0, 1);
        }

        public static float Lerp(float a, float b, float t)
        {
            t = t < 0 ? 0 : (t > 1 ? 1 : t);
            return a + (b - a) * t;
        }
    }
}
