/*
 * Static wrappers that pass logging and debug-line drawing straight through to UnityEngine.Debug,
 * with their arguments unchanged.
 */
using UnityEngine;

/// <summary>
/// The game's log and debug lines, passed on to UnityEngine.Debug.
/// </summary>
public static class GlobalDebug
{
	public static void Log(object p_message)
	{
		Debug.Log(p_message);
	}

	public static void LogWarning(object p_message)
	{
		Debug.LogWarning(p_message);
	}

	public static void LogError(object p_message)
	{
		Debug.LogError(p_message);
	}

	/// <summary>
	/// Without a duration, the line is shown for a single frame.
	/// </summary>
	public static void DrawLine(Vector3 p_start, Vector3 p_end, Color p_color)
	{
		Debug.DrawLine(p_start, p_end, p_color);
	}

	public static void DrawLine(Vector3 p_start, Vector3 p_end, Color p_color, float p_duration)
	{
		Debug.DrawLine(p_start, p_end, p_color, p_duration);
	}

	public static void DrawRay(Vector3 p_start, Vector3 p_dir, Color p_color, float p_duration)
	{
		Debug.DrawRay(p_start, p_dir, p_color, p_duration);
	}
}
