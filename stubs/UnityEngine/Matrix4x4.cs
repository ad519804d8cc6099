// A stand-in for the Unity engine: the Matrix4x4 struct (column-major, mRC = row R, column C).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        // Declared in column-major order so that element (r, c) sits at offset r + 4c.
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };

        public float this[int row, int col]
        {
            get
            {
                if ((uint)row > 3 || (uint)col > 3)
                {
                    throw new IndexOutOfRangeException();
                }
                return Unsafe.Add(ref m00, row + col * 4);
            }
            set
            {
                if ((uint)row > 3 || (uint)col > 3)
                {
                    throw new IndexOutOfRangeException();
                }
                Unsafe.Add(ref m00, row + col * 4) = value;
            }
        }

        public void SetColumn(int c, Vector4 v)
        {
            this[0, c] = v.x;
            this[1, c] = v.y;
            this[2, c] = v.z;
            this[3, c] = v.w;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
                }
            }
            return m;
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            return MultiplyPoint3x4(p) / w;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        public Matrix4x4 inverse
        {
            get
            {
                // Cofactor expansion over the 2x2 minors of the top and bottom row pairs.
                float a0 = m00 * m11 - m01 * m10, a1 = m00 * m12 - m02 * m10, a2 = m00 * m13 - m03 * m10;
                float a3 = m01 * m12 - m02 * m11, a4 = m01 * m13 - m03 * m11, a5 = m02 * m13 - m03 * m12;
                float b0 = m20 * m31 - m21 * m30, b1 = m20 * m32 - m22 * m30, b2 = m20 * m33 - m23 * m30;
                float b3 = m21 * m32 - m22 * m31, b4 = m21 * m33 - m23 * m31, b5 = m22 * m33 - m23 * m32;
                float det = a0 * b5 - a1 * b4 + a2 * b3 + a3 * b2 - a4 * b1 + a5 * b0;
                if (det == 0)
                {
                    return new Matrix4x4();
                }
                float k = 1 / det;
                return new Matrix4x4
                {
                    m00 = (m11 * b5 - m12 * b4 + m13 * b3) * k,
                    m01 = (-m01 * b5 + m02 * b4 - m03 * b3) * k,
                    m02 = (m31 * a5 - m32 * a4 + m33 * a3) * k,
                    m03 = (-m21 * a5 + m22 * a4 - m23 * a3) * k,
                    m10 = (-m10 * b5 + m12 * b2 - m13 * b1) * k,
                    m11 = (m00 * b5 - m02 * b2 + m03 * b1) * k,
                    m12 = (-m30 * a5 + m32 * a2 - m33 * a1) * k,
                    m13 = (m20 * a5 - m22 * a2 + m23 * a1) * k,
                    m20 = (m10 * b4 - m11 * b2 + m13 * b0) * k,
                    m21 = (-m00 * b4 + m01 * b2 - m03 * b0) * k,
                    m22 = (m30 * a4 - m31 * a2 + m33 * a0) * k,
                    m23 = (-m20 * a4 + m21 * a2 - m23 * a0) * k,
                    m30 = (-m10 * b3 + m11 * b1 - m12 * b0) * k,
                    m31 = (m00 * b3 - m01 * b1 + m02 * b0) * k,
                    m32 = (-m30 * a3 + m31 * a1 - m32 * a0) * k,
                    m33 = (m20 * a3 - m21 * a1 + m22 * a0) * k,
                };
            }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z, xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
            float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
            return new Matrix4x4
            {
                m00 = (1 - 2 * (yy + zz)) * s.x, m01 = 2 * (xy - wz) * s.y, m02 = 2 * (xz + wy) * s.z, m03 = pos.x,
                m10 = 2 * (xy + wz) * s.x, m11 = (1 - 2 * (xx + zz)) * s.y, m12 = 2 * (yz - wx) * s.z, m13 = pos.y,
                m20 = 2 * (xz - wy) * s.x, m21 = 2 * (yz + wx) * s.y, m22 = (1 - 2 * (xx + yy)) * s.z, m23 = pos.z,
                m33 = 1,
            };
        }
    }
}
