// Stand-in for UnityEngine.Debug (Unity 3.5/4.x API): the log goes to standard output, one line a call; debug lines draw nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object p_message)
		{
			Write(string.Empty, p_message);
		}

		public static void LogWarning(object p_message)
		{
			Write("Warning: ", p_message);
		}

		public static void LogError(object p_message)
		{
			Write("Error: ", p_message);
		}

		public static void DrawLine(Vector3 p_start, Vector3 p_end, Color p_color)
		{
		}

		public static void DrawLine(Vector3 p_start, Vector3 p_end, Color p_color, float p_duration)
		{
		}

		public static void DrawRay(Vector3 p_start, Vector3 p_dir, Color p_color, float p_duration)
		{
		}

		static void Write(string p_prefix, object p_message)
		{
			string l_text = p_message == null ? "Null" : p_message.ToString();
			// one line a call: line breaks inside a message are written as \n
			l_text = l_text.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
			Console.Out.WriteLine(p_prefix + l_text);
		}
	}
}
