// Stand-in for small Unity types (Unity 3.5/4.x API): SystemInfo, Social, GUILayout, Font, lightmaps, Gizmos, GL.
// Draw calls do nothing; values set are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>
		/// These values are fixed in this stub, unlike Unity, which reports the device it runs on.
		/// </summary>
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return "Stand-in"; } }
	}

	// The platform's achievement service: what is reported is kept (ReportedProgress) and logged.
	public static class Social
	{
		public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

		public static void ReportProgress(string p_achievementID, double p_progress, Action<bool> p_callback)
		{
			ReportedProgress[p_achievementID] = p_progress;
			Debug.Log("[Social] ReportProgress " + p_achievementID + " " + p_progress);
			if (p_callback != null)
			{
				// The callback always gets true and no service is contacted; in Unity the result
				// comes from the platform's service.
				p_callback(true);
			}
		}

		public static void ShowAchievementsUI()
		{
			List<string> l_items = new List<string>();
			foreach (KeyValuePair<string, double> l_pair in ReportedProgress)
			{
				l_items.Add(l_pair.Key + "=" + l_pair.Value);
			}
			Debug.Log("[Social] Achievements: " + (l_items.Count == 0 ? "none" : string.Join(", ", l_items)));
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public static class GUILayout
	{
		public static void Label(string p_text, params GUILayoutOption[] p_options)
		{
		}
	}

	public sealed class Font : Object
	{
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar;
		public Texture2D lightmapNear;
	}

	public static class LightmapSettings
	{
		static LightmapData[] s_lightmaps = new LightmapData[0];

		public static LightmapData[] lightmaps
		{
			get { return s_lightmaps; }
			set { s_lightmaps = value ?? new LightmapData[0]; }
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawCube(Vector3 p_center, Vector3 p_size)
		{
		}

		public static void DrawLine(Vector3 p_from, Vector3 p_to)
		{
		}

		public static void DrawSphere(Vector3 p_center, float p_radius)
		{
		}
	}

	public static class GL
	{
		public const int LINES = 1;

		public static void Begin(int p_mode)
		{
		}

		public static void End()
		{
		}

		public static void Color(Color p_color)
		{
		}

		public static void Vertex(Vector3 p_v)
		{
		}

		public static void Vertex3(float p_x, float p_y, float p_z)
		{
		}

		public static void LoadOrtho()
		{
		}

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}
	}
}
