// Stand-in for the Unity engine: vectors, rotations, colours and bounds, with real math.
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public float magnitude => (float)Math.Sqrt(x * x + y * y);
    public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; } else { x = 0; y = 0; } }
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public override string ToString() => $"({x:0.##}, {y:0.##})";
  }

  public struct Vector3 : IEquatable<Vector3> {
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; z /= m; } else { x = 0; y = 0; z = 0; } }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public bool Equals(Vector3 o) => x == o.x && y == o.y && z == o.z;
    public override bool Equals(object o) => o is Vector3 v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      axis.Normalize();
      double h = angle * Mathf.Deg2Rad / 2, s = Math.Sin(h);
      return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(h));
    }
    // Rotates about z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
      AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    internal float eulerZ => (float)(Math.Atan2(2 * (w * z + x * y), 1 - 2 * (y * y + z * z)) * Mathf.Rad2Deg);
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
      t = Mathf.Clamp01(t);
      double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
      if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
      double wa = 1 - t, wb = t;
      if (dot < 0.9995) {
        double th = Math.Acos(dot), s = Math.Sin(th);
        wa = Math.Sin((1 - t) * th) / s; wb = Math.Sin(t * th) / s;
      }
      var q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
      float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
      return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
    }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
      a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
      return new Vector3(r.x, r.y, r.z);
    }
    public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
  }

  public static class Mathf {
    public const float Rad2Deg = (float)(180 / Math.PI);
    public const float Deg2Rad = (float)(Math.PI / 180);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Clamp01(float t) => t < 0 ? 0 : t > 1 ? 1 : t;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1, 1);
    public static Color red => new Color(1, 0, 0, 1);
    public static Color Lerp(Color x, Color y, float t) {
      t = Mathf.Clamp01(t);
      return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }
    /// <summary>
    /// Prints four channels to two decimals in plain brackets, whereas Unity's Color prints an RGBA
    /// prefix with three decimals.
    /// </summary>
    public override string ToString() => $"({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
  }

  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
  }

  public struct Bounds {
    public Vector3 center, size;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    public Vector3 min => center - size * 0.5f;
    public Vector3 max => center + size * 0.5f;
    // Ends included, on all three axes.
    public bool Contains(Vector3 p) {
      Vector3 lo = min, hi = max;
      return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
    }
    public bool Intersects(Bounds o) {
      Vector3 lo = min, hi = max, olo = o.min, ohi = o.max;
      return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
    }
  }
}
