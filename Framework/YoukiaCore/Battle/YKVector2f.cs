/*
 * A float 2D vector changed in place; Normalize scales it to length 1 and leaves a zero vector as
 * it is.
 */
using System;

namespace YoukiaCore
{
    /// <summary>A 2D vector in floats (the view's counterpart of YKVector2d).</summary>
    public struct YKVector2f
    {
        public float x;
        public float y;

        public void Set(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public void Normalize()
        {
            float length = (float)Math.Sqrt(x * x + y * y);
            if (length > 0f)
            {
                x /= length;
                y /= length;
            }
        }
    }
}
