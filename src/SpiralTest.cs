/*
 * Draws gizmo point layouts for scattering positions. OnDrawGizmos draws the baked layout:
 * BakedRandom fills a disc of radius m_3rdTypeSize with points at least m_3rdTypeMinSpace apart,
 * passes them with their distances from the origin to ArrayFunc.Sort, logs them as source text via
 * PrintBaked and reuses them until m_reset is set. SprialGizmo draws a jittered spiral and
 * RingGizmo draws the rings from Vector3Helper.GetLocations.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SpiralTest : MonoBehaviour 
{
	public float m_minDist;
	public float m_ringSpacing;
	public float m_ringRandomRange;
	
	public float m_randomStep;
	
	public bool m_reset = false;

	private List<Vector3> bakedList;
	public float m_type2RingSpacing = 1.8f;
	public float m_type2Variance = 4.5f;
	public float m_3rdTypeSize = 21.0f;
	public float m_3rdTypeMinSpace = 2.0f;
	public float m_3rdTypeScale = 1.0f;

	
	private void SprialGizmo()
	{
		float lastX = -m_minDist;
		float lastY = -m_minDist;
		Random.seed = 100;
		// The loop value is both spiral radius and angle input: each step adds 0.001 plus a random
		// amount up to m_randomStep, and the fixed seed of 100 makes every redraw the same.
		for(float i = 0; i < 20; i += 0.001f)
		{
			i += Random.Range(0f, m_randomStep);
			float newX = i*Mathf.Cos(i / m_ringSpacing);
			float newY = i*Mathf.Sin(i / m_ringSpacing);
			
			Vector3 newPos = new Vector3(newX, newY, 0);
			Vector3 lastPos = new Vector3(lastX, lastY, 0);
			
			// Points within m_minDist of the last drawn point are skipped; kept points move in or
			// out along their radius by up to half of m_ringRandomRange.
			if (Vector3.Distance(newPos, lastPos) <= m_minDist)
			{
				continue;
			}
			float delt = Random.Range(0f, m_ringRandomRange) - (m_ringRandomRange/2);
			newPos += newPos.normalized * delt;

			Gizmos.color = Color.red;
			Gizmos.DrawSphere(newPos, 1);
			
			lastX = newPos.x;
			lastY = newPos.y;
		}
	}

	private static Vector2 CirclePos(float radius, float angleDegrees)
	{
		float angle = Mathf.Deg2Rad * angleDegrees;
		float x = Mathf.Cos( angle ) * radius;
		float y = Mathf.Sin( angle ) * radius;
		return new Vector2( x, y );
	}

	private void RingGizmo()
	{
		// Non-positive settings are replaced with small positive values before the ring parameters
		// are derived.
		if (m_type2RingSpacing <= 0) 
		{
			m_type2RingSpacing = 0.1f;
		}
		if (m_type2Variance <= 0)
		{
			m_type2Variance = 0.0001f;
		}
		float base_spacing = m_type2RingSpacing;
		float base_variance = m_type2Variance;

		// E.g. the defaults 1.8 and 4.5 give r1 spacing 2.7, r1 variance 0.9, r2 spacing and
		// variance 0.45 and r3 spacing 0.09.
		float r1Spacing = 1.5f * base_spacing;
		float r1Variance = 0.5f * base_spacing;
		float r2Spacing = 0.1f * base_variance;
		float r2Variance = 0.1f * base_variance;
		float r3Spacing = 0.02f * base_variance;
		
		Vector3[] locs = Vector3Helper.GetLocations(100, r1Spacing, r1Variance, r2Spacing, r2Variance, r3Spacing);
		foreach (Vector3 loc in locs)
		{
			Gizmos.DrawSphere( loc, 1f);	
		}

	}


	private void BakedRandom()
	{
		if (bakedList == null || bakedList.Count == 0 || m_reset)
		{
			m_reset = false;
			bakedList = new List<Vector3>();
			bakedList.Add( Vector3.zero );
			int tries = 0;
			// Up to 20000 accepted points are sought after the origin; a rejected candidate
			// decrements i so it does not count, and after a million rejections in all the loop
			// stops with however many were found.
			for(int i = 0; i < 20000; i++)
			{
				Vector2 random2D = Random.insideUnitCircle * m_3rdTypeSize;
				Vector3 random = new Vector3( random2D.x, random2D.y, 0 );

				bool pass = true;
				foreach(Vector3 prevPos in bakedList)
				{
					if (Vector3.Distance(prevPos, random) < m_3rdTypeMinSpace)
					{
						pass = false; 
						break;
					}
				}

				if (tries >= 1000000)
				{
					break;
				}

				if (!pass)
				{
					tries++;
					i--;
					continue;
				}

				bakedList.Add( random );
			}

			List<float> listSizes = new List<float>();
			for(int i = 0; i < bakedList.Count; i++)
			{
				listSizes.Add(Vector3.Distance(Vector3.zero, bakedList[i]));
			}
			ArrayFunc.Sort<float,Vector3>(listSizes, ref bakedList);
			
			GlobalDebug.Log( PrintBaked() );

		}
		Color startColor = Color.green;
		Color endColor = Color.red;
		
		for(int i = 0; i < bakedList.Count; i++)
		{
			// Color fades from green at the first point toward red at the last, e.g. point 50 of
			// 100 gets the half mix.
			Gizmos.color = Color.Lerp(startColor, endColor, (float)i / bakedList.Count);
			Gizmos.DrawSphere( bakedList[i] * m_3rdTypeScale, 0.5f );
		}

	}

	private string PrintBaked()
	{
		// Writes the points as source text for a Vector2 array of nV2 calls with two decimals; the
		// f in the format is literal, so 1.234 prints as 1.23f.
		string msg = "new Vector2["+bakedList.Count+"] {";
		foreach(Vector3 point in bakedList)
		{
			msg += ("nV2("+point.x.ToString("0.00f")+", "+point.y.ToString("0.00f")+"), ");
		}
		msg += ("\n};");
		return msg;
	}
	
    void OnDrawGizmos()
	{
		BakedRandom();
	}
	
}
