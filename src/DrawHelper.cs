using UnityEngine;

/// <summary>
/// Debug shapes drawn with debug lines.
/// </summary>
public static class DrawHelper
{
	public static void DrawCube(Vector3 p_center, float p_size, Color p_color)
	{
		DrawCube(p_center, new Vector3(p_size, p_size, p_size), p_color, 0f);
	}

	/// <summary>
	/// The twelve edges of an axis-aligned box of the given full size.
	/// </summary>
	public static void DrawCube(Vector3 p_center, Vector3 p_size, Color p_color, float p_duration)
	{
		Vector3 l_half = p_size / 2f;
		Vector3[] l_corners = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			// Bits 0, 1 and 2 of i pick the sign on x, y and z.
			l_corners[i] = p_center + new Vector3(
				(i & 1) == 0 ? -l_half.x : l_half.x,
				(i & 2) == 0 ? -l_half.y : l_half.y,
				(i & 4) == 0 ? -l_half.z : l_half.z);
		}
		for (int i = 0; i < 8; i++)
		{
			for (int l_bit = 1; l_bit < 8; l_bit <<= 1)
			{
				// Each edge joins two corners one bit apart, drawn once from the lower one.
				if ((i & l_bit) == 0)
				{
					GlobalDebug.DrawLine(l_corners[i], l_corners[i | l_bit], p_color, p_duration);
				}
			}
		}
	}
}
