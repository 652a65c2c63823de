/*
 * Overlap result whose Min reads float.MaxValue until set, so any first depth wins.
 */
using UnityEngine;


public struct OBB2DOverlap
{
	const float minDefault = float.MaxValue;

	float min;
	public Vector2 axisNormalized;
	public OBB2D sourceOBB2D;

	bool minSet;

	public float Min
	{
		get { return minSet ? min : minDefault; }
		set 
		{
			min = value;
			minSet = true;
		}
	}
}
