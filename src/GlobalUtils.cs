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
