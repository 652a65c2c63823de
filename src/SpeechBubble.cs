using UnityEngine;

/// <summary>
/// Speech bubble held m_offset above m_target; it removes itself after m_lifeTime seconds or
/// when the target is gone.
/// </summary>
public class SpeechBubble : MonoBehaviour
{
	public GameObject m_target;
	public Vector3 m_offset = new Vector3(0f, 2f, 0f);
	public float m_lifeTime = 2f;
	
	private float m_age;
	
	private void LateUpdate()
	{
		m_age += Time.deltaTime;
		if (m_target == null || m_age >= m_lifeTime)
		{
			Destroy(gameObject);
			return;
		}
		transform.position = m_target.transform.position + m_offset;
	}
}
