// Plain stand-in for the Unity engine (UnityEngine): Ray, Bounds and LayerMask. No part of the game.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 mOrigin;
        Vector3 mDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            mOrigin = origin;
            mDirection = direction.normalized;
        }

        public Vector3 origin { get { return mOrigin; } }
        public Vector3 direction { get { return mDirection; } }

        public Vector3 GetPoint(float distance) => mOrigin + mDirection * distance;
    }

    // An axis-aligned box.
    public struct Bounds
    {
        Vector3 mCenter;
        Vector3 mExtents;

        public Bounds(Vector3 center, Vector3 size)
        {
            mCenter = center;
            mExtents = size * 0.5f;
        }

        public Vector3 size { get { return mExtents * 2f; } }
        public Vector3 extents { get { return mExtents; } }
        public Vector3 min { get { return mCenter - mExtents; } }
        public Vector3 max { get { return mCenter + mExtents; } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            mExtents = (max - min) * 0.5f;
            mCenter = min + mExtents;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        // Points on the surface count as inside.
        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }

        // Boxes that touch count as intersecting.
        public bool Intersects(Bounds b)
        {
            Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
            return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
        }

        // distance: along the ray (its direction is a unit vector) to where it enters the box;
        // 0 when the ray starts inside.
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-12) {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                double t1 = (lo[i] - o[i]) / (double)d[i], t2 = (hi[i] - o[i]) / (double)d[i];
                if (t1 > t2) { double s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) tmin = t1;
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            distance = tmin > 0 ? (float)tmin : 0f;
            return true;
        }
    }

    // A set of layers, one bit a layer; converts to and from int (so ~mask works through int).
    public struct LayerMask
    {
        int mMask;

        public static implicit operator int(LayerMask mask) => mask.mMask;
        public static implicit operator LayerMask(int mask) => new LayerMask { mMask = mask };
    }
}
