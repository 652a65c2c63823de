/*
 * Builds a flat ribbon mesh from queued steps. AddStep appends a position, distance, rotation and
 * width. Draw rebuilds the whole mesh from every step so far, adds a MeshFilter and MeshRenderer
 * on first use and destroys the previous mesh. The first step makes a two-vertex edge at its
 * position plus offsetPos. Each later step adds a new end edge and a centre vertex, placed from
 * the midpoint of the current end edge, so only the first step's position is used.
 */
using System.Collections.Generic;
using UnityEngine;

struct StreakStep
{
	public StreakStep(Vector3 inPosition, float inDistance, Quaternion inRotation, float inWidth)
	{
		postion = inPosition;
		distance = inDistance;
		rotation = inRotation;
		width = inWidth;
	}
	

	public float distance;
	public Vector3 postion;
	public Quaternion rotation;
	public float width;
}

public class StreakRenderer : MonoBehaviour 
{
	public Material material;
	List<StreakStep> steps;
	private bool initialized;

	private MeshFilter renderMeshFilter;
	private MeshRenderer renderMeshRenderer;

	public Vector3 offsetPos = Vector3.zero;

	/// <summary>
	/// Places the point in the frame of a temporary object set at pivot with the given rotation,
	/// which gives pivot + rotation * point because the new object has unit scale and no parent;
	/// the object is destroyed afterwards.
	/// </summary>
	private Vector3 RotateAround( Vector3 point, Vector3 pivot, Quaternion rotation ) 
	{
		GameObject pivotGO = new GameObject();
		pivotGO.transform.rotation = rotation;
		pivotGO.transform.position = pivot;
		Vector3 output = pivotGO.transform.TransformPoint( point );
		Destroy( pivotGO );
		return output;
	}

	private Mesh ExtendMesh2( Mesh fromMesh, float distance, Quaternion rotation, float width )
	{
		int count = fromMesh.vertexCount;
		int c = count - 1;

		Vector3[] verts = fromMesh.vertices;
		Vector2[] uvs = fromMesh.uv;
		int[] tris = fromMesh.triangles;

		Vector3 mid = Vector3.Lerp( verts[ c - 1 ], verts[ c ], 0.5f );

		Vector2 oldOffset = new Vector2( 0, uvs[ c ].y ); // get old offset

		Vector3[] newVerts = new Vector3[]
		{
			new Vector3(  0.5f * width, 0, distance ),
			new Vector3( -0.5f * width, 0, distance )
		};

		newVerts[0] = RotateAround( newVerts[0], mid, rotation );
		newVerts[1] = RotateAround( newVerts[1], mid, rotation );

		Vector2[] newUvs = new Vector2[]
		{
			new Vector2(0,1) + oldOffset,
			new Vector2(1,1) + oldOffset
		};

		int[] newPolys = new int[]
		{
			c-1, c, c+2,
			c-1, c+2, c+1
		};

		newVerts = ArrayFunc.CombineArray( verts, newVerts );
		newUvs = ArrayFunc.CombineArray( uvs, newUvs );
		newPolys = ArrayFunc.CombineArray( tris, newPolys );

		fromMesh.Clear();
		fromMesh.vertices = newVerts;
		fromMesh.uv = newUvs;
		fromMesh.triangles = newPolys;

		return fromMesh;
	}


