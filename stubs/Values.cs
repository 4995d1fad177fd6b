// Stand-in for the Unity engine's value types and math helpers: Vector2, Vector3, Quaternion
// (Euler angles only), Color, Rect, Mathf, a seedable Random and AnimationCurve.EaseInOut.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 right => new Vector2(1, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public Vector2 normalized => magnitude > 1E-05f ? this / magnitude : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>Kept as Euler angles: the game only rotates around Z.</summary>
    public struct Quaternion
    {
        /// <summary>
        /// Euler keeps the angles as given, so Euler of (0, 0, -90) reads back as -90 here, where
        /// Unity keeps a four-component rotation and returns the equal angle within 0 to 360.
        /// </summary>
        public Vector3 eulerAngles { get; private set; }

        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color clear => new Color(0, 0, 0, 0);
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size => new Vector2(width, height);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Round(float f) => (float)Math.Round(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            // Seeded, this gives System.Random's sequence, not the numbers Unity's own generator
            // gives for the same seed.
            generator = new System.Random(seed);
        }

        /// <summary>From min up to, not including, max; min when max is not above it.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;

        /// <summary>
        /// NextDouble stays below 1, so maxInclusive itself is never returned unless it equals
        /// minInclusive, whereas Unity's float Range can return either end.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    }

    /// <summary>One ease-in-out segment between two keys, held flat before and after them.</summary>
    public class AnimationCurve
    {
        private float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
        }

        public float Evaluate(float time)
        {
            if (time <= timeStart || timeEnd <= timeStart)
                return valueStart;
            if (time >= timeEnd)
                return valueEnd;
            float s = (time - timeStart) / (timeEnd - timeStart);
            return valueStart + (valueEnd - valueStart) * s * s * (3f - 2f * s);
        }
    }
}
