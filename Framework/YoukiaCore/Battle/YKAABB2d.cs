/*
 * An axis-aligned box that starts inverted, with Min at double.MaxValue and Max at
 * double.MinValue, so the first AddPoint sets both corners to that point.
 */
using System;

namespace YoukiaCore
{
    /// <summary>An axis-aligned box grown point by point; Reset empties it.</summary>
    public class YKAABB2d
    {
        public YKVector2d Min = new YKVector2d(double.MaxValue, double.MaxValue);
        public YKVector2d Max = new YKVector2d(double.MinValue, double.MinValue);

        public YKAABB2d Reset()
        {
            Min.Set(double.MaxValue, double.MaxValue);
            Max.Set(double.MinValue, double.MinValue);
            return this;
        }

        public void AddPoint(YKVector2d p)
        {
            Min.Set(Math.Min(Min.x, p.x), Math.Min(Min.y, p.y));
            Max.Set(Math.Max(Max.x, p.x), Math.Max(Max.y, p.y));
        }

        public YKVector2d Center
        {
            // For an empty box the sum is MaxValue + MinValue, which is 0, so the center is (0,
            // 0).
            get { return new YKVector2d((Min.x + Max.x) / 2, (Min.y + Max.y) / 2); }
        }
    }
}
