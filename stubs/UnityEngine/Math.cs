// Stand-in for the Unity engine: its math, in Unity's conventions (left-handed, y up, degrees), handed on to System.Numerics.
using System;
using Num = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        /// <summary>
        /// A zero vector gives NaN components here, where Unity's normalized returns the zero
        /// vector.
        /// </summary>
        public Vector3 normalized => Num.Vector3.Normalize(this);
        public static float Distance(Vector3 a, Vector3 b) => Num.Vector3.Distance(a, b);
        public static Vector3 operator +(Vector3 a, Vector3 b) => (Num.Vector3) a + (Num.Vector3) b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (Num.Vector3) a - (Num.Vector3) b;
        public static Vector3 operator *(Vector3 a, float d) => (Num.Vector3) a * d;
        public static implicit operator Num.Vector3(Vector3 v) => new Num.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(Num.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        private const float Rad = MathF.PI / 180;
        private Num.Quaternion q;

        private Quaternion(Num.Quaternion q)
        {
            this.q = q;
        }

        public static Quaternion identity => new Quaternion(Num.Quaternion.Identity);
        // Unity turns about z, then x, then y: the same order as yaw, pitch and roll here.
        public static Quaternion Euler(float x, float y, float z) => new Quaternion(Num.Quaternion.CreateFromYawPitchRoll(y * Rad, x * Rad, z * Rad));
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion(Num.Quaternion.CreateFromAxisAngle(axis.normalized, angle * Rad));
        public static Quaternion Inverse(Quaternion r) => new Quaternion(Num.Quaternion.Inverse(r.q));
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(Num.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)));

        public static Quaternion LookRotation(Vector3 forward)
        {
            var d = forward.normalized;
            return Euler(-MathF.Asin(d.y) / Rad, MathF.Atan2(d.x, d.z) / Rad, 0);
        }

        public Vector3 eulerAngles
        {
            get
            {
                float x = q.X, y = q.Y, z = q.Z, w = q.W;
                return new Vector3(Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
                    Degrees(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                    Degrees(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
            }
        }

        private static float Degrees(float radians) => (radians / Rad % 360 + 360) % 360;
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion r, Vector3 v) => Num.Vector3.Transform(v, r.q);
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        /// <summary>
        /// Math.Clamp throws when min exceeds max, where Unity's Mathf.Clamp returns a value
        /// without throwing.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// NextDouble never returns 1, where Unity's Random.value includes both 0 and 1.
        /// </summary>
        public static float value => (float) random.NextDouble();
    }
}
