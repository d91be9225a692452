/*
 * A mutable double-precision 2D vector for the battle's ground plane. Its operators return new
 * values, while Set and Add change the vector in place. It converts to and from Unity vectors,
 * where the plane's y becomes Unity's z. Being a struct, it is copied on assignment, so Set or Add
 * on a copy leaves the original unchanged.
 */
using System;
using UnityEngine;

namespace YoukiaCore
{
    /// <summary>A 2D vector in double precision (a value): the battle's ground plane (x, y). Set and Add change the vector they are called on.</summary>
    public struct YKVector2d
    {
        public double x;
        public double y;

        public YKVector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static readonly YKVector2d Zero = new YKVector2d(0, 0);

        public static readonly YKVector2d One = new YKVector2d(1, 1);

        public double this[int index]
        {
            // Index 0 is x; every other index, including negative ones, reads and writes y.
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
                // A zero vector yields (0, 0) instead of dividing by zero; SceneObject.LookAt
                // relies on this to keep its old direction when the target is at its own position.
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
            // Returns the updated value, so a call on a temporary copy still hands back the sum.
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

        /// <summary>The point in Unity's world: the ground plane is x/z, height is y.</summary>
        public Vector3 ToVector3U(double height)
        {
            // Example: (3, 4) at height 1 becomes Unity (3, 1, 4).
            return new Vector3((float)x, (float)height, (float)y);
        }

        public Vector2 ToVector2U()
        {
            return new Vector2((float)x, (float)y);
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

        public static bool operator ==(YKVector2d a, YKVector2d b)
        {
            // Exact comparison with no tolerance: (0.1 + 0.2, 0) does not equal (0.3, 0), and a
            // NaN component never compares equal.
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(YKVector2d a, YKVector2d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is YKVector2d && this == (YKVector2d)obj;
        }

        public override int GetHashCode()
        {
            // Shifting y's hash keeps (a, b) and (b, a) from always hashing alike, as a plain XOR
            // of the two would.
            return x.GetHashCode() ^ (y.GetHashCode() << 1);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public static class YKVector2dExtension
    {
        /// <summary>The ground point (x/z) of a Unity world position.</summary>
        public static YKVector2d ToVector2d(this Vector3 v)
        {
            // The Unity height is dropped; for example (3, 1, 4) becomes (3, 4).
            return new YKVector2d(v.x, v.z);
        }
    }
}
