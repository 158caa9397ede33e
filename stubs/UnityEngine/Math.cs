// Stands in for the Unity engine (UnityEngine): vectors, rotation, colours and the math helpers
// that src/ calls.
using System;

namespace UnityEngine {

  public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    /// <summary>
    /// Each float prints with default formatting, so 0.5f shows as 0.5, and Vector3.ToString below
    /// does the same; Unity instead rounds every component to a fixed number of decimals.
    /// </summary>
    public override string ToString() {
      return "(" + x + ", " + y + ")";
    }
  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    internal static Vector3 zero {
      get { return new Vector3(0f, 0f, 0f); }
    }

    public static Vector3 forward {
      get { return new Vector3(0f, 0f, 1f); }
    }

    public static Vector3 right {
      get { return new Vector3(1f, 0f, 0f); }
    }

    public static Vector3 up {
      get { return new Vector3(0f, 1f, 0f); }
    }

    public static Vector3 operator *(Vector3 a, float d) {
      return new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public override string ToString() {
      return "(" + x + ", " + y + ", " + z + ")";
    }
  }

  /// <summary>A rotation, kept as a unit quaternion.</summary>
  public struct Quaternion {
    public float x;
    public float y;
    public float z;
    public float w;

    internal Quaternion(float x, float y, float z, float w) {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    internal static Quaternion identity {
      get { return new Quaternion(0f, 0f, 0f, 1f); }
    }

    /// <summary>Degrees about z, then x, then y, as the engine composes them.</summary>
    public static Quaternion Euler(float x, float y, float z) {
      Quaternion qx = axis(1f, 0f, 0f, x);
      Quaternion qy = axis(0f, 1f, 0f, y);
      Quaternion qz = axis(0f, 0f, 1f, z);
      return qy * qx * qz;
    }

    private static Quaternion axis(float ax, float ay, float az, float degrees) {
      double half = degrees * Math.PI / 360.0;
      float s = (float) Math.Sin(half);
      return new Quaternion(ax * s, ay * s, az * s, (float) Math.Cos(half));
    }

    internal static Quaternion Inverse(Quaternion q) {
      return new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
      return new Vector3(p.x, p.y, p.z);
    }
  }

  public struct Color {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color black {
      get { return new Color(0f, 0f, 0f, 1f); }
    }

    public static Color clear {
      get { return new Color(0f, 0f, 0f, 0f); }
    }

    /// <summary>t is clamped to 0..1.</summary>
    public static Color Lerp(Color a, Color b, float t) {
      t = t < 0f ? 0f : (t > 1f ? 1f : t);
      return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public static implicit operator Color(Color32 c) {
      return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static implicit operator Color32(Color c) {
      return new Color32(toByte(c.r), toByte(c.g), toByte(c.b), toByte(c.a));
    }

    internal static byte toByte(float f) {
      f = f < 0f ? 0f : (f > 1f ? 1f : f);
      return (byte) Math.Round(f * 255f);
    }

    public override string ToString() {
      return "RGBA(" + r.ToString("0.000") + ", " + g.ToString("0.000") + ", " + b.ToString("0.000") + ", " + a.ToString("0.000") + ")";
    }
  }

  public struct Color32 {
    public byte r;
    public byte g;
    public byte b;
    public byte a;

    public Color32(byte r, byte g, byte b, byte a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public override string ToString() {
      return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }
  }

  public static class ColorUtility {
    public static string ToHtmlStringRGB(Color color) {
      Color32 c = color;
      return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
    }
  }

  public static class Mathf {
    public static int Abs(int value) {
      return Math.Abs(value);
    }

    public static int CeilToInt(float f) {
      return (int) Math.Ceiling(f);
    }

    public static int FloorToInt(float f) {
      return (int) Math.Floor(f);
    }

    /// <summary>Halves round to even, as the engine rounds.</summary>
    public static int RoundToInt(float f) {
      return (int) Math.Round(f);
    }
  }

  public static class Random {
    private static readonly System.Random rng = new System.Random();

    /// <summary>A float from min to max, both included.</summary>
    public static float Range(float min, float max) {
      return min + (float) rng.NextDouble() * (max - min);
    }
  }

  public struct Ray {
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction) {
      this.origin = origin;
      this.direction = direction;
    }
  }

  public struct RaycastHit {
    internal Collider hitCollider;
    internal Vector3 hitPoint;
    internal float hitDistance;

    public Collider collider {
      get { return hitCollider; }
    }
  }

  public struct Resolution {
    public int width { get; set; }
    public int height { get; set; }

    public override string ToString() {
      return width + " x " + height;
    }
  }
}
