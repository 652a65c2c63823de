// Stand-in for UnityEngine.Vector3 (Unity 3.5/4.x API): left-handed, == within Unity's tolerance.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		const float kEpsilon = 1E-05f;

		public float x;
		public float y;
		public float z;

		public Vector3(float p_x, float p_y, float p_z)
		{
			x = p_x;
			y = p_y;
			z = p_z;
		}

		public Vector3(float p_x, float p_y)
		{
			x = p_x;
			y = p_y;
			z = 0f;
		}

		public float this[int p_index]
		{
			get
			{
				switch (p_index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (p_index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { return Normalize(this); } }

		public void Normalize()
		{
			this = Normalize(this);
		}

		public void Scale(Vector3 p_scale)
		{
			x *= p_scale.x;
			y *= p_scale.y;
			z *= p_scale.z;
		}

		public static Vector3 Normalize(Vector3 p_v)
		{
			float l_mag = p_v.magnitude;
			return l_mag > kEpsilon ? p_v / l_mag : zero;
		}

		public static Vector3 Scale(Vector3 p_a, Vector3 p_b)
		{
			return new Vector3(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z);
		}

		public static float Dot(Vector3 p_a, Vector3 p_b)
		{
			return p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z;
		}

		public static Vector3 Cross(Vector3 p_a, Vector3 p_b)
		{
			return new Vector3(p_a.y * p_b.z - p_a.z * p_b.y, p_a.z * p_b.x - p_a.x * p_b.z, p_a.x * p_b.y - p_a.y * p_b.x);
		}

		public static float Magnitude(Vector3 p_v) { return p_v.magnitude; }
		public static float Distance(Vector3 p_a, Vector3 p_b) { return (p_a - p_b).magnitude; }

		public static Vector3 Lerp(Vector3 p_a, Vector3 p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			return new Vector3(p_a.x + (p_b.x - p_a.x) * p_t, p_a.y + (p_b.y - p_a.y) * p_t, p_a.z + (p_b.z - p_a.z) * p_t);
		}

		public static Vector3 Min(Vector3 p_a, Vector3 p_b)
		{
			return new Vector3(Mathf.Min(p_a.x, p_b.x), Mathf.Min(p_a.y, p_b.y), Mathf.Min(p_a.z, p_b.z));
		}

		public static Vector3 Max(Vector3 p_a, Vector3 p_b)
		{
			return new Vector3(Mathf.Max(p_a.x, p_b.x), Mathf.Max(p_a.y, p_b.y), Mathf.Max(p_a.z, p_b.z));
		}

		// degrees, 0..180
		public static float Angle(Vector3 p_from, Vector3 p_to)
		{
			return Mathf.Acos(Mathf.Clamp(Dot(p_from.normalized, p_to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 operator +(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z); }
		public static Vector3 operator -(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z); }
		public static Vector3 operator -(Vector3 p_a) { return new Vector3(-p_a.x, -p_a.y, -p_a.z); }
		public static Vector3 operator *(Vector3 p_a, float p_d) { return new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d); }
		public static Vector3 operator *(float p_d, Vector3 p_a) { return new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d); }
		public static Vector3 operator /(Vector3 p_a, float p_d) { return new Vector3(p_a.x / p_d, p_a.y / p_d, p_a.z / p_d); }

		public static bool operator ==(Vector3 p_a, Vector3 p_b)
		{
			return (p_a - p_b).sqrMagnitude < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 p_a, Vector3 p_b)
		{
			return !(p_a == p_b);
		}

		public override bool Equals(object p_other)
		{
			return p_other is Vector3 l_v && x.Equals(l_v.x) && y.Equals(l_v.y) && z.Equals(l_v.z);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}
