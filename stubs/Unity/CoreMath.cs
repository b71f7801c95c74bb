// Stand-in for the Unity engine's math types: vectors, quaternions, Mathf, Random, colours, gradients, curves, bounds, rays.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public float sqrMagnitude => x * x + y * y;
        public Vector2 normalized { get { var m = magnitude; return m > 1e-5f ? new(x / m, y / m) : zero; } }
        public void Normalize() => this = normalized;
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public bool Equals(Vector2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is Vector2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => default;
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized => Normalize(this);
        /// <summary>
        /// Any index other than 0 or 1 reads or writes z. Unity throws IndexOutOfRangeException for
        /// indices outside 0 to 2.
        /// </summary>
        public float this[int i] { get => i == 0 ? x : i == 1 ? y : z; set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; } }
        public static Vector3 Normalize(Vector3 v) { var m = v.magnitude; return m > 1e-5f ? v / m : zero; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Min(Vector3 a, Vector3 b) => new(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
        public static Vector3 Project(Vector3 v, Vector3 n) { var d = Dot(n, n); return d < 1e-12f ? zero : n * (Dot(v, n) / d); }
        public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) => v - Project(v, n);
        public static float Angle(Vector3 a, Vector3 b)
        {
            var d = MathF.Sqrt(a.sqrMagnitude * b.sqrMagnitude);
            return d < 1e-15f ? 0 : MathF.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg;
        }
        public bool Equals(Vector3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new(0, 0, 0, 1);
        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = Vector3.Cross(u, v) * 2;
            return v + t * q.w + Vector3.Cross(u, t);
        }
        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
        public static Quaternion Normalize(Quaternion q)
        {
            var m = MathF.Sqrt(Dot(q, q));
            return m < 1e-6f ? identity : new(q.x / m, q.y / m, q.z / m, q.w / m);
        }
        public static Quaternion AngleAxis(float deg, Vector3 axis)
        {
            var a = axis.normalized; var h = deg * Mathf.Deg2Rad / 2; var s = MathF.Sin(h);
            return new(a.x * s, a.y * s, a.z * s, MathF.Cos(h));
        }
        // Z first, then X, then Y (around fixed axes).
        public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
        public Vector3 eulerAngles
        {
            get
            {
                var f = this * Vector3.forward; var u = this * Vector3.up; var r = this * Vector3.right;
                float ex = MathF.Asin(Mathf.Clamp(-f.y, -1, 1)), ey, ez;
                if (MathF.Abs(f.y) < 0.9999f) { ey = MathF.Atan2(f.x, f.z); ez = MathF.Atan2(r.y, u.y); }
                else { ey = MathF.Atan2(-r.z, r.x); ez = 0; }
                return new(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
            set => this = Euler(value);
        }
        static float Wrap(float a) { a %= 360; return a < 0 ? a + 360 : a; }
        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            from = from.normalized; to = to.normalized;
            var d = Vector3.Dot(from, to);
            if (d < -0.999999f)
            {
                var ax = Vector3.Cross(Vector3.right, from);
                if (ax.sqrMagnitude < 1e-6f) ax = Vector3.Cross(Vector3.up, from);
                return AngleAxis(180, ax);
            }
            var c = Vector3.Cross(from, to);
            return Normalize(new(c.x, c.y, c.z, 1 + d));
        }
        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            var f = forward.normalized;
            // A zero forward vector gives identity without the message Unity logs for a zero
            // viewing vector.
            if (f == Vector3.zero) return identity;
            var r = Vector3.Cross(up, f);
            if (r.sqrMagnitude < 1e-10f) return FromToRotation(Vector3.forward, f);
            r = r.normalized;
            var u = Vector3.Cross(f, r);
            // rotation matrix columns r,u,f -> quaternion
            float m00 = r.x, m11 = u.y, m22 = f.z, tr = m00 + m11 + m22;
            Quaternion q;
            if (tr > 0) { var s = MathF.Sqrt(tr + 1) * 2; q = new((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
            else if (m00 > m11 && m00 > m22) { var s = MathF.Sqrt(1 + m00 - m11 - m22) * 2; q = new(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
            else if (m11 > m22) { var s = MathF.Sqrt(1 + m11 - m00 - m22) * 2; q = new((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s); }
            else { var s = MathF.Sqrt(1 + m22 - m00 - m11) * 2; q = new((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s); }
            return Normalize(q);
        }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0) b = new(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            var d = Dot(a, b);
            if (d < 0) { b = new(-b.x, -b.y, -b.z, -b.w); d = -d; }
            if (d > 0.9995f) return Lerp(a, b, t);
            var th = MathF.Acos(d); var s = MathF.Sin(th);
            float wa = MathF.Sin((1 - t) * th) / s, wb = MathF.Sin(t * th) / s;
            return new(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        }
        public static float Angle(Quaternion a, Quaternion b)
        {
            var d = MathF.Min(MathF.Abs(Dot(a, b)), 1);
            return d > 0.999999f ? 0 : MathF.Acos(d) * 2 * Mathf.Rad2Deg;
        }
        public bool Equals(Quaternion o) => x == o.x && y == o.y && z == o.z && w == o.w;
        public override bool Equals(object o) => o is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => $"({x:F5}, {y:F5}, {z:F5}, {w:F5})";
    }

    public static class Mathf
    {
        public const float PI = MathF.PI, Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
        public static float Abs(float v) => MathF.Abs(v);
        public static float Sin(float v) => MathF.Sin(v);
        public static float Cos(float v) => MathF.Cos(v);
        public static float Log10(float v) => MathF.Log10(v);
        public static float Round(float v) => MathF.Round(v, MidpointRounding.ToEven);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Clamp(float v, float a, float b) => v < a ? a : v > b ? b : v;
        public static int Clamp(int v, int a, int b) => v < a ? a : v > b ? b : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float v) => a == b ? 0 : Clamp01((v - a) / (b - a));
        public static float MoveTowards(float a, float b, float d) => MathF.Abs(b - a) <= d ? b : a + MathF.Sign(b - a) * d;
    }

    public static class Random
    {
        static uint s0, s1, s2, s3;
        static Random() => InitState(Environment.TickCount);
        public static void InitState(int seed)
        {
            uint z = (uint)seed;
            uint Mix() { z = z * 1812433253u + 1; return z ^ (z >> 15) | 1; }
            s0 = Mix(); s1 = Mix(); s2 = Mix(); s3 = Mix();
        }
        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
        }
        public static float value => (Next() & 0xFFFFFF) / (float)0xFFFFFF;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));
        public static Quaternion rotation
        {
            get
            {
                float u = value, v = value * 2 * MathF.PI, w = value * 2 * MathF.PI, a = MathF.Sqrt(1 - u), b = MathF.Sqrt(u);
                return new(a * MathF.Sin(v), a * MathF.Cos(v), b * MathF.Sin(w), b * MathF.Cos(w));
            }
        }
    }

    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color clear => new(0, 0, 0, 0);
        public static Color white => new(1, 1, 1);
        public static Color green => new(0, 1, 0);
        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
        public bool Equals(Color o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class ColorUtility
    {
        static int B(float v) => (int)MathF.Round(Mathf.Clamp01(v) * 255);
        public static string ToHtmlStringRGB(Color c) => $"{B(c.r):X2}{B(c.g):X2}{B(c.b):X2}";
    }

    [Serializable] public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color c, float t) { color = c; time = t; } }
    [Serializable] public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float a, float t) { alpha = a; time = t; } }

    // Host sets the keys (colorKeys / alphaKeys or SetKeys); colours blend linearly between keys.
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are public arrays, so changing an element changes the gradient at once. Unity's
        /// colorKeys and alphaKeys return copies that must be assigned back.
        /// </summary>
        public GradientColorKey[] colorKeys = { new(Color.white, 0), new(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new(1, 0), new(1, 1) };
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
        public Color Evaluate(float t)
        {
            var (i, j, f) = Seg(colorKeys.Length, k => colorKeys[k].time, t);
            var c = colorKeys.Length == 0 ? Color.white : Color.Lerp(colorKeys[i].color, colorKeys[j].color, f);
            (i, j, f) = Seg(alphaKeys.Length, k => alphaKeys[k].time, t);
            c.a = alphaKeys.Length == 0 ? 1 : alphaKeys[i].alpha + (alphaKeys[j].alpha - alphaKeys[i].alpha) * f;
            return c;
        }
        internal static (int, int, float) Seg(int n, Func<int, float> time, float t)
        {
            if (n == 0 || t <= time(0)) return (0, 0, 0);
            for (int i = 1; i < n; i++)
                if (t <= time(i)) { float a = time(i - 1), b = time(i); return (i - 1, i, b > a ? (t - a) / (b - a) : 1); }
            return (n - 1, n - 1, 0);
        }
    }

    [Serializable] public struct Keyframe { public float time, value; public Keyframe(float t, float v) { time = t; value = v; } }

    // Host sets the keys; evaluated linearly between keys, clamped outside.
    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// A public array whose elements can be edited in place, unlike Unity's keys, which returns
        /// a copy. Keyframes here carry no tangents, while Unity interpolates between keys with
        /// each key's tangents.
        /// </summary>
        public Keyframe[] keys = { };
        public AnimationCurve(params Keyframe[] k) { keys = k; }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            var (i, j, f) = Gradient.Seg(keys.Length, k => keys[k].time, t);
            return keys[i].value + (keys[j].value - keys[i].value) * f;
        }
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
        public Vector3 size { get => extents * 2; set => extents = value / 2; }
        public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
        public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
        public void SetMinMax(Vector3 lo, Vector3 hi) { extents = (hi - lo) / 2; center = lo + extents; }
        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }
}
