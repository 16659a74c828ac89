// Stand-in for Unity's engine: float maths, vectors, colours and rectangles with Unity's semantics.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static float Clamp01(float value) { return Clamp(value, 0, 1); }
		public static float Cos(float f) { return MathF.Cos(f); }
		public static float Sin(float f) { return MathF.Sin(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Pow(float f, float p) { return MathF.Pow(f, p); }
		public static float Sqrt(float f) { return MathF.Sqrt(f); }
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public void Set(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }

		public Vector2 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1e-5f ? new Vector2(x / length, y / length) : zero;
			}
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }

		/// <summary>
		/// Each float is printed in full, e.g. (0.5, 2), where Unity's Vector2.ToString rounds to a
		/// fixed number of decimals.
		/// </summary>
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
	}

	/// <summary>
	/// This struct is empty here, while Unity's Quaternion holds x, y, z and w and has identity and
	/// rotation functions.
	/// </summary>
	public struct Quaternion
	{
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b) : this(r, g, b, 1) { }

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color blue { get { return new Color(0, 0, 1); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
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

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}
	}
}