	private Mesh ExtendMesh( Mesh fromMesh, float distance, Quaternion rotation, float width )
	{
		int count = fromMesh.vertexCount;
		int c = count - 1;
		
		Vector3[] verts = fromMesh.vertices;
		Vector2[] uvs = fromMesh.uv;
		int[] tris = fromMesh.triangles;
		Vector3[] norms = fromMesh.normals;

		// The last two vertices are always the current end edge, right then left. For example, a
		// first edge of (0.5,0,0) and (-0.5,0,0) has its mid at the origin, and a step with
		// distance 2, width 1 and no rotation adds centre (0,0,1), right (0.5,0,2) and left
		// (-0.5,0,2).
		Vector3 mid = Vector3.Lerp( verts[ c - 1 ], verts[ c ], 0.5f );

		// Carries the end edge's v coordinate forward so v grows by 1 per step: 0 on the first
		// edge, 0.5 at the next centre and 1 on the next edge.
		Vector2 oldOffset = new Vector2( 0, uvs[ c ].y ); // get old offset

		Vector3[] newVerts = new Vector3[]
		{
			new Vector3( 0,                 0, distance / 2.0f ),
			new Vector3(  0.5f * width, 0, distance ),
			new Vector3( -0.5f * width, 0, distance )
		};

		newVerts[0] = RotateAround( newVerts[0], mid, rotation );
		newVerts[1] = RotateAround( newVerts[1], mid, rotation );
		newVerts[2] = RotateAround( newVerts[2], mid, rotation );

		Vector2[] newUvs = new Vector2[]
		{
			new Vector2(0.5f,0.5f) + oldOffset,
			new Vector2(0,1) + oldOffset,
			new Vector2(1,1) + oldOffset
		};

		// Four triangles fan around the new centre vertex c+1, joining the old edge (c-1 right, c
		// left) to the new one (c+2 right, c+3 left).
		int[] newPolys = new int[]
		{
			c+1, c-1, c,
			c+1, c+2, c-1,
			c+1, c, c+3,
			c+1, c+3, c+2
		};

		// Normals stay +Y in mesh space and are not turned by the step rotation.
		Vector3[] newNorms = new Vector3[]
		{
			new Vector3( 0, 1, 0 ),
			new Vector3( 0, 1, 0 ),
			new Vector3( 0, 1, 0 )
		};

		newVerts = ArrayFunc.CombineArray( verts, newVerts );
		newUvs = ArrayFunc.CombineArray( uvs, newUvs );
		newPolys = ArrayFunc.CombineArray( tris, newPolys );
		newNorms = ArrayFunc.CombineArray( norms, newNorms );

		// Clearing first and setting triangles last keeps the index data matched to the new,
		// larger vertex array.
		fromMesh.Clear();
		fromMesh.vertices = newVerts;
		fromMesh.uv = newUvs;
		fromMesh.normals = newNorms;
		fromMesh.triangles = newPolys;

		return fromMesh;
	}

	/// <summary>
	/// Holds one edge and no triangles, so a single step draws nothing visible.
	/// </summary>
	private Mesh CreateMesh( Vector3 atPos )
	{
		Vector3[] vertices = new Vector3[]
		{
			new Vector3(0.5f,0,0) + atPos + offsetPos,
			new Vector3(-0.5f,0,0) + atPos + offsetPos
		};

		Vector2[] uvs = new Vector2[]
		{
			new Vector2(0,0),
			new Vector2(1,0)
		};

		Vector3[] normals = new Vector3[]
		{
			new Vector3(0,1,0),
			new Vector3(0,1,0)
		};

		Mesh mesh = new Mesh()
			{
				vertices = vertices,
				uv = uvs,
				normals = normals
			};

		return mesh;
	}

	public void Initialize()
	{
		if (initialized)
		{
			return;
		}

		steps = new List<StreakStep>();

		initialized = true;
	}

	public void AddStep(Vector3 position, float distance, Quaternion rotation, float width)
	{
		if (!initialized)
		{
			Initialize();
		}

		steps.Add( new StreakStep(position, distance, rotation, width) );
	}

	public void Draw()
	{
		if (!initialized)
		{
			Initialize();
		}

		if (renderMeshFilter == null)
		{
			renderMeshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		}

		if (renderMeshRenderer == null)
		{
			renderMeshRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
		}

		// The first step creates the mesh, so an empty one is only made when there are no steps.
		Mesh mesh = steps.Count == 0 ? new Mesh() : null;
		for (int i = 0; i < steps.Count; i++)
		{
			if (i == 0)
			{
				mesh = CreateMesh( steps[i].postion );
			}
			else
			{
				mesh = ExtendMesh( mesh, steps[i].distance, steps[i].rotation, steps[i].width );
			}
		}

		// The previous call's mesh is replaced, so it is destroyed rather than left in memory.
		Destroy( renderMeshFilter.sharedMesh );
		renderMeshFilter.mesh = mesh;
		renderMeshRenderer.material = material;
	}
}
