// Stand-in for the Unity engine: the value types and maths that the scripts call.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => Mathf.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    // Holds the rotation as Euler angles in degrees, applied z, then x, then y.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => new Quaternion();

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            return Turn(Turn(Turn(v, 2, q.eulerAngles.z), 0, q.eulerAngles.x), 1, q.eulerAngles.y);
        }

        internal static Vector3 Turn(Vector3 v, int axis, float deg)
        {
            float c = Mathf.Cos(deg * Mathf.PI / 180f), s = Mathf.Sin(deg * Mathf.PI / 180f);
            if (axis == 0) return new Vector3(v.x, v.y * c - v.z * s, v.y * s + v.z * c);
            if (axis == 1) return new Vector3(v.x * c + v.z * s, v.y, v.z * c - v.x * s);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Overlaps(Rect o) => o.x < x + width && x < o.x + o.width && o.y < y + height && y < o.y + o.height;
    }

    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;

        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
        public static float Sin(float f) => (float)System.Math.Sin(f);
        public static float Cos(float f) => (float)System.Math.Cos(f);
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Round(float f) => (float)System.Math.Round(f);
        public static float Floor(float f) => (float)System.Math.Floor(f);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        // A critically damped spring towards target, its step capped at maxSpeed.
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed = float.PositiveInfinity)
        {
            float dt = Time.deltaTime;
            float omega = 2f / System.Math.Max(0.0001f, smoothTime);
            float offset = Clamp(current - target, -maxSpeed * smoothTime, maxSpeed * smoothTime);
            // The exact exponential is used here, where Unity's SmoothDamp uses a polynomial
            // approximation of it, so the results differ slightly.
            float decay = (float)System.Math.Exp(-omega * dt);
            float temp = (currentVelocity + omega * offset) * dt;
            currentVelocity = (currentVelocity - omega * temp) * decay;
            float result = current - offset + (offset + temp) * decay;
            if (target - current > 0f == result > target)
            {
                result = target;
                currentVelocity = 0f;
            }
            return result;
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static int Range(int min, int max) => rng.Next(min, max);
        /// <summary>
        /// This can return values just below max but never max itself, unlike Unity's float Range,
        /// which includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }
}
