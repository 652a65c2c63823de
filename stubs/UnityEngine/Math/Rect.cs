// Stand-in for UnityEngine.Rect and UnityEngine.Bounds (Unity 3.5/4.x API).
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		float m_x;
		float m_y;
		float m_width;
		float m_height;

		public Rect(float p_left, float p_top, float p_width, float p_height)
		{
			m_x = p_left;
			m_y = p_top;
			m_width = p_width;
			m_height = p_height;
		}

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_width; } set { m_width = value; } }
		public float height { get { return m_height; } set { m_height = value; } }

		// moving an edge keeps the opposite edge where it is
		public float xMin { get { return m_x; } set { float l_max = xMax; m_x = value; m_width = l_max - m_x; } }
		public float yMin { get { return m_y; } set { float l_max = yMax; m_y = value; m_height = l_max - m_y; } }
		public float xMax { get { return m_x + m_width; } set { m_width = value - m_x; } }
		public float yMax { get { return m_y + m_height; } set { m_height = value - m_y; } }

		public bool Contains(Vector2 p_point)
		{
			return p_point.x >= xMin && p_point.x < xMax && p_point.y >= yMin && p_point.y < yMax;
		}

		public static bool operator ==(Rect p_a, Rect p_b)
		{
			return p_a.m_x == p_b.m_x && p_a.m_y == p_b.m_y && p_a.m_width == p_b.m_width && p_a.m_height == p_b.m_height;
		}

		public static bool operator !=(Rect p_a, Rect p_b)
		{
			return !(p_a == p_b);
		}

		public override bool Equals(object p_other)
		{
			return p_other is Rect l_r && this == l_r;
		}

		public override int GetHashCode()
		{
			return m_x.GetHashCode() ^ m_width.GetHashCode() << 2 ^ m_y.GetHashCode() >> 2 ^ m_height.GetHashCode() >> 1;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
		}
	}

	/// <summary>
	/// Unlike Unity's Bounds, this one has no center, size or extents properties and no Contains or
	/// Encapsulate.
	/// </summary>
	public struct Bounds
	{
		Vector3 m_center;
		Vector3 m_extents;

		public Bounds(Vector3 p_center, Vector3 p_size)
		{
			m_center = p_center;
			m_extents = p_size * 0.5f;
		}

		public Vector3 min { get { return m_center - m_extents; } }
		public Vector3 max { get { return m_center + m_extents; } }

		public override string ToString()
		{
			return "Center: " + m_center + ", Extents: " + m_extents;
		}
	}
}
