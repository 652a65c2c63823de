using UnityEngine;

/// <summary>
/// A cubic Bezier curve from p0 to p3. The handles p1 and p2 are kept as given: offsets from p0
/// and p3, as BezierRender passes them.
/// </summary>
[System.Serializable]
public class Bezier
{
	public Vector3 p0;
	public Vector3 p1;
	public Vector3 p2;
	public Vector3 p3;

	public Bezier(Vector3 p_start, Vector3 p_startHandle, Vector3 p_endHandle, Vector3 p_end)
	{
		p0 = p_start;
		p1 = p_startHandle;
		p2 = p_endHandle;
		p3 = p_end;
	}

	/// <summary>
	/// The point at p_t from 0 (p0) to 1 (p3).
	/// </summary>
	public Vector3 GetPointAtTime(float p_t)
	{
		float u = 1.0f - p_t;
		Vector3 c1 = p0 + p1;
		Vector3 c2 = p3 + p2;

		return (u * u * u) * p0 + (3.0f * u * u * p_t) * c1 + (3.0f * u * p_t * p_t) * c2 + (p_t * p_t * p_t) * p3;
	}
}
