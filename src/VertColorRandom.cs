/*
 * On Awake, sets every vertex colour of this object's mesh to clear. Each Update reads the pointer
 * position from GUIHitCheck and stretches x by 3/2. While input is down, it records a point each
 * time the pointer has moved at least minDist, along with a per-point tangent. The list is capped
 * at 300 points. It then starts a coroutine that, at the end of the frame, draws the trail and
 * tangent stubs with GL in orthographic space, undoing the stretch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(GUIHitCheck))]
public class VertColorRandom : MonoBehaviour
{
    public Mesh mesh;
    Color[] colors;
    int vertCount;
    GUIHitCheck m_GUIHitCheck = null;


    List<Vector3> m_tangents = null;
    List<Vector3> m_points = null;
    Vector3 m_lastPos = Vector3.zero;


    public Material lineMaterial;
    public float minDist = 1.0f;


    void Awake()
    {
	   // This needs a MeshFilter on the object, since RequireComponent only ensures GUIHitCheck;
	   // the .mesh property gives this object its own mesh instance.
	   mesh = GetComponent<MeshFilter>().mesh;
	   vertCount = mesh.vertexCount;

	   colors = new Color[vertCount];
	   ArrayFunc.Fill(ref colors, Color.clear);
	   mesh.colors = colors;
    }

    void Update()
    {
	   if (m_GUIHitCheck == null) m_GUIHitCheck = GetComponent<GUIHitCheck>();
	   if (mesh == null) return;
	   UpdatePoints();
    }


    void AddPoint(Vector3 p_point)
    {
	   if (m_points == null || m_points.Count == 0)
	   {
		  m_points = new List<Vector3>();
		  m_points.Add(p_point);

		  m_tangents = new List<Vector3>();
		  // The first point gets a placeholder tangent, which the second point replaces.
		  m_tangents.Add(Vector3.right);
		  return;
	   }


	   Vector3 lastPoint = Vector3.zero;
	   Vector3 tangent = Vector3.zero;


	   lastPoint = m_points[m_points.Count - 1];
	   // Crossing the segment with forward gives its normal in the XY plane; going from (0,0,0) to
	   // (1,0,0), the tangent is (0,1,0).
	   tangent = Vector3.Cross((lastPoint - p_point), Vector3.forward).normalized;


	   if (m_points.Count == 1) { m_tangents[0] = tangent; }
	   m_points.Add(p_point);
	   m_tangents.Add(tangent);


	   if (m_points.Count > 2)
	   {
		  Vector3 replaceTangent = m_tangents[m_tangents.Count - 2];
		  Vector3 newTangent = (replaceTangent + tangent).normalized;
		  // Each interior point's tangent becomes the normalized average of its two segments'
		  // normals.
		  m_tangents[m_tangents.Count - 2] = newTangent;
	   }


	   // Beyond 300 points, the oldest point and tangent are dropped together, so the indices stay
	   // paired.
	   if (m_points.Count > 300)
	   {
		  m_points.RemoveAt(0);
		  m_tangents.RemoveAt(0);
	   }
    }


    void CreateLineMaterial()
    {
	   if (!lineMaterial)
	   {
		  // Unity has a built-in shader that is useful for drawing
		  // simple colored things.
		  lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" + "SubShader { Pass { " + "    Blend SrcAlpha Zero " + "    ZWrite Off Cull Off Fog { Mode Off } " + "    BindChannels {" + "      Bind \"vertex\", vertex Bind \"color\", color }} } }");
		  // Hide flags keep the generated material and shader out of the hierarchy and out of
		  // saved scenes.
		  lineMaterial.hideFlags = HideFlags.HideAndDontSave;
		  lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;;
	   }
    }


    IEnumerator RenderGL()
    {
	   // Waiting for the end of the frame makes the GL drawing happen after the camera has
	   // rendered.
	   yield return new WaitForEndOfFrame();
	   CreateLineMaterial();

	   Vector3 thisTan = Vector3.zero;

	   lineMaterial.SetPass(0);

	   GL.PushMatrix();
	   lineMaterial.SetPass(0);
	   // LoadOrtho maps 0 to 1 on x and y across the viewport, so the points are drawn in that
	   // space.
	   GL.LoadOrtho();
	   GL.Begin(GL.LINES);
	   for (int i = 0; i < m_points.Count; ++i)
	   {
		  if (i < (m_points.Count - 1))
		  {
			 // draw lines
			 GL.Color(new Color(1.0f, 0.0f, 0.0f, 0.5f));

			 // Multiplying x by 2/3 undoes the 3/2 stretch applied in UpdatePoints.
			 GL.Vertex3(m_points[i].x * (2.0f / 3.0f), m_points[i].y, m_points[i].z);
			 GL.Vertex3(m_points[i + 1].x * (2.0f / 3.0f), m_points[i + 1].y, m_points[i + 1].z);

			 GL.Color(new Color(0.0f, 1.0f, 0.0f, 0.5f));
		  }


		  // draw tangents
		  thisTan = m_tangents[i] * 0.01f;
		  // Each point also gets a short stub 0.01 times its tangent long, drawn in green.
		  GL.Vertex3(m_points[i].x * (2.0f / 3.0f), m_points[i].y, m_points[i].z);
		  GL.Vertex3(((m_points[i].x * (2.0f / 3.0f)) + thisTan.x), (m_points[i].y + thisTan.y), (m_points[i].z + thisTan.z));
	   }
		  
	   GL.End();
	   GL.PopMatrix();
    }


    void UpdatePoints()
    {
	   if (m_points == null) { m_points = new List<Vector3>(); }

	   if (m_GUIHitCheck == null) m_GUIHitCheck = GetComponent<GUIHitCheck>();
	   Vector3 newPoint = m_GUIHitCheck.m_inputPosition;
	   // Distances use the stretched x, so a 0.2 move in x counts as 0.3 against minDist.
	   newPoint.x *= (3.0f / 2.0f);
	   if ((newPoint - m_lastPos).magnitude >= minDist)
	   {
		  // The last position updates even while input is up, so only moves made while it is down
		  // add points.
		  m_lastPos = newPoint;
		  if (m_GUIHitCheck.m_wasDown)
		  {
			 AddPoint(newPoint);
		  }
	   }

	   // A new coroutine starts every frame, and each one draws the trail once.
	   StartCoroutine(RenderGL());
    }
}
