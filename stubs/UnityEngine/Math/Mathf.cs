// Stand-in for UnityEngine.Mathf (Unity 3.5/4.x API): float helpers in degrees and radians.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Infinity = float.PositiveInfinity;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float p_f) { return Math.Abs(p_f); }
		public static float Sin(float p_f) { return (float)Math.Sin(p_f); }
		public static float Cos(float p_f) { return (float)Math.Cos(p_f); }
		public static float Tan(float p_f) { return (float)Math.Tan(p_f); }
		public static float Acos(float p_f) { return (float)Math.Acos(p_f); }
		public static float Atan2(float p_y, float p_x) { return (float)Math.Atan2(p_y, p_x); }
		public static float Sqrt(float p_f) { return (float)Math.Sqrt(p_f); }
		public static float Pow(float p_f, float p_p) { return (float)Math.Pow(p_f, p_p); }
		public static float Exp(float p_f) { return (float)Math.Exp(p_f); }
		public static float Min(float p_a, float p_b) { return p_a < p_b ? p_a : p_b; }
		public static float Max(float p_a, float p_b) { return p_a > p_b ? p_a : p_b; }
		public static int Min(int p_a, int p_b) { return p_a < p_b ? p_a : p_b; }
		public static int Max(int p_a, int p_b) { return p_a > p_b ? p_a : p_b; }

		// halves go to the even number, as Unity documents
		public static float Round(float p_f) { return (float)Math.Round(p_f); }
		public static int RoundToInt(float p_f) { return (int)Math.Round(p_f); }
		public static float Floor(float p_f) { return (float)Math.Floor(p_f); }
		public static int FloorToInt(float p_f) { return (int)Math.Floor(p_f); }
		public static int CeilToInt(float p_f) { return (int)Math.Ceiling(p_f); }

		public static float Clamp(float p_value, float p_min, float p_max)
		{
			return p_value < p_min ? p_min : (p_value > p_max ? p_max : p_value);
		}

		public static int Clamp(int p_value, int p_min, int p_max)
		{
			return p_value < p_min ? p_min : (p_value > p_max ? p_max : p_value);
		}

		public static float Clamp01(float p_value)
		{
			return Clamp(p_value, 0f, 1f);
		}

		public static float Lerp(float p_a, float p_b, float p_t)
		{
			return p_a + (p_b - p_a) * Clamp01(p_t);
		}

		public static float SmoothStep(float p_from, float p_to, float p_t)
		{
			p_t = Clamp01(p_t);
			p_t = -2f * p_t * p_t * p_t + 3f * p_t * p_t;
			return p_to * p_t + p_from * (1f - p_t);
		}

		public static bool Approximately(float p_a, float p_b)
		{
			return Abs(p_b - p_a) < Max(1E-06f * Max(Abs(p_a), Abs(p_b)), Epsilon * 8f);
		}
	}
}
