// Stand-in for UnityEngine.Quaternion (Unity 3.5/4.x API): rotations in degrees, Euler order z, x, then y.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float p_x, float p_y, float p_z, float p_w)
		{
			x = p_x;
			y = p_y;
			z = p_z;
			w = p_w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static float Dot(Quaternion p_a, Quaternion p_b)
		{
			return p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z + p_a.w * p_b.w;
		}

		public static Quaternion AngleAxis(float p_angle, Vector3 p_axis)
		{
			Vector3 l_n = p_axis.normalized;
			float l_h = p_angle * Mathf.Deg2Rad * 0.5f;
			float l_s = Mathf.Sin(l_h);
			return new Quaternion(l_n.x * l_s, l_n.y * l_s, l_n.z * l_s, Mathf.Cos(l_h));
		}

		public static Quaternion Euler(float p_x, float p_y, float p_z)
		{
			return AngleAxis(p_y, Vector3.up) * AngleAxis(p_x, Vector3.right) * AngleAxis(p_z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 p_euler)
		{
			return Euler(p_euler.x, p_euler.y, p_euler.z);
		}

		// angles in [0, 360) that Euler turns back into this rotation
		public Vector3 eulerAngles
		{
			get
			{
				Quaternion l_q = Normalize(this);
				double l_x = l_q.x, l_y = l_q.y, l_z = l_q.z, l_w = l_q.w;
				double l_m12 = 2.0 * (l_y * l_z - l_w * l_x);
				double l_ex, l_ey, l_ez;
				if (Math.Abs(l_m12) < 0.9999999)
				{
					l_ex = Math.Asin(-l_m12);
					l_ey = Math.Atan2(2.0 * (l_x * l_z + l_w * l_y), 1.0 - 2.0 * (l_x * l_x + l_y * l_y));
					l_ez = Math.Atan2(2.0 * (l_x * l_y + l_w * l_z), 1.0 - 2.0 * (l_x * l_x + l_z * l_z));
				}
				else
				{
					// looking straight up or down: the turn about z is folded into y
					l_ex = l_m12 < 0.0 ? Math.PI * 0.5 : -Math.PI * 0.5;
					l_ey = Math.Atan2(-2.0 * (l_x * l_z - l_w * l_y), 1.0 - 2.0 * (l_y * l_y + l_z * l_z));
					l_ez = 0.0;
				}
				return new Vector3(Wrap((float)(l_ex * 180.0 / Math.PI)), Wrap((float)(l_ey * 180.0 / Math.PI)), Wrap((float)(l_ez * 180.0 / Math.PI)));
			}
			set
			{
				this = Euler(value);
			}
		}

		static float Wrap(float p_deg)
		{
			p_deg %= 360f;
			if (p_deg < 0f) p_deg += 360f;
			return p_deg >= 360f ? 0f : p_deg;
		}

		static Quaternion Normalize(Quaternion p_q)
		{
			float l_mag = Mathf.Sqrt(Dot(p_q, p_q));
			if (l_mag < Mathf.Epsilon) return identity;
			return new Quaternion(p_q.x / l_mag, p_q.y / l_mag, p_q.z / l_mag, p_q.w / l_mag);
		}

		public static Quaternion Inverse(Quaternion p_q)
		{
			float l_d = Dot(p_q, p_q);
			return new Quaternion(-p_q.x / l_d, -p_q.y / l_d, -p_q.z / l_d, p_q.w / l_d);
		}

		// rotation whose z axis looks along p_forward and whose y axis is as close to p_up as it can be
		public static Quaternion LookRotation(Vector3 p_forward, Vector3 p_up)
		{
			Vector3 l_z = p_forward.normalized;
			// A zero forward vector gives identity here without any message; Unity also returns
			// identity, but it logs that the viewing vector is zero.
			if (l_z == Vector3.zero) return identity;
			Vector3 l_x = Vector3.Cross(p_up, l_z);
			if (l_x.sqrMagnitude < 1E-10f) l_x = Vector3.Cross(Math.Abs(l_z.z) < 0.9f ? Vector3.forward : Vector3.up, l_z);
			l_x.Normalize();
			Vector3 l_y = Vector3.Cross(l_z, l_x);
			return FromAxes(l_x, l_y, l_z);
		}

		public static Quaternion LookRotation(Vector3 p_forward)
		{
			return LookRotation(p_forward, Vector3.up);
		}

		// rotation from an orthonormal basis (the columns of its matrix)
		internal static Quaternion FromAxes(Vector3 p_x, Vector3 p_y, Vector3 p_z)
		{
			float l_trace = p_x.x + p_y.y + p_z.z;
			Quaternion l_q;
			if (l_trace > 0f)
			{
				float l_s = Mathf.Sqrt(l_trace + 1f) * 2f;
				l_q = new Quaternion((p_y.z - p_z.y) / l_s, (p_z.x - p_x.z) / l_s, (p_x.y - p_y.x) / l_s, 0.25f * l_s);
			}
			else if (p_x.x > p_y.y && p_x.x > p_z.z)
			{
				float l_s = Mathf.Sqrt(1f + p_x.x - p_y.y - p_z.z) * 2f;
				l_q = new Quaternion(0.25f * l_s, (p_y.x + p_x.y) / l_s, (p_z.x + p_x.z) / l_s, (p_y.z - p_z.y) / l_s);
			}
			else if (p_y.y > p_z.z)
			{
				float l_s = Mathf.Sqrt(1f + p_y.y - p_x.x - p_z.z) * 2f;
				l_q = new Quaternion((p_y.x + p_x.y) / l_s, 0.25f * l_s, (p_z.y + p_y.z) / l_s, (p_z.x - p_x.z) / l_s);
			}
			else
			{
				float l_s = Mathf.Sqrt(1f + p_z.z - p_x.x - p_y.y) * 2f;
				l_q = new Quaternion((p_z.x + p_x.z) / l_s, (p_z.y + p_y.z) / l_s, 0.25f * l_s, (p_x.y - p_y.x) / l_s);
			}
			return Normalize(l_q);
		}

		// degrees between two rotations
		public static float Angle(Quaternion p_a, Quaternion p_b)
		{
			float l_dot = Math.Min(Math.Abs(Dot(p_a, p_b)), 1f);
			return l_dot > 0.999999f ? 0f : Mathf.Acos(l_dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Lerp(Quaternion p_a, Quaternion p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			float l_sign = Dot(p_a, p_b) < 0f ? -1f : 1f;
			return Normalize(new Quaternion(p_a.x + (l_sign * p_b.x - p_a.x) * p_t, p_a.y + (l_sign * p_b.y - p_a.y) * p_t,
				p_a.z + (l_sign * p_b.z - p_a.z) * p_t, p_a.w + (l_sign * p_b.w - p_a.w) * p_t));
		}

		static Quaternion SlerpUnclamped(Quaternion p_a, Quaternion p_b, float p_t)
		{
			float l_dot = Dot(p_a, p_b);
			if (l_dot < 0f)
			{
				l_dot = -l_dot;
				p_b = new Quaternion(-p_b.x, -p_b.y, -p_b.z, -p_b.w);
			}
			if (l_dot > 0.9995f) return Lerp(p_a, p_b, p_t);
			float l_theta = (float)Math.Acos(l_dot);
			float l_sin = (float)Math.Sin(l_theta);
			float l_wa = (float)Math.Sin((1f - p_t) * l_theta) / l_sin;
			float l_wb = (float)Math.Sin(p_t * l_theta) / l_sin;
			return Normalize(new Quaternion(p_a.x * l_wa + p_b.x * l_wb, p_a.y * l_wa + p_b.y * l_wb, p_a.z * l_wa + p_b.z * l_wb, p_a.w * l_wa + p_b.w * l_wb));
		}

		public static Quaternion RotateTowards(Quaternion p_from, Quaternion p_to, float p_maxDegreesDelta)
		{
			float l_angle = Angle(p_from, p_to);
			if (l_angle == 0f) return p_to;
			return SlerpUnclamped(p_from, p_to, Math.Min(1f, p_maxDegreesDelta / l_angle));
		}

		public static Quaternion operator *(Quaternion p_a, Quaternion p_b)
		{
			return new Quaternion(
				p_a.w * p_b.x + p_a.x * p_b.w + p_a.y * p_b.z - p_a.z * p_b.y,
				p_a.w * p_b.y + p_a.y * p_b.w + p_a.z * p_b.x - p_a.x * p_b.z,
				p_a.w * p_b.z + p_a.z * p_b.w + p_a.x * p_b.y - p_a.y * p_b.x,
				p_a.w * p_b.w - p_a.x * p_b.x - p_a.y * p_b.y - p_a.z * p_b.z);
		}

		public static Vector3 operator *(Quaternion p_q, Vector3 p_v)
		{
			// v + 2w(u x v) + 2 u x (u x v), with u the vector part
			Vector3 l_u = new Vector3(p_q.x, p_q.y, p_q.z);
			Vector3 l_t = Vector3.Cross(l_u, p_v) * 2f;
			return p_v + l_t * p_q.w + Vector3.Cross(l_u, l_t);
		}

		public static bool operator ==(Quaternion p_a, Quaternion p_b)
		{
			return Dot(p_a, p_b) > 0.999999f;
		}

		public static bool operator !=(Quaternion p_a, Quaternion p_b)
		{
			return !(p_a == p_b);
		}

		public override bool Equals(object p_other)
		{
			return p_other is Quaternion l_q && x.Equals(l_q.x) && y.Equals(l_q.y) && z.Equals(l_q.z) && w.Equals(l_q.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2 ^ w.GetHashCode() >> 1;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
