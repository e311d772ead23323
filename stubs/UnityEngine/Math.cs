// Stand-in for Unity's maths (Vector2, Vector3, Quaternion, Mathf, Random, Color, LayerMask).
// Own code written from this project's callers, not Unity's.
using System;
using System.Globalization;

namespace UnityEngine;

[Serializable]
public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }

	public static readonly Vector2 zero = new(0, 0), one = new(1, 1);
	public float sqrMagnitude => x * x + y * y;
	public float magnitude => MathF.Sqrt(sqrMagnitude);
	public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

	public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
	public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
	public override bool Equals(object o) => o is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
	public override int GetHashCode() => HashCode.Combine(x, y);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

[Serializable]
public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public Vector3(float x, float y) : this(x, y, 0) { }

	public static readonly Vector3 zero = new(0, 0, 0), one = new(1, 1, 1), up = new(0, 1, 0), right = new(1, 0, 0), forward = new(0, 0, 1);
	public float sqrMagnitude => x * x + y * y + z * z;
	public float magnitude => MathF.Sqrt(sqrMagnitude);
	public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
	{
		var d = target - current;
		float m = d.magnitude;
		return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
	}
	internal static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);

	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => new(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
	public override int GetHashCode() => HashCode.Combine(x, y, z);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

[Serializable]
public struct Quaternion
{
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static readonly Quaternion identity = new(0, 0, 0, 1);
	public static Quaternion operator *(Quaternion a, Quaternion b) => new(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v)
	{
		var u = new Vector3(q.x, q.y, q.z);
		var t = 2f * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}
	internal static Quaternion Inverse(Quaternion q)
	{
		float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
		return n == 0 ? identity : new(-q.x / n, -q.y / n, -q.z / n, q.w / n);
	}

	public static Quaternion AngleAxis(float angle, Vector3 axis)
	{
		axis = axis.normalized;
		float h = angle * Mathf.Deg2Rad / 2, s = MathF.Sin(h);
		return new(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
	}
	// Z first, then X, then Y: R = Ry * Rx * Rz.
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

	// z axis = forward, y axis = upwards made orthogonal to it, x axis = y cross z.
	public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
	{
		var f = forward.normalized;
		if (f.sqrMagnitude == 0) return identity;
		var r = Vector3.Cross(upwards, f);
		if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(MathF.Abs(f.y) < 0.999f ? Vector3.up : Vector3.forward, f);
		r = r.normalized;
		var u = Vector3.Cross(f, r);
		float m00 = r.x, m11 = u.y, m22 = f.z, s;
		if (m00 + m11 + m22 > 0)
		{
			s = MathF.Sqrt(m00 + m11 + m22 + 1) * 2;
			return new((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
		}
		if (m00 > m11 && m00 > m22)
		{
			s = MathF.Sqrt(1 + m00 - m11 - m22) * 2;
			return new(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
		}
		if (m11 > m22)
		{
			s = MathF.Sqrt(1 + m11 - m00 - m22) * 2;
			return new((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
		}
		s = MathF.Sqrt(1 + m22 - m00 - m11) * 2;
		return new((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
	}

	// Degrees, each in [0, 360); x is taken in [-90, 90] before wrapping, as Unity does.
	public Vector3 eulerAngles
	{
		get
		{
			float n = MathF.Sqrt(x * x + y * y + z * z + w * w);
			if (n == 0) return Vector3.zero;
			float qx = x / n, qy = y / n, qz = z / n, qw = w / n;
			float m12 = 2 * (qy * qz - qw * qx), ex = MathF.Asin(Math.Clamp(-m12, -1f, 1f)), ey, ez = 0;
			if (MathF.Abs(m12) < 0.99999f)
			{
				ey = MathF.Atan2(2 * (qx * qz + qw * qy), 1 - 2 * (qx * qx + qy * qy));
				ez = MathF.Atan2(2 * (qx * qy + qw * qz), 1 - 2 * (qx * qx + qz * qz));
			}
			else ey = MathF.Atan2(-2 * (qx * qz - qw * qy), 1 - 2 * (qy * qy + qz * qz));
			return new(Wrap(ex), Wrap(ey), Wrap(ez));
		}
	}
	static float Wrap(float rad)
	{
		float a = rad * Mathf.Rad2Deg % 360;
		if (a < 0) a += 360;
		return a >= 360 || a == 0 ? 0 : a;
	}
}

public static class Mathf
{
	public const float Deg2Rad = MathF.PI / 180f, Rad2Deg = 180f / MathF.PI;

	public static float Abs(float f) => MathF.Abs(f);
	public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
	public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
	public static float Clamp01(float value) => Clamp(value, 0, 1);
	public static int FloorToInt(float f) => (int)MathF.Floor(f);
	public static int RoundToInt(float f) => (int)MathF.Round(f);
	public static float Log10(float f) => MathF.Log10(f);
	public static float Atan2(float y, float x) => MathF.Atan2(y, x);
}

public static class Random
{
	static System.Random s_Rng = new();
	/// <summary>
	/// NextDouble is below 1, so max itself is never returned here, while Unity's float Range can
	/// return max.
	/// </summary>
	public static float Range(float min, float max) => min + (float)s_Rng.NextDouble() * (max - min);
	public static int Range(int min, int max) => min == max ? min : min < max ? s_Rng.Next(min, max) : max + 1 + s_Rng.Next(min - max);
}

[Serializable]
public struct Color
{
	public float r, g, b, a;
	public Color(float r, float g, float b) : this(r, g, b, 1) { }
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

	public static readonly Color white = new(1, 1, 1), red = new(1, 0, 0), green = new(0, 1, 0);
	public static bool operator ==(Color p, Color q)
		=> (p.r - q.r) * (p.r - q.r) + (p.g - q.g) * (p.g - q.g) + (p.b - q.b) * (p.b - q.b) + (p.a - q.a) * (p.a - q.a) < 1e-10f;
	public static bool operator !=(Color p, Color q) => !(p == q);
	public override bool Equals(object o) => o is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
	public override int GetHashCode() => HashCode.Combine(r, g, b, a);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

[Serializable]
public struct LayerMask
{
	/// <summary>
	/// Layer names are fixed to this list, with layer 3 unnamed and layers 8 and up absent, so
	/// NameToLayer gives -1 for any other name; Unity reads layer names from the project's
	/// settings.
	/// </summary>
	static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Enemies", "Towers" };
	[SerializeField] int m_Mask;

	public int value { get => m_Mask; set => m_Mask = value; }
	public static implicit operator int(LayerMask mask) => mask.m_Mask;
	public static implicit operator LayerMask(int intVal) => new() { m_Mask = intVal };
	public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
	public static int GetMask(params string[] layerNames)
	{
		int mask = 0;
		foreach (var n in layerNames) if (NameToLayer(n) >= 0) mask |= 1 << NameToLayer(n);
		return mask;
	}
}
