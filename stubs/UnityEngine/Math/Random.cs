// Stand-in for UnityEngine.Random (Unity 3.5/4.x API): one seeded generator for the whole game.
namespace UnityEngine
{
	public static class Random
	{
		static int s_seed = System.Environment.TickCount;
		static System.Random s_random = new System.Random(s_seed);

		public static int seed
		{
			get { return s_seed; }
			set { s_seed = value; s_random = new System.Random(value); }
		}

		// 0 to 1, both included
		public static float value
		{
			get { return (float)(s_random.Next(0, 16777217) / 16777216.0); }
		}

		// the upper bound is included
		public static float Range(float p_min, float p_max)
		{
			return p_min + (p_max - p_min) * value;
		}

		// the upper bound is excluded; an empty range gives p_min
		public static int Range(int p_min, int p_max)
		{
			return p_max > p_min ? s_random.Next(p_min, p_max) : p_min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 l_v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (l_v.sqrMagnitude <= 1f) return l_v;
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 l_v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (l_v.sqrMagnitude <= 1f) return l_v;
				}
			}
		}

		// uniform over all rotations
		public static Quaternion rotation
		{
			get
			{
				float l_u1 = value, l_u2 = value * 2f * Mathf.PI, l_u3 = value * 2f * Mathf.PI;
				float l_a = Mathf.Sqrt(1f - l_u1), l_b = Mathf.Sqrt(l_u1);
				return new Quaternion(l_a * Mathf.Sin(l_u2), l_a * Mathf.Cos(l_u2), l_b * Mathf.Sin(l_u3), l_b * Mathf.Cos(l_u3));
			}
		}
	}
}
