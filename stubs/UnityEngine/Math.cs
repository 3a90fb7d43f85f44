// Stand-in for the Unity engine (UnityEngine): Vector2, Vector3, Quaternion, Mathf, Color, Bounds, Random, LayerMask.
using System;
using System.Globalization;

namespace UnityEngine;

[Serializable]
public partial struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    /// <summary>
    /// Read-only here, and any index other than 0 or 1 gives z; Unity's indexer can also set a
    /// component and throws on an index outside 0 to 2.
    /// </summary>
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 left => new(-1, 0, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 back => new(0, 0, -1);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => (float)Math.Sqrt(sqrMagnitude);
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Min(Vector3 a, Vector3 b) => new(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
    public static Vector3 Max(Vector3 a, Vector3 b) => new(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        var d = target - current; float m = d.magnitude;
        return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
    }
    // Opposite directions turn about the up axis, in the ground plane.
    public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
    {
        float cm = current.magnitude, tm = target.magnitude;
        if (cm < 1e-5f || tm < 1e-5f) return MoveTowards(current, target, maxMagnitudeDelta);
        Vector3 a = current / cm, b = target / tm, axis = Cross(a, b);
        float m = Mathf.MoveTowards(cm, tm, maxMagnitudeDelta), angle = (float)Math.Acos(Mathf.Clamp(Dot(a, b), -1f, 1f));
        if (angle <= maxRadiansDelta) return b * m;
        if (axis.sqrMagnitude < 1e-10f) axis = Math.Abs(a.y) < 0.99f ? up : right;
        return Quaternion.AngleAxis(maxRadiansDelta * Mathf.Rad2Deg, axis) * a * m;
    }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && this == v;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

[Serializable]
public partial struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
}

[Serializable]
public partial struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0, 0, 0, 1);
    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        axis = axis.normalized; double h = angle * Math.PI / 360; float s = (float)Math.Sin(h);
        return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
    }
    // Unity's order: z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
    public Vector3 eulerAngles
    {
        get { Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up; return new Vector3(Deg(Math.Asin(Mathf.Clamp(-f.y, -1, 1))), Deg(Math.Atan2(f.x, f.z)), Deg(Math.Atan2(r.y, u.y))); }
        set => this = Euler(value);
    }
    static float Deg(double r) => ((float)(r * 180 / Math.PI) % 360 + 360) % 360;
    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static float Angle(Quaternion a, Quaternion b) { float d = Math.Min(Math.Abs(Dot(a, b)), 1f); return d > 0.999999f ? 0f : (float)Math.Acos(d) * 2 * Mathf.Rad2Deg; }
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        float d = Dot(a, b), ka = 1 - t, kb = t;
        if (d < 0) { d = -d; kb = -kb; }
        if (d < 0.9995f) { double th = Math.Acos(d), s = Math.Sin(th); ka = (float)(Math.Sin((1 - t) * th) / s); kb = Math.Sign(kb) * (float)(Math.Sin(t * th) / s); }
        var q = new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
        float m = (float)Math.Sqrt(Dot(q, q));
        return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
    }
    /// <summary>
    /// A negative maxDegreesDelta leaves from unchanged here, because Slerp clamps t to 0; Unity's
    /// version turns away from to instead.
    /// </summary>
    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) { float a = Angle(from, to); return a == 0f ? to : Slerp(from, to, maxDegreesDelta / a); }
    // No roll: upwards is taken as Vector3.up.
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards = default)
    {
        var f = forward.normalized;
        return f == Vector3.zero ? identity : Euler(-(float)Math.Asin(Mathf.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg, (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
    }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v) { var u = new Vector3(q.x, q.y, q.z); var t = 2 * Vector3.Cross(u, v); return v + q.w * t + Vector3.Cross(u, t); }
    public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    public override bool Equals(object o) => o is Quaternion q && this == q;
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
}

public static partial class Mathf
{
    public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity, Rad2Deg = 180 / PI;
    public static float Abs(float f) => Math.Abs(f);
    public static int Abs(int v) => Math.Abs(v);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
    public static float Sign(float f) => f >= 0f ? 1f : -1f;
    public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), 1E-44f);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
}

[Serializable]
public partial struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1);
    public static Color black => new(0, 0, 0);
    public static Color clear => new(0, 0, 0, 0);
    public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return new(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
}

public partial struct Bounds
{
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
    public Vector3 size { get => extents * 2; set => extents = value * 0.5f; }
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
}

public static partial class Random
{
    static System.Random r = new System.Random();
    /// <summary>
    /// A seed gives System.Random's sequence, not the values Unity's generator gives for the same
    /// seed.
    /// </summary>
    public static void InitState(int seed) => r = new System.Random(seed);
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? r.Next(minInclusive, maxExclusive) : minInclusive;
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)r.NextDouble() * (maxInclusive - minInclusive);
    public static float value => (float)r.NextDouble();
}

[Serializable]
public partial struct LayerMask
{
    int m;
    public int value { get => m; set => m = value; }
    public static implicit operator int(LayerMask mask) => mask.m;
    public static implicit operator LayerMask(int intVal) => new LayerMask { m = intVal };
    /// <summary>
    /// Names are looked up in Engine.Layers rather than the project's layer settings; an empty name
    /// gives -1 even though unnamed slots hold empty strings.
    /// </summary>
    public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Engine.Layers, layerName);
}
