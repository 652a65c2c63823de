using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Test helper for GroupTest: a path through a set of transforms, re-read on each Update.
/// </summary>
public class PathGroup
{
	private Transform[] m_points;
	private List<Vector3> m_positions = new List<Vector3>();

	public PathGroup(Transform[] p_points)
	{
		m_points = p_points;
		Update();
	}

	public void Update()
	{
		m_positions.Clear();

		if(m_points == null)
			return;

		foreach(Transform point in m_points)
		{
			if(point != null)
				m_positions.Add(point.position);
		}
	}
}
