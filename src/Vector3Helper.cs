using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Vector3 helpers.
/// </summary>
public static class Vector3Helper
{
	/// <summary>
	/// The average of the points; none gives Vector3.zero.
	/// </summary>
	public static Vector3 GetCenter(Vector3[] p_points)
	{
		return new List<Vector3>(p_points).GetAverage();
	}

	/// <summary>
	/// p_count points on rings in the xy plane: each ring p_ringSpacing further out, points
	/// p_stepSpacing apart along a ring, the radius growing by p_drift a point; the variances add
	/// random jitter to the radius and to the step.
	/// </summary>
	public static Vector3[] GetLocations(int p_count, float p_ringSpacing, float p_ringVariance,
		float p_stepSpacing, float p_stepVariance, float p_drift)
	{
		Vector3[] l_locations = new Vector3[p_count];
		float l_radius = p_ringSpacing;
		float l_angle = 0f;
		for (int i = 0; i < p_count; i++)
		{
			float l_r = l_radius + Random.Range(-p_ringVariance, p_ringVariance);
			l_locations[i] = new Vector3(Mathf.Cos(l_angle) * l_r, Mathf.Sin(l_angle) * l_r, 0f);
			// The step is an arc length, so outer rings hold more points.
			l_angle += (p_stepSpacing + Random.Range(-p_stepVariance, p_stepVariance)) / l_radius;
			if (l_angle >= Mathf.PI * 2f)
			{
				l_angle -= Mathf.PI * 2f;
				l_radius += p_ringSpacing;
			}
			l_radius += p_drift;
		}
		return l_locations;
	}
}
