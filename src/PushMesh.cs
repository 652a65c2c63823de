using UnityEngine;

/// <summary>
/// Each time it is enabled, raises the character's mesh from m_depth below its place back up
/// over m_time seconds, then switches itself off. The 1 s default ends with the conversion wait
/// in Human and Zombie.
/// </summary>
public class PushMesh : MonoBehaviour
{
	// With no mesh set, the first child carrying a Renderer is used; the root is never moved.
	public Transform m_mesh;
	public float m_depth = 2f;
	public float m_time = 1f;
	
	private Vector3 m_restPos;
	private float m_age;
	
	private void OnEnable()
	{
		if (m_mesh == null)
		{
			Renderer l_renderer = GetComponentInChildren<Renderer>();
			if (l_renderer != null && l_renderer.transform != transform)
			{
				m_mesh = l_renderer.transform;
			}
		}
		if (m_mesh == null)
		{
			enabled = false;
			return;
		}
		m_restPos = m_mesh.localPosition;
		m_age = 0f;
		m_mesh.localPosition = m_restPos - new Vector3(0f, m_depth, 0f);
	}
	
	private void OnDisable()
	{
		if (m_mesh != null)
		{
			m_mesh.localPosition = m_restPos;
		}
	}
	
	private void Update()
	{
		m_age += Time.deltaTime;
		float l_factor = (m_time > 0f) ? Mathf.Clamp(m_age / m_time, 0f, 1f) : 1f;
		m_mesh.localPosition = Vector3.Lerp(m_restPos - new Vector3(0f, m_depth, 0f), m_restPos, l_factor);
		if (l_factor >= 1f)
		{
			enabled = false;
		}
	}
}
