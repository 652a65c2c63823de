/*
 * Records a drawn stroke from GUIHitCheck input and builds it into a ribbon mesh. Each Update
 * reads the input position, stretches x by 1.5, and while m_wasDown is set adds a point once it
 * lies minDist from the last sample; AddPoint keeps one tangent per point, blended with the next
 * segment's. CreateMesh binds the mesh to the MeshFilter, and AppendMesh extrudes the points not
 * yet added into quads 0.05 either side of the stroke. OnPostRender draws the points and tangents
 * as GL lines in orthographic space, undoing the x stretch.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(GUIHitCheck))]
public class ScreenPaintTest : MonoBehaviour {
	private List<Vector3> m_points;
	public GUIHitCheck m_GUIHitCheck;
	private Vector3 m_lastPos;
	public float minDist = 1.0f;

	public Material aMaterial = null;
	public Mesh mesh = null;
	private List<Vector3> verts = new List<Vector3>();
	private List<Vector3> normals = new List<Vector3>();
	private List<Vector2> uvs = new List<Vector2>();
	private List<int> triangles = new List<int>();

	/// <summary>
	/// Index of the last point already turned into mesh vertices; AppendMesh continues from the
	/// point after it.
	/// </summary>
	private int lastAppendedIndex;

	private List<Vector3> m_tangents;

	public Material lineMaterial;

	void CreateLineMaterial() {
		if( !lineMaterial ) {
			lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" + "SubShader { Pass { " + "    Blend SrcAlpha Zero " + "    ZWrite Off Cull Off Fog { Mode Off } " + "    BindChannels {" + "      Bind \"vertex\", vertex Bind \"color\", color }" + "} } }");
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	void CreateMesh()
	{
		if (mesh == null)
		{
			mesh = new Mesh();
		}
		MeshFilter mf = GetComponent<MeshFilter>();
		mf.mesh = mesh;
	}

	void AppendMesh() {
		// Three points are needed for the first strip; after that nothing is added until a point
		// past lastAppendedIndex+1 exists, so the newest point, whose tangent still changes with
		// the next point, is held back.
		if (m_points.Count <= 2) return;
		if (lastAppendedIndex != 0 && ((lastAppendedIndex+1) >= (m_points.Count-1))) return;
		float width = 0.05f;
		if (verts == null || verts.Count == 0) {
			verts = new List<Vector3>(mesh.vertices);
			normals = new List<Vector3>(mesh.normals);
			uvs = new List<Vector2>(mesh.uv);
			triangles = new List<int>(mesh.triangles);
		}
		// First strip: two vertices per point, offset plus and minus width along the tangent, with
		// triangles (0,1,2),(2,1,3) and (2,3,4),(4,3,5) joining the pairs.
		if (m_points.Count == 3) {
			verts.Add(m_points[0] + m_tangents[0] * width);
			verts.Add(m_points[0] - m_tangents[0] * width);
			verts.Add(m_points[1] + m_tangents[1] * width);
			verts.Add(m_points[1] - m_tangents[1] * width);
			verts.Add(m_points[2] + m_tangents[2] * width);
			verts.Add(m_points[2] - m_tangents[2] * width);
			normals.AddRange(new Vector3[6]{
				Vector3.back,
				Vector3.back,
				Vector3.back,
				Vector3.back,
				Vector3.back,
				Vector3.back
			});
			uvs.AddRange(new Vector2[6]{
				new Vector2(0, 0),
				new Vector2(0, 0),
				new Vector2(0, 0),
				new Vector2(0, 0),
				new Vector2(0, 0),
				new Vector2(0, 0)
			});
			triangles.Add(0);
			triangles.Add(1);
			triangles.Add(2);
			triangles.Add(2);
			triangles.Add(1);
			triangles.Add(3);
			triangles.Add(2);
			triangles.Add(3);
			triangles.Add(4);
			triangles.Add(4);
			triangles.Add(3);
			triangles.Add(5);
			lastAppendedIndex = 2;
		}

		// Ensure a reasonable mesh capacity
		if (verts.Capacity - verts.Count <= 16) {
			verts.Capacity += 256;
			normals.Capacity = verts.Capacity;
			uvs.Capacity = verts.Capacity;
			triangles.Capacity += 1024;
		}

		// Each further point adds a pair and two triangles to the previous pair: with 8 vertices
		// after adding, the indices are (4,5,6) and (6,5,7).
		for(int i = lastAppendedIndex+1; i < m_points.Count-1; i++) {
			verts.Add( m_points[i] + m_tangents[i] * width );
			verts.Add( m_points[i] - m_tangents[i] * width );
			normals.AddRange(new Vector3[2]{
				Vector3.back,
				Vector3.back
			});
			uvs.AddRange(new Vector2[2]{
				new Vector2(0, 0),
				new Vector2(0, 0)
			});
			triangles.Add(verts.Count-4);
			triangles.Add(verts.Count-3);
			triangles.Add(verts.Count-2);
			triangles.Add(verts.Count-2);
			triangles.Add(verts.Count-3);
			triangles.Add(verts.Count-1);

		}
		// Max keeps the index from moving back when nothing was appended; e.g. with 6 points it
		// becomes 4, leaving point 5 for a later call.
		lastAppendedIndex = Mathf.Max(lastAppendedIndex, m_points.Count-2);


		// Vertices are set before triangles so every index refers to an existing vertex.
		mesh.vertices = verts.ToArray();
		mesh.triangles = triangles.ToArray();
	}

	void OnPostRender() {
		CreateLineMaterial();
		Vector3 tanPos = Vector3.zero;
		// set the current material
		lineMaterial.SetPass( 0 );

		GL.PushMatrix();
		// set the current material
		lineMaterial.SetPass( 0 );
		// Draw lines
		GL.LoadOrtho();
		GL.Begin( GL.LINES );
		for(int i = 0; i < m_points.Count; i++)
		{
			if (i < m_points.Count-1)
			{
				GL.Color(new Color(1, 0, 0, 0.5f));
				// x is multiplied by 1/1.5 to undo the stretch Update applies to input, so lines
				// land where the input was.
				GL.Vertex3(m_points[i].x * (1.0f/1.5f), m_points[i].y, m_points[i].z);
				GL.Vertex3(m_points[i+1].x * (1.0f/1.5f), m_points[i+1].y, m_points[i+1].z); 
				GL.Color(new Color(0, 1, 0, 0.5f));
			}
			// Each point also gets a tangent stub scaled to 0.01 long.
			tanPos = m_tangents[i]*0.01f;
			GL.Vertex3(m_points[i].x * (1.0f/1.5f), m_points[i].y, m_points[i].z);
			GL.Vertex3(m_points[i].x * (1.0f/1.5f) + tanPos.x, m_points[i].y + tanPos.y, m_points[i].z + tanPos.z); 
		}
		GL.End();
		GL.PopMatrix();
		
	}

	void AddPoint( Vector3 p_point )
	{
		if (m_points == null || m_points.Count == 0)
		{
			m_points = new List<Vector3>();
			m_points.Add(p_point);
			m_tangents = new List<Vector3>();
			m_tangents.Add(Vector3.right);
			return;
		}
		Vector3 lastPos = Vector3.zero; 
		Vector3 tangent = Vector3.zero; 
		lastPos = m_points[m_points.Count-1];
		// The tangent is perpendicular to the new segment in the XY plane: from (0,0) to (1,0),
		// Cross((-1,0,0), forward) gives (0,1,0).
		tangent = Vector3.Cross( lastPos - p_point, Vector3.forward ).normalized;
		if (m_points.Count == 1)
		{
			// The second point replaces the first point's placeholder right vector with the first
			// segment's perpendicular.
			m_tangents[0] = tangent;
		}
		
		m_points.Add( p_point );
		m_tangents.Add( tangent );
		if (m_points.Count > 2)
		{
			Vector3 lastTangent = m_tangents[m_tangents.Count-2];
			// The previous point's tangent becomes the normalized sum of both adjoining segments'
			// perpendiculars; a full reversal sums to zero and normalizes to zero.
			Vector3 newTangent = (lastTangent + tangent).normalized;
			m_tangents[m_tangents.Count-2] = newTangent;;
		}
		// Caps the trail at 300 points by dropping the oldest along with its tangent; the points
		// already appended to the mesh shift down by one with it.
		if (m_points.Count > 300)
		{
			m_points.RemoveAt( 0 );
			m_tangents.RemoveAt( 0 );
			lastAppendedIndex--;
		}
	}

	void Update ()
	{
		if (m_points == null)
		{
			m_points = new List<Vector3>();
		}
		if (m_GUIHitCheck == null )
		{
			m_GUIHitCheck = GetComponent< GUIHitCheck >();
		}
		Vector3 pos = m_GUIHitCheck.m_inputPosition;
		pos.x *= 1.5f;
		// m_lastPos follows the input even while not pressed, so a new press is measured from
		// wherever the input last moved.
		if ((pos - m_lastPos).magnitude >= minDist)
		{
			m_lastPos = pos;
			if (m_GUIHitCheck.m_wasDown)
			{
				AddPoint( pos );
			}
		}
		CreateMesh();
		AppendMesh();
	}
	
}
