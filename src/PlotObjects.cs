/*
 * When m_doIt is ticked, Generate builds a flat ribbon mesh along the closed loop through
 * m_points, assigns it to this object's MeshFilter and copies the points into any LineRenderer.
 * Each edge becomes a quad that reaches m_thickness to either side, across the direction
 * perpendicular to both the edge and the main camera's forward. Neighbouring quads are then mitred
 * by moving their shared corners to line intersections, and the UVs are recomputed so the texture
 * runs on with one repeat every m_stretch units. Generate_Old instead places copies of
 * m_sourceObject every m_spacing along the loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlotObjects : MonoBehaviour 
{
	public GameObject m_sourceObject;
	public List<GameObject> m_points;
	public List<GameObject> m_createdObjects;
	public float m_spacing;

	public float m_stretch = 1.0f;
	public float m_thickness = 1.0f;

	public bool m_doIt;
	
	private Mesh m_newMesh;

	/// <summary>
	/// Projects P onto line AB as A + t·AB: with A=(0,0,0), B=(2,0,0) and P=(3,1,0), t=6/4=1.5,
	/// which is clamped to 1 when segmentClamp is set, giving B.
	/// </summary>
	Vector3 GetClosetPoint(Vector3 A, Vector3 B, Vector3 P, bool segmentClamp)
	{
		Vector3 AP = P-A;       //Vector from A to P   
		Vector3 AB = B-A;       //Vector from A to B  
		
		float magnitudeAB = AB.x*AB.x + AB.y*AB.y + AB.z*AB.z;     //Magnitude of AB vector (it's length squared)     
		float ABAPproduct = AP.x*AB.x + AP.y*AB.y + AP.z*AB.z;    //The DOT product of a_to_p and a_to_b     
		float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  
		
		if(segmentClamp)
		{
			if (distance < 0)     //Check if P projection is over vectorAB     
			{  
				distance = 0;
			}
			else if (distance > 1.0f)  
			{  
				distance = 1.0f;
			}
		}
		
		Vector3 closestPoint = A + AB * distance;
		
		return closestPoint;
	}
	
	public static bool CalculateLineLineIntersection(Vector3 line1Point1, Vector3 line1Point2, 
	                                                 Vector3 line2Point1, Vector3 line2Point2, 
	                                                 out Vector3 resultSegmentPoint1, out Vector3 resultSegmentPoint2)
	{
		resultSegmentPoint1 = Vector3.zero;
		resultSegmentPoint2 = Vector3.zero;
		
		Vector3 p1 = line1Point1;
		Vector3 p2 = line1Point2;
		Vector3 p3 = line2Point1;
		Vector3 p4 = line2Point2;
		Vector3 p13 = p1 - p3;
		Vector3 p43 = p4 - p3;
		
		// A line given by two equal points has no direction.
		if (p43.sqrMagnitude < float.Epsilon)
		{
			return false;
		}
		Vector3 p21 = p2 - p1;
		if (p21.sqrMagnitude < float.Epsilon)
		{
			return false;
		}
		
		// Dot products are taken in double to limit rounding in the near-cancelling denominator
		// below.
		double d1343 = p13.x * (double)p43.x + p13.y * (double)p43.y + p13.z * (double)p43.z;
		double d4321 = p43.x * (double)p21.x + p43.y * (double)p21.y + p43.z * (double)p21.z;
		double d1321 = p13.x * (double)p21.x + p13.y * (double)p21.y + p13.z * (double)p21.z;
		double d4343 = p43.x * (double)p43.x + p43.y * (double)p43.y + p43.z * (double)p43.z;
		double d2121 = p21.x * (double)p21.x + p21.y * (double)p21.y + p21.z * (double)p21.z;
		
		// The denominator is |p21|^2 |p43|^2 sin^2 of the angle between the lines; parallel or nearly
		// parallel lines (within rounding) have no reliable closest pair, so false is returned with
		// both outputs at zero.
		double denom = d2121 * d4343 - d4321 * d4321;
		if (denom <= d2121 * d4343 * 1e-6)
		{
			return false;
		}
		double numer = d1343 * d4321 - d1321 * d4343;
		
		double mua = numer / denom;
		double mub = (d1343 + d4321 * (mua)) / d4343;
		
		resultSegmentPoint1.x = (float)(p1.x + mua * p21.x);
		resultSegmentPoint1.y = (float)(p1.y + mua * p21.y);
		resultSegmentPoint1.z = (float)(p1.z + mua * p21.z);
		resultSegmentPoint2.x = (float)(p3.x + mub * p43.x);
		resultSegmentPoint2.y = (float)(p3.y + mub * p43.y);
		resultSegmentPoint2.z = (float)(p3.z + mub * p43.z);
		
		return true;
	}
	
	void Generate()
	{
		m_newMesh = new Mesh();
		
		int pointCount = m_points.Count;
		List<Vector3> verts = new List<Vector3>();
		List<Vector3> sourceVerts = new List<Vector3>();
		Vector3[] norms = new Vector3[pointCount * 4];
		List<Vector2> uvs = new List<Vector2>();
		List<int> tris = new List<int>();
		List<Vector3> outwards = new List<Vector3>();
		
		float uvU = 0;
		
		for(int i = 0; i < pointCount; ++i)
		{
			int secondIndex = i + 1;
			// The last point wraps to the first, so n points give n edges and a closed loop.
			if(i == pointCount - 1)
			{
				secondIndex = 0;
			}
			
			Vector3 A = m_points[i].transform.position;
			Vector3 B = m_points[secondIndex].transform.position;
	 
			// Determine direction	
			Vector3 toCamera = Vector3.Cross(Camera.mainCamera.transform.forward, B - A).normalized;
			outwards.Add(toCamera);
			
			// Deactivated markers keep their transforms, which the later loops still read.
			m_points[i].active = false;
		}
		
		LineRenderer lr = GetComponent<LineRenderer>();
		if (lr != null)
		{
			lr.SetVertexCount(pointCount);
			for(int i = 0; i < pointCount; ++i)
			{
				lr.SetPosition(i, m_points[i].transform.position);
			}
		}
		
		for(int i = 0; i < pointCount; ++i)
		{
			int secondIndex = i + 1;
			if(secondIndex == pointCount)
			{
				secondIndex = 0;
			}
			
			Vector3 A = m_points[i].transform.position;
			Vector3 B = m_points[secondIndex].transform.position;
			
			Vector3 line = B - A;
			float lineLength = line.magnitude;
			
			// Edge i owns vertices 4i to 4i+3: 00 and 10 lie on the minus side at A and B, 01 and
			// 11 on the plus side; with thickness 1 and outwards (0,1,0), vert00 is A-(0,1,0).
			Vector3 vert00 = A + (outwards[i] * -m_thickness);
			Vector3 vert01 = A + (outwards[i] * m_thickness);
			
			Vector3 vert10 = B + (outwards[i] * -m_thickness);
			Vector3 vert11 = B + (outwards[i] * m_thickness);
			
			verts.Add(vert00);
			verts.Add(vert01);
			verts.Add(vert10);
			verts.Add(vert11);

			// First UVs: U is the running edge length over m_stretch, and V is 0 or 1 across the
			// width.
			uvs.Add(new Vector2(uvU / m_stretch, 0));
			uvs.Add(new Vector2(uvU / m_stretch, 1));
			uvs.Add(new Vector2((uvU + lineLength) / m_stretch, 0));
			uvs.Add(new Vector2((uvU + lineLength) / m_stretch, 1));

			uvU += lineLength;
			
			int vertIndicator = (i * 4);
			int i00 = vertIndicator + 0;
			int i01 = vertIndicator + 1;
			int i10 = vertIndicator + 2;
			int i11 = vertIndicator + 3;
			
			tris.Add(i00);
			tris.Add(i01);
			tris.Add(i10);
			tris.Add(i01);
			tris.Add(i11);
			tris.Add(i10);
		}
		
		// Keeps the unmitred positions, which the UV pass measures against.
		sourceVerts = new List<Vector3>(verts);
		
		// fix up corners
		for(int i = 0; i < pointCount; ++i)
		{
			Vector3 v00 = verts[(i * 4) + 0];
			Vector3 v01 = verts[(i * 4) + 1];
			Vector3 v10 = verts[(i * 4) + 2];
			Vector3 v11 = verts[(i * 4) + 3];
			
			int secondIndex = i + 1;
			if(i == pointCount - 1)
			{
				secondIndex = 0;
			}
					
			// The next quad's corners are taken with ends swapped, so each line pair runs along
			// the same side of the ribbon: minus side with minus side, plus with plus.
			Vector3 ov00 = verts[(secondIndex * 4) + 2];
			Vector3 ov01 = verts[(secondIndex * 4) + 3];
			Vector3 ov10 = verts[(secondIndex * 4) + 0];
			Vector3 ov11 = verts[(secondIndex * 4) + 1];

			Vector3 result00;
			Vector3 result01;
			// Parallel neighbouring edges (collinear points, or a loop of two) have no mitre point,
			// so their unmitred ends are kept.
			if (!CalculateLineLineIntersection(v00, v10, ov00, ov10, out result00, out result01))
				continue;
			// The midpoint of the two closest points, which coincide for coplanar lines; it
			// becomes both this quad's end corner and the next quad's start corner.
			Vector3 result0 = (result00 + result01) / 2.0f;
			
			verts[(i * 4) + 2] = result0;
			verts[(secondIndex * 4) + 0] = result0;
			
			Vector3 result10;
			Vector3 result11;
			if (!CalculateLineLineIntersection(v01, v11, ov01, ov11, out result10, out result11))
				continue;
			Vector3 result1 = (result10 + result11) / 2.0f;
			
			verts[(i * 4) + 3] = result1;
			verts[(secondIndex * 4) + 1] = result1;
		}

		uvU = 0;

		for(int i = 0; i < pointCount; ++i)
		{
			int secondIndex = i + 1;
			if(secondIndex == pointCount)
			{
				secondIndex = 0;
			}
			
			Vector3 v00 = verts[(i * 4) + 0];
			Vector3 v10 = verts[(i * 4) + 2];
			Vector3 v01 = verts[(i * 4) + 1];
			Vector3 v11 = verts[(i * 4) + 3];
			
			// ov00p is the unmitred edge length; ov00l and ov10l are negative when a start corner
			// moved outward, and ov00r and ov10r positive when an end corner did. For length 4
			// with the start moved 1 outward, dist is 5, so ov00l = -1.
			float ov00p = Vector3.Distance(sourceVerts[(i * 4) + 2], sourceVerts[(i * 4) + 0]);
			float ov00l = ov00p - Vector3.Distance(sourceVerts[(i * 4) + 2], v00);
			float ov00r = Vector3.Distance(sourceVerts[(i * 4) + 0], v10) - ov00p;

			float ov10l = ov00p - Vector3.Distance(sourceVerts[(i * 4) + 3], v01);
			float ov10r = Vector3.Distance(sourceVerts[(i * 4) + 1], v11) - ov00p;

			// Puts the furthest-back start corner at the running U: with ov00l=-1 and ov10l=0.5,
			// start = uvU + 1/s, so vertex 00 gets uvU and vertex 01 gets uvU + 1.5/s.
			float start = uvU + (Mathf.Max(-ov00l, -ov10l) / m_stretch);
			float end = start + (ov00p / m_stretch);

			uvs[(i * 4) + 0] = new Vector2(start + (ov00l / m_stretch), 0);
			uvs[(i * 4) + 1] = new Vector2(start + (ov10l / m_stretch), 1);
			uvs[(i * 4) + 2] = new Vector2(end + (ov00r / m_stretch), 0);
			uvs[(i * 4) + 3] = new Vector2(end + (ov10r / m_stretch), 1);
			
			// The next edge continues from the larger end U, so the texture never runs backwards
			// across a joint.
			uvU = Mathf.Max(end + (ov00r / m_stretch), end + (ov10r / m_stretch));
		}
		
		m_newMesh.vertices = verts.ToArray();
		m_newMesh.normals = norms;
		m_newMesh.uv = uvs.ToArray();
		m_newMesh.triangles = tris.ToArray();
		
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf != null)
		{
			mf.sharedMesh = m_newMesh;
		}
	}
	
	void Generate_Old()
	{
		if (m_createdObjects != null)
		{
			foreach(GameObject go in m_createdObjects)
			{
				DestroyImmediate(go);
			}
		}
		m_createdObjects = new List<GameObject>();
		
		float lastOffset = 0;
		
		for(int i = 0; i < m_points.Count; ++i)
		{
			int secondIndex = i + 1;
			if(secondIndex == m_points.Count)
			{
				secondIndex = 0;
			}
			
			// Spacing carries over the corners: for magnitude 5 and spacing 2, copies go at 0, 2
			// and 4, and lastOffset becomes 2-(5-4)=1, so the next edge starts 1 unit in.
			Vector3 vector = m_points[secondIndex].transform.position - m_points[i].transform.position;
			Vector3 direction = vector.normalized;
			float magnitude = vector.magnitude;
			
			float currentOffset = lastOffset;
			
			while(currentOffset < magnitude)
			{
				Vector3 pos = m_points[i].transform.position + (direction * currentOffset);
				GameObject go = (GameObject)Instantiate(m_sourceObject, pos, Quaternion.identity);
				go.transform.LookAt(m_points[secondIndex].transform.position, Vector3.back);
				
				m_createdObjects.Add(go);
				
				lastOffset = m_spacing - (magnitude - currentOffset);
				
				currentOffset += m_spacing;
			}
		}
	}

	void Update () 
	{
		// Rebuilds once per tick, since the flag is cleared right after.
		if (m_doIt)
			Generate();
		m_doIt = false;
	}
}
