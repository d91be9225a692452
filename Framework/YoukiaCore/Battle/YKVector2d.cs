using System;

namespace YoukiaCore
{
    /// <summary>A mutable 2D vector in double precision: the battle's ground plane (x, y).</summary>
    public partial class YKVector2d
    {
        public double x;
        public double y;

        public YKVector2d()
        {
        }

        public YKVector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static YKVector2d Zero
        {
            get { return new YKVector2d(0, 0); }
        }

        public static YKVector2d One
        {
            get { return new YKVector2d(1, 1); }
        }

        public double this[int index]
        {
            get { return index == 0 ? x : y; }
            set
            {
                if (index == 0)
                    x = value;
                else
                    y = value;
            }
        }

        public double Length
        {
            get { return Math.Sqrt(x * x + y * y); }
        }

        public YKVector2d Normalized
        {
            get
            {
                double len = Length;
                return len == 0 ? new YKVector2d(0, 0) : new YKVector2d(x / len, y / len);
            }
        }

        public YKVector2d Inversed
        {
            get { return new YKVector2d(-x, -y); }
        }

        public void Set(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public YKVector2d Add(YKVector2d v)
        {
            x += v.x;
            y += v.y;
            return this;
        }

        public double Dot(YKVector2d v)
        {
            return x * v.x + y * v.y;
        }

        public double DistanceSquared(YKVector2d v)
        {
            double dx = x - v.x, dy = y - v.y;
            return dx * dx + dy * dy;
        }

        public double Distance(YKVector2d v)
        {
            return Math.Sqrt(DistanceSquared(v));
        }

        public static YKVector2d Lerp(YKVector2d a, YKVector2d b, double t)
        {
            return new YKVector2d(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static YKVector2d operator +(YKVector2d a, YKVector2d b)
        {
            return new YKVector2d(a.x + b.x, a.y + b.y);
        }

        public static YKVector2d operator -(YKVector2d a, YKVector2d b)
        {
            return new YKVector2d(a.x - b.x, a.y - b.y);
        }

        public static YKVector2d operator -(YKVector2d a)
        {
            return new YKVector2d(-a.x, -a.y);
        }

        public static YKVector2d operator *(YKVector2d a, double d)
        {
            return new YKVector2d(a.x * d, a.y * d);
        }

        public static YKVector2d operator *(double d, YKVector2d a)
        {
            return new YKVector2d(a.x * d, a.y * d);
        }

        public static YKVector2d operator /(YKVector2d a, double d)
        {
            return new YKVector2d(a.x / d, a.y / d);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
