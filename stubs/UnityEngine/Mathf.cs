// Plain stand-in for the Unity engine (UnityEngine): Mathf and Random. No part of the game.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public static readonly float Epsilon = float.Epsilon;

        public static float Tan(float f) => (float)Math.Tan(f);

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int v) => Math.Abs(v);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;

        // Rounding halves to even, as the engine does (it uses Math.Round).
        public static float Round(float f) => (float)Math.Round(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);

        // 1 for zero and positive values, -1 for negative ones.
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);

        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);

        // Shortest difference between two angles in degrees, -180..180.
        public static float DeltaAngle(float current, float target)
        {
            float d = Repeat(target - current, 360f);
            return d > 180f ? d - 360f : d;
        }

        public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        // between min and max
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();

        // min..max-1: the upper bound is excluded (min when the range is empty).
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    }
}
