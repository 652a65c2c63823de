using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class IPathNodeExtensions
{
	/// <summary>
	/// Sums straight-line distances between consecutive nodes. Null or a single node gives 0.
	/// (0,0,0), (3,4,0), (3,4,2) gives 5 + 2 = 7.
	/// </summary>
	public static float GetLength<T>(this IEnumerable<T> in_nodes)
        where T : IPathNode<T>
	{
		float length = 0f;
		
		if(in_nodes == null)
			return length;
		
		IEnumerator enumerator = in_nodes.GetEnumerator();
		IPathNode<T> lastNode = null;
		
		while(enumerator.MoveNext())
		{
			IPathNode<T> node = (IPathNode<T>) enumerator.Current;
			
			if(lastNode != null)
			{
				length += Vector3.Magnitude(node.Position - lastNode.Position);
			}
			
			lastNode = node;
		}
		
		return length;
	}
	
	public static float GetSqrLength<T>(this IEnumerable<T> in_nodes)
        where T : IPathNode<T>
	{
		// The square of the total length, so that example gives 49.
		float length = in_nodes.GetLength();
		return length*length;
	}
}


public static class IPositionExtensions
{
	public static List<Vector3> GetPositions<T>(this IEnumerable<T> p_posArray)
        where T : IPosition
    {
        // Null input returns null, and empty input returns an empty list.
        if(p_posArray == null)
            return null;

        IEnumerator enumerator = p_posArray.GetEnumerator();
        var points = new List<Vector3>();

        while(enumerator.MoveNext())
            points.Add(((IPosition)enumerator.Current).Position);

        return points;        
    }
}


public static class Vector3Extensions
{
	/// <summary>
	/// The average of the points; null or none gives Vector3.zero.
	/// </summary>
	public static Vector3 GetAverage(this List<Vector3> p_points)
	{
		Vector3 l_total = Vector3.zero;
		if (p_points == null || p_points.Count == 0)
			return l_total;

		foreach (Vector3 l_point in p_points)
			l_total += l_point;

		return l_total / p_points.Count;
	}

	/// <summary>
	/// A copy sorted by angle around the points' average, seen from above (x and z).
	/// </summary>
	public static List<Vector3> OrderVerts(this List<Vector3> p_points)
	{
		if (p_points == null)
			return null;

		Vector3 l_center = p_points.GetAverage();
		List<Vector3> l_sorted = new List<Vector3>(p_points);
		l_sorted.Sort(delegate(Vector3 p_a, Vector3 p_b)
		{
			return Mathf.Atan2(p_a.z - l_center.z, p_a.x - l_center.x).CompareTo(
				Mathf.Atan2(p_b.z - l_center.z, p_b.x - l_center.x));
		});
		return l_sorted;
	}

	/// <summary>
	/// The convex boundary of the points seen along p_normal, ordered around it, with points inside
	/// or on a straight edge dropped. Fewer than three points come back as they are.
	/// </summary>
	public static List<Vector3> GetBoundryPoints(this List<Vector3> p_points, Vector3 p_normal)
	{
		if (p_points == null || p_points.Count < 3)
			return p_points == null ? null : new List<Vector3>(p_points);

		// Two axes across the normal; for Vector3.up they are x and -z.
		Vector3 l_u = Vector3.Cross(p_normal, Vector3.forward);
		if (l_u.sqrMagnitude < 0.0001f)
			l_u = Vector3.Cross(p_normal, Vector3.right);
		Vector3 l_v = Vector3.Cross(p_normal, l_u);

		List<Vector3> l_sorted = new List<Vector3>(p_points);
		l_sorted.Sort(delegate(Vector3 p_a, Vector3 p_b)
		{
			int l_result = Vector3.Dot(p_a, l_u).CompareTo(Vector3.Dot(p_b, l_u));
			return l_result != 0 ? l_result : Vector3.Dot(p_a, l_v).CompareTo(Vector3.Dot(p_b, l_v));
		});

		// Monotone chain: the lower run left to right, then the upper run back.
		List<Vector3> l_hull = new List<Vector3>();
		for (int l_pass = 0; l_pass < 2; l_pass++)
		{
			int l_start = l_hull.Count;
			for (int j = 0; j < l_sorted.Count; j++)
			{
				Vector3 l_point = l_sorted[l_pass == 0 ? j : l_sorted.Count - 1 - j];
				while (l_hull.Count >= l_start + 2 &&
					Turn(l_hull[l_hull.Count - 2], l_hull[l_hull.Count - 1], l_point, l_u, l_v) <= 0f)
				{
					l_hull.RemoveAt(l_hull.Count - 1);
				}
				l_hull.Add(l_point);
			}
			// The last point of each run starts the other.
			l_hull.RemoveAt(l_hull.Count - 1);
		}
		return l_hull;
	}

	private static float Turn(Vector3 p_a, Vector3 p_b, Vector3 p_c, Vector3 p_u, Vector3 p_v)
	{
		Vector3 l_ab = p_b - p_a;
		Vector3 l_ac = p_c - p_a;
		return Vector3.Dot(l_ab, p_u) * Vector3.Dot(l_ac, p_v) - Vector3.Dot(l_ab, p_v) * Vector3.Dot(l_ac, p_u);
	}

	/// <summary>
	/// Each component to the nearest multiple of p_factor (FloatFunc.Snap), so a grid of 1 gives
	/// whole numbers that the (int) cast of the node caches keeps as they are.
	/// </summary>
	public static Vector3 Snap(this Vector3 p_vector, float p_factor)
	{
		return new Vector3(
			FloatFunc.Snap(p_vector.x, p_factor),
			FloatFunc.Snap(p_vector.y, p_factor),
			FloatFunc.Snap(p_vector.z, p_factor));
	}
}
