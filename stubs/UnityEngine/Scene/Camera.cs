// Stand-in for UnityEngine.Camera (Unity 3.5/4.x API): perspective and orthographic projection, main camera
// by tag; rendering does nothing.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float m_aspect = -1f;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// the Unity 3.x names
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }

		internal Shader m_replacementShader;
		internal string m_replacementTag;

		// the camera rendering now: set while EngineHost sends OnWillRenderObject
		internal static Camera s_current;

		public static Camera current { get { return s_current; } }

		// the first enabled camera tagged MainCamera
		public static Camera main
		{
			get
			{
				foreach (Camera l_c in (Camera[])FindObjectsOfType(typeof(Camera)))
				{
					if (l_c.enabled && l_c.gameObject.tag == "MainCamera") return l_c;
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public Rect pixelRect
		{
			get
			{
				float l_w = targetTexture != null ? targetTexture.width : Screen.width;
				float l_h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect l_r = rect;
				return new Rect(l_r.x * l_w, l_r.y * l_h, l_r.width * l_w, l_r.height * l_h);
			}
			set
			{
				float l_w = targetTexture != null ? targetTexture.width : Screen.width;
				float l_h = targetTexture != null ? targetTexture.height : Screen.height;
				rect = new Rect(value.x / l_w, value.y / l_h, value.width / l_w, value.height / l_h);
			}
		}

		// width over height of pixelRect unless set
		public float aspect
		{
			get
			{
				if (m_aspect > 0f) return m_aspect;
				Rect l_r = pixelRect;
				return l_r.height > 0f ? l_r.width / l_r.height : 1f;
			}
			set { m_aspect = value; }
		}

		// half the view's height and width at camera depth p_z
		void HalfSize(float p_z, out float p_halfWidth, out float p_halfHeight)
		{
			p_halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p_z;
			p_halfWidth = p_halfHeight * aspect;
		}

		public Vector3 WorldToViewportPoint(Vector3 p_position)
		{
			Transform l_t = transform;
			Vector3 l_c = Quaternion.Inverse(l_t.rotation) * (p_position - l_t.position);
			float l_hw, l_hh;
			HalfSize(l_c.z, out l_hw, out l_hh);
			return new Vector3(0.5f + 0.5f * l_c.x / l_hw, 0.5f + 0.5f * l_c.y / l_hh, l_c.z);
		}

		// z is the distance in front of the camera
		public Vector3 ViewportToWorldPoint(Vector3 p_position)
		{
			float l_hw, l_hh;
			HalfSize(p_position.z, out l_hw, out l_hh);
			Vector3 l_c = new Vector3((p_position.x - 0.5f) * 2f * l_hw, (p_position.y - 0.5f) * 2f * l_hh, p_position.z);
			Transform l_t = transform;
			return l_t.position + l_t.rotation * l_c;
		}

		public Vector3 ViewportToScreenPoint(Vector3 p_position)
		{
			Rect l_r = pixelRect;
			return new Vector3(l_r.x + p_position.x * l_r.width, l_r.y + p_position.y * l_r.height, p_position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p_position)
		{
			Rect l_r = pixelRect;
			return new Vector3((p_position.x - l_r.x) / l_r.width, (p_position.y - l_r.y) / l_r.height, p_position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p_position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(p_position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 p_position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(p_position));
		}

		// from the near plane through the viewport point
		public Ray ViewportPointToRay(Vector3 p_position)
		{
			Vector3 l_origin = ViewportToWorldPoint(new Vector3(p_position.x, p_position.y, nearClipPlane));
			Vector3 l_dir = orthographic ? transform.forward : l_origin - transform.position;
			return new Ray(l_origin, l_dir);
		}

		/// <summary>
		/// Empty in this stub, so nothing is drawn and no target texture changes; Unity renders the
		/// camera's view once when this is called.
		/// </summary>
		public void Render()
		{
		}

		/// <summary>
		/// The shader and tag are only kept for the host to read, since nothing renders here; Unity
		/// draws later frames with the replacement shader.
		/// </summary>
		public void SetReplacementShader(Shader p_shader, string p_replacementTag)
		{
			m_replacementShader = p_shader;
			m_replacementTag = p_replacementTag;
		}

		public void ResetReplacementShader()
		{
			m_replacementShader = null;
			m_replacementTag = null;
		}
	}
}
