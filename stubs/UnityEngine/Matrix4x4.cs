// Stand-in for Unity: Matrix4x4 (column vectors, as in Unity).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Matrix4x4 has many more members, such as MultiplyPoint, GetColumn and determinant;
    /// only these are declared here.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public float this[int row, int column]
        {
            get
            {
                switch (row + column * 4)
                {
                    case 0: return m00;
                    case 1: return m10;
                    case 2: return m20;
                    case 3: return m30;
                    case 4: return m01;
                    case 5: return m11;
                    case 6: return m21;
                    case 7: return m31;
                    case 8: return m02;
                    case 9: return m12;
                    case 10: return m22;
                    case 11: return m32;
                    case 12: return m03;
                    case 13: return m13;
                    case 14: return m23;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (row + column * 4)
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 identity
        {
            get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = identity;
            for (int c = 0; c < 3; c++)
            {
                Vector3 axis = c == 0 ? Vector3.right : c == 1 ? Vector3.up : Vector3.forward;
                Vector3 col = q * axis * s[c];
                m[0, c] = col.x;
                m[1, c] = col.y;
                m[2, c] = col.z;
            }
            m.m03 = pos.x;
            m.m13 = pos.y;
            m.m23 = pos.z;
            return m;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[i, k] * b[k, j];
                    }
                    r[i, j] = sum;
                }
            }
            return r;
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            return new Vector4(
                m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
                m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
                m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
                m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
        }

        /// <summary>Gauss-Jordan inverse; the zero matrix when singular, like Unity.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                Matrix4x4 a = this;
                Matrix4x4 r = identity;
                for (int c = 0; c < 4; c++)
                {
                    int pivot = c;
                    for (int i = c + 1; i < 4; i++)
                    {
                        if (Math.Abs(a[i, c]) > Math.Abs(a[pivot, c]))
                        {
                            pivot = i;
                        }
                    }
                    if (Math.Abs(a[pivot, c]) < 1e-12f)
                    {
                        return new Matrix4x4();
                    }
                    for (int j = 0; j < 4; j++)
                    {
                        float t = a[c, j];
                        a[c, j] = a[pivot, j];
                        a[pivot, j] = t;
                        t = r[c, j];
                        r[c, j] = r[pivot, j];
                        r[pivot, j] = t;
                    }
                    float d = a[c, c];
                    for (int j = 0; j < 4; j++)
                    {
                        a[c, j] /= d;
                        r[c, j] /= d;
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == c)
                        {
                            continue;
                        }
                        float f = a[i, c];
                        for (int j = 0; j < 4; j++)
                        {
                            a[i, j] -= f * a[c, j];
                            r[i, j] -= f * r[c, j];
                        }
                    }
                }
                return r;
            }
        }
    }
}
