// Plain stand-in for the Unity engine (UnityEngine): Quaternion (rotations; Euler order Z, X, Y). No part of the game.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        const double Deg = Math.PI / 180.0;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Euler(x, y, z) rolls z about forward, then pitches x about right, then yaws y about up.
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Deg * 0.5, hy = y * Deg * 0.5, hz = z * Deg * 0.5;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // qy * qx * qz
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // Angles in degrees, each in 0..360, such that Euler(eulerAngles) is this rotation.
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double n = qx * qx + qy * qy + qz * qz + qw * qw;
                if (n > 0.0) {
                    n = 1.0 / Math.Sqrt(n);
                    qx *= n; qy *= n; qz *= n; qw *= n;
                }
                // rotation matrix entries of R = Ry * Rx * Rz
                double m12 = 2 * (qy * qz - qw * qx);
                double m02 = 2 * (qx * qz + qw * qy), m22 = 1 - 2 * (qx * qx + qy * qy);
                double m20 = 2 * (qx * qz - qw * qy), m00 = 1 - 2 * (qy * qy + qz * qz);
                double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
                double ex = Math.Atan2(-m12, cosX);
                // at pitch +-90 (gimbal lock) yaw takes the whole turn and roll is 0
                double ey = cosX > 1e-6 ? Math.Atan2(m02, m22) : Math.Atan2(-m20, m00);
                // roll is what is left after yaw and pitch: (qy * qx)^-1 * q, a turn about z
                double sx = Math.Sin(ex / 2), cx = Math.Cos(ex / 2), sy = Math.Sin(ey / 2), cy = Math.Cos(ey / 2);
                double ax = -cy * sx, ay = -sy * cx, az = sy * sx, aw = cy * cx;
                double rz = aw * qz + az * qw + ax * qy - ay * qx;
                double rw = aw * qw - ax * qx - ay * qy - az * qz;
                double ez = 2 * Math.Atan2(rz, rw);
                return new Vector3(Wrap(ex / Deg), Wrap(ey / Deg), Wrap(ez / Deg));
            }
        }

        static float Wrap(double deg)
        {
            float f = (float)(deg % 360.0);
            if (f < 0f) f += 360f;
            return f >= 360f || f < 1e-6f ? 0f : f; // no -0 and no 1e-15 noise
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f) return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        // Rotation whose forward is `forward` and whose up is as near `upwards` as possible.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            // Returns identity without a word. Unity also returns identity here, but it logs that
            // the viewing vector is zero.
            if (f.sqrMagnitude == 0f) return identity;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f) {
                // up parallel to forward: pick any perpendicular right
                r = Vector3.Cross(Math.Abs(f.x) < 0.9f ? Vector3.right : Vector3.up, f);
                r = Vector3.Cross(f, r);
            }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        // Quaternion of the rotation matrix whose columns are r, u, f.
        static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            double m00 = r.x, m01 = u.x, m02 = f.x;
            double m10 = r.y, m11 = u.y, m12 = f.y;
            double m20 = r.z, m21 = u.z, m22 = f.z;
            double trace = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (trace > 0) {
                double s = Math.Sqrt(trace + 1.0) * 2;
                qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
            } else if (m00 > m11 && m00 > m22) {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2;
                qw = (m21 - m12) / s; qx = 0.25 * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
            } else if (m11 > m22) {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2;
                qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25 * s; qz = (m12 + m21) / s;
            } else {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2;
                qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25 * s;
            }
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw).Normalized();
        }

        Quaternion Normalized()
        {
            double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
            if (n < 1e-12) return identity;
            return new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            double d = Dot(a, b);
            if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
            double wa, wb;
            if (d > 0.9995) {
                wa = 1 - t; wb = t;
            } else {
                double th = Math.Acos(d), s = Math.Sin(th);
                wa = Math.Sin((1 - t) * th) / s; wb = Math.Sin(t * th) / s;
            }
            return new Quaternion((float)(a.x * wa + b.x * wb), (float)(a.y * wa + b.y * wb),
                (float)(a.z * wa + b.z * wb), (float)(a.w * wa + b.w * wb)).Normalized();
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + w t + q.xyz x t, with t = 2 (q.xyz x v)
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double tx = 2 * (qy * v.z - qz * v.y);
            double ty = 2 * (qz * v.x - qx * v.z);
            double tz = 2 * (qx * v.y - qy * v.x);
            return new Vector3(
                (float)(v.x + qw * tx + (qy * tz - qz * ty)),
                (float)(v.y + qw * ty + (qz * tx - qx * tz)),
                (float)(v.z + qw * tz + (qx * ty - qy * tx)));
        }

        /// <summary>
        /// Compares the four components exactly, as Unity's Equals does. Unity also declares == and
        /// !=, which treat rotations whose dot product is within a small tolerance of 1 as equal.
        /// No such operators exist in this stub.
        /// </summary>
        public override bool Equals(object other) =>
            other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
    }
}
