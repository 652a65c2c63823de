// Stand-in for UnityEngine.Renderer, MeshRenderer, LineRenderer, MeshFilter, Mesh, Material and Shader (Unity 3.5/4.x API).
// Values are kept and read back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_material;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		// nothing culls here: an enabled renderer on an active object counts as seen
		public bool isVisible
		{
			get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return m_material; }
			set { m_material = value; }
		}

		// as in Unity, reading it gives this renderer its own copy of a material it does not own yet
		public Material material
		{
			get
			{
				if (m_material != null && m_material.m_owner != this)
				{
					m_material = new Material(m_material);
					m_material.name += " (Instance)";
					m_material.m_owner = this;
				}
				return m_material;
			}
			set
			{
				m_material = value;
				if (value != null)
				{
					value.m_owner = this;
				}
			}
		}

		// world box of the mesh's vertices, or of a unit cube, through the transform
		public Bounds bounds
		{
			get
			{
				MeshFilter l_filter = GetComponent<MeshFilter>();
				Vector3[] l_points = l_filter != null && l_filter.sharedMesh != null ? l_filter.sharedMesh.m_vertices : null;
				if (l_points == null || l_points.Length == 0)
				{
					l_points = new Vector3[8];
					for (int i = 0; i < 8; i++)
					{
						l_points[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
					}
				}
				Vector3 l_min = transform.TransformPoint(l_points[0]), l_max = l_min;
				for (int i = 1; i < l_points.Length; i++)
				{
					Vector3 l_p = transform.TransformPoint(l_points[i]);
					l_min = Vector3.Min(l_min, l_p);
					l_max = Vector3.Max(l_max, l_p);
				}
				return new Bounds((l_min + l_max) * 0.5f, l_max - l_min);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];

		public void SetVertexCount(int p_count)
		{
			Array.Resize(ref m_positions, Math.Max(0, p_count));
		}

		public void SetPosition(int p_index, Vector3 p_position)
		{
			if (p_index >= 0 && p_index < m_positions.Length)
			{
				m_positions[p_index] = p_position;
			}
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; }
		}

		// as in Unity: a new mesh when none is set, this filter's own copy of a shared one
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
					m_mesh.m_owner = this;
				}
				else if (m_mesh.m_owner != this)
				{
					m_mesh = m_mesh.Copy();
					m_mesh.m_owner = this;
				}
				return m_mesh;
			}
			set
			{
				m_mesh = value;
				if (value != null)
				{
					value.m_owner = this;
				}
			}
		}
	}

	public sealed class Mesh : Object
	{
		internal Component m_owner;
		internal Vector3[] m_vertices;
		int[] m_triangles;
		Vector2[] m_uv;
		Vector2[] m_uv2;
		Vector3[] m_normals;
		Color[] m_colors;

		// Unity hands out and takes copies of the arrays
		static T[] Dup<T>(T[] p_array)
		{
			return p_array == null ? new T[0] : (T[])p_array.Clone();
		}

		public Vector3[] vertices { get { return Dup(m_vertices); } set { m_vertices = Dup(value); } }
		public int[] triangles { get { return Dup(m_triangles); } set { m_triangles = Dup(value); } }
		public Vector2[] uv { get { return Dup(m_uv); } set { m_uv = Dup(value); } }
		public Vector2[] uv2 { get { return Dup(m_uv2); } set { m_uv2 = Dup(value); } }
		public Vector3[] normals { get { return Dup(m_normals); } set { m_normals = Dup(value); } }
		public Color[] colors { get { return Dup(m_colors); } set { m_colors = Dup(value); } }
		public int vertexCount { get { return m_vertices == null ? 0 : m_vertices.Length; } }

		public void Clear()
		{
			m_vertices = null;
			m_triangles = null;
			m_uv = null;
			m_uv2 = null;
			m_normals = null;
			m_colors = null;
		}

		internal Mesh Copy()
		{
			Mesh l_copy = new Mesh();
			l_copy.name = name + " Instance";
			l_copy.m_vertices = m_vertices;
			l_copy.m_triangles = m_triangles;
			l_copy.m_uv = m_uv;
			l_copy.m_uv2 = m_uv2;
			l_copy.m_normals = m_normals;
			l_copy.m_colors = m_colors;
			return l_copy;
		}
	}

	public sealed class Shader : Object
	{
		internal static readonly Dictionary<string, Color> s_globalColors = new Dictionary<string, Color>();

		internal Shader(string p_name)
		{
			name = p_name;
		}

		/// <summary>
		/// The colour is only kept in a table in this stub, and nothing is drawn with it; in Unity
		/// a global shader colour feeds every shader that uses that property.
		/// </summary>
		public static void SetGlobalColor(string p_propertyName, Color p_color)
		{
			s_globalColors[p_propertyName] = p_color;
		}
	}

	public class Material : Object
	{
		internal Renderer m_owner;
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

		public Shader shader { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		// p_contents is shader source: only the shader's name is read from it
		public Material(string p_contents)
		{
			string l_name = string.Empty;
			int l_open = p_contents == null ? -1 : p_contents.IndexOf('"');
			int l_close = l_open < 0 ? -1 : p_contents.IndexOf('"', l_open + 1);
			if (l_close > l_open)
			{
				l_name = p_contents.Substring(l_open + 1, l_close - l_open - 1);
			}
			shader = new Shader(l_name);
		}

		public Material(Material p_source)
		{
			if (p_source.m_colors != null)
			{
				m_colors = new Dictionary<string, Color>(p_source.m_colors);
			}
			name = p_source.name;
			shader = p_source.shader;
			mainTextureScale = p_source.mainTextureScale;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		// a colour never set reads white
		public Color GetColor(string p_propertyName)
		{
			Color l_color;
			return m_colors != null && m_colors.TryGetValue(p_propertyName, out l_color) ? l_color : Color.white;
		}

		public void SetColor(string p_propertyName, Color p_color)
		{
			if (m_colors == null)
			{
				m_colors = new Dictionary<string, Color>();
			}
			m_colors[p_propertyName] = p_color;
		}

		/// <summary>
		/// SetPass does nothing in this stub and always returns true, whatever the pass index;
		/// Unity's SetPass activates that shader pass for the following immediate-mode drawing.
		/// </summary>
		public bool SetPass(int p_pass)
		{
			return true;
		}
	}
}
