// Stand-in for UnityEngine.Transform (Unity 3.5/4.x API): hierarchy, local and world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = new Vector3(1f, 1f, 1f);

		internal Transform()
		{
		}

		#region Hierarchy

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (m_parent == value || value == this) return;
				Vector3 l_pos = position;
				Quaternion l_rot = rotation;
				Vector3 l_scale = lossyScale;
				SetParentRaw(value);
				position = l_pos;
				rotation = l_rot;
				Vector3 l_ps = m_parent != null ? m_parent.lossyScale : new Vector3(1f, 1f, 1f);
				m_localScale = new Vector3(Div(l_scale.x, l_ps.x), Div(l_scale.y, l_ps.y), Div(l_scale.z, l_ps.z));
				EngineHost.SyncHierarchy(m_gameObject);
			}
		}

		// re-links without keeping the world placement and without messages
		internal void SetParentRaw(Transform p_parent)
		{
			if (m_parent != null) EngineHost.RemoveRef(m_parent.m_children, this);
			else EngineHost.RemoveRoot(m_gameObject);
			m_parent = p_parent;
			if (m_parent != null) m_parent.m_children.Add(this);
			else if (!m_gameObject.m_isAsset) EngineHost.AddRoot(m_gameObject);
		}

		internal Transform root
		{
			get { Transform l_t = this; while (l_t.m_parent != null) l_t = l_t.m_parent; return l_t; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		#endregion

		#region Placement

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Inverse(m_parent.rotation) * value : value; }
		}

		/// <summary>
		/// Multiplies the local scales of this transform and its ancestors axis by axis and ignores
		/// their rotations, so under a rotated parent the result can differ from Unity's
		/// lossyScale, which comes from the world matrix; it is also internal here, where Unity
		/// makes it public.
		/// </summary>
		internal Vector3 lossyScale
		{
			get
			{
				Vector3 l_s = m_localScale;
				for (Transform l_t = m_parent; l_t != null; l_t = l_t.m_parent) l_s = Mul(l_s, l_t.m_localScale);
				return l_s;
			}
		}

		public Vector3 forward { get { return Rotate(rotation, new Vector3(0f, 0f, 1f)); } }
		public Vector3 right { get { return Rotate(rotation, new Vector3(1f, 0f, 0f)); } }

		public Vector3 TransformPoint(Vector3 p_point)
		{
			Vector3 l_p = m_localPosition + Rotate(m_localRotation, Mul(m_localScale, p_point));
			return m_parent != null ? m_parent.TransformPoint(l_p) : l_p;
		}

		public Vector3 InverseTransformPoint(Vector3 p_point)
		{
			Vector3 l_p = m_parent != null ? m_parent.InverseTransformPoint(p_point) : p_point;
			l_p = Rotate(Inverse(m_localRotation), l_p - m_localPosition);
			return new Vector3(Div(l_p.x, m_localScale.x), Div(l_p.y, m_localScale.y), Div(l_p.z, m_localScale.z));
		}

		public Vector3 TransformDirection(Vector3 p_direction)
		{
			return Rotate(rotation, p_direction);
		}

		public void Translate(Vector3 p_translation)
		{
			Translate(p_translation, Space.Self);
		}

		public void Translate(Vector3 p_translation, Space p_relativeTo)
		{
			position = position + (p_relativeTo == Space.Self ? TransformDirection(p_translation) : p_translation);
		}

		public void Rotate(Vector3 p_eulerAngles)
		{
			Rotate(p_eulerAngles, Space.Self);
		}

		public void Rotate(float p_x, float p_y, float p_z)
		{
			Rotate(new Vector3(p_x, p_y, p_z), Space.Self);
		}

		public void Rotate(Vector3 p_eulerAngles, Space p_relativeTo)
		{
			Quaternion l_q = Quaternion.Euler(p_eulerAngles.x, p_eulerAngles.y, p_eulerAngles.z);
			if (p_relativeTo == Space.Self) m_localRotation = m_localRotation * l_q;
			else rotation = l_q * rotation;
		}

		public void LookAt(Transform p_target)
		{
			if (p_target != null) LookAt(p_target.position, new Vector3(0f, 1f, 0f));
		}

		public void LookAt(Vector3 p_worldPosition, Vector3 p_worldUp)
		{
			Vector3 l_dir = p_worldPosition - position;
			if (l_dir.x * l_dir.x + l_dir.y * l_dir.y + l_dir.z * l_dir.z < 1e-10f) return;
			rotation = Quaternion.LookRotation(l_dir, p_worldUp);
		}

		#endregion

		#region Math helpers

		static float Div(float p_a, float p_b)
		{
			return p_b == 0f ? 0f : p_a / p_b;
		}

		static Vector3 Mul(Vector3 p_a, Vector3 p_b)
		{
			return new Vector3(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z);
		}

		internal static Quaternion Inverse(Quaternion p_q)
		{
			return new Quaternion(-p_q.x, -p_q.y, -p_q.z, p_q.w);
		}

		internal static Vector3 Rotate(Quaternion p_q, Vector3 p_v)
		{
			// v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
			float l_cx = p_q.y * p_v.z - p_q.z * p_v.y;
			float l_cy = p_q.z * p_v.x - p_q.x * p_v.z;
			float l_cz = p_q.x * p_v.y - p_q.y * p_v.x;
			float l_dx = p_q.y * l_cz - p_q.z * l_cy;
			float l_dy = p_q.z * l_cx - p_q.x * l_cz;
			float l_dz = p_q.x * l_cy - p_q.y * l_cx;
			return new Vector3(p_v.x + 2f * (p_q.w * l_cx + l_dx), p_v.y + 2f * (p_q.w * l_cy + l_dy), p_v.z + 2f * (p_q.w * l_cz + l_dz));
		}

		#endregion
	}
}
