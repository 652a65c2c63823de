// Stand-in for UnityEngine.Vector2 (Unity 3.5/4.x API), with the implicit conversions to and from Vector3.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float p_x, float p_y)
		{
			x = p_x;
			y = p_y;
		}

		public float this[int p_index]
		{
			get
			{
				switch (p_index)
				{
					case 0: return x;
					case 1: return y;
					default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
				}
			}
			set
			{
				switch (p_index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
				}
			}
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public Vector2 normalized
		{
			get
			{
				float l_mag = magnitude;
				return l_mag > 1E-05f ? this / l_mag : zero;
			}
		}

		public static float Dot(Vector2 p_a, Vector2 p_b) { return p_a.x * p_b.x + p_a.y * p_b.y; }
		public static float Distance(Vector2 p_a, Vector2 p_b) { return (p_a - p_b).magnitude; }
		public static float SqrMagnitude(Vector2 p_v) { return p_v.sqrMagnitude; }

		public static Vector2 Lerp(Vector2 p_a, Vector2 p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			return new Vector2(p_a.x + (p_b.x - p_a.x) * p_t, p_a.y + (p_b.y - p_a.y) * p_t);
		}

		public static Vector2 Min(Vector2 p_a, Vector2 p_b) { return new Vector2(Mathf.Min(p_a.x, p_b.x), Mathf.Min(p_a.y, p_b.y)); }
		public static Vector2 Max(Vector2 p_a, Vector2 p_b) { return new Vector2(Mathf.Max(p_a.x, p_b.x), Mathf.Max(p_a.y, p_b.y)); }

		public static Vector2 operator +(Vector2 p_a, Vector2 p_b) { return new Vector2(p_a.x + p_b.x, p_a.y + p_b.y); }
		public static Vector2 operator -(Vector2 p_a, Vector2 p_b) { return new Vector2(p_a.x - p_b.x, p_a.y - p_b.y); }
		public static Vector2 operator -(Vector2 p_a) { return new Vector2(-p_a.x, -p_a.y); }
		public static Vector2 operator *(Vector2 p_a, float p_d) { return new Vector2(p_a.x * p_d, p_a.y * p_d); }
		public static Vector2 operator /(Vector2 p_a, float p_d) { return new Vector2(p_a.x / p_d, p_a.y / p_d); }

		public static bool operator ==(Vector2 p_a, Vector2 p_b)
		{
			return (p_a - p_b).sqrMagnitude < 9.99999944E-11f;
		}

		public static bool operator !=(Vector2 p_a, Vector2 p_b)
		{
			return !(p_a == p_b);
		}

		public static implicit operator Vector2(Vector3 p_v) { return new Vector2(p_v.x, p_v.y); }
		public static implicit operator Vector3(Vector2 p_v) { return new Vector3(p_v.x, p_v.y, 0f); }

		public override bool Equals(object p_other)
		{
			return p_other is Vector2 l_v && x.Equals(l_v.x) && y.Equals(l_v.y);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ y.GetHashCode() << 2;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}
}
