/*
 * Draws an editor preview of a cubic curve between two scene objects as gizmos. Each OnDrawGizmos
 * call reads the endpoint positions and derives the two handles as offsets from their endpoints.
 * It rebuilds the cached Bezier only when one of its four control values has changed. It then
 * samples the curve from t = 0 upward, drawing segments whose color blends from m_startColor to
 * m_endColor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BezierRender : MonoBehaviour
{
	public GameObject m_targetA;
	public GameObject m_targetAh;
	public GameObject m_targetB;
	public GameObject m_targetBh;

	public GameObject m_targetC;

	Vector3 m_pointA;
	Vector3 m_pointB;

	Vector3 m_pointAh;
	Vector3 m_pointBh;

	Vector3 m_pointC;

	public float m_roundness = 1;


	public float m_step = 0.01f;
	private float m_minStep = 0.001f;

	public float m_minDist;

	public Color m_startColor = Color.green;
	public Color m_endColor = Color.red;

	Bezier myBezier;
	private void UpdateBezier () {

		myBezier = new Bezier (m_pointA, m_pointAh, m_pointBh, m_pointB);

	}

	void OnDrawGizmos()
	{

		m_roundness = Mathf.Max(m_roundness, 0.001f);

		if (m_targetAh == null)
			return;

		if (m_targetA == null || m_targetB == null || m_targetAh == null || m_targetBh == null)
			return;

		m_pointA = m_targetA.transform.position;

		m_pointB = m_targetB.transform.position;

		if (m_targetC != null)
		{
			// With a C target, each handle points from its endpoint toward C with length
			// m_roundness, and the handle objects' positions are not read.
			m_pointAh = (m_targetC.transform.position - m_pointA).normalized * m_roundness;
			m_pointBh = (m_targetC.transform.position - m_pointB).normalized * m_roundness;
		}
		else
		{
			m_pointAh = m_targetAh.transform.position - m_pointA;
			m_pointBh = m_targetBh.transform.position - m_pointB;
		}

		if (myBezier == null || myBezier.p0 != m_pointA || myBezier.p3 !=m_pointB || myBezier.p1 != m_pointAh || myBezier.p2 != m_pointBh)
			UpdateBezier ();

		Vector3 lastPoint = m_pointA;
		// The m_minStep floor keeps t advancing, so the sampling loop always ends.
		float step = Mathf.Max (m_step, m_minStep);
		float ballScale = 1;
		if (step > 0.5f)
		{
			ballScale += (step - 0.5f) * 2;
		}

		Vector3 newPoint;
		float minDistSquared = m_minDist*m_minDist;

		Gizmos.color = m_startColor;
		Gizmos.DrawSphere(m_pointA, .5f);

		Gizmos.DrawLine(m_pointA, m_pointA+m_pointAh);

		// The loop condition stops before t reaches 1, so the closing segment to the end point is
		// drawn after the loop.
		for(float t = 0; t < 1f; t += step)
		{
			t = Mathf.Min(t, 1f);
			newPoint = myBezier.GetPointAtTime(t);

			if (m_minDist > 0)
			{
				// A skipped sample leaves lastPoint unchanged, so the next drawn segment starts
				// from the last point actually drawn.
				if ((newPoint - lastPoint).sqrMagnitude < minDistSquared)
				{
					continue;
				}
			}

			Gizmos.color = Color.Lerp(m_startColor, m_endColor, t);
			Gizmos.DrawLine(lastPoint, newPoint);

			Gizmos.color = new Color(Gizmos.color.r,Gizmos.color.g,Gizmos.color.b, Gizmos.color.a * .4f);
			Gizmos.DrawSphere(newPoint, .1f);

			lastPoint = newPoint;
		}

		newPoint = myBezier.GetPointAtTime (1);

		Gizmos.color = Color.Lerp(m_startColor, m_endColor, 1);
		Gizmos.DrawLine(lastPoint, newPoint);
		Gizmos.DrawSphere(m_pointB, .5f);

		Gizmos.DrawLine(m_pointB, m_pointB+m_pointBh);

	}
}
