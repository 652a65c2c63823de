using UnityEngine;

/// <summary>
/// Keeps this object at m_sourceTransform's position, after the source has moved in Update.
/// </summary>
public class ConstrainPos : MonoBehaviour
{
	public Transform m_sourceTransform;
	
	private void LateUpdate()
	{
		// The source may be destroyed on a menu rebuild until it is pointed at the new one.
		if (m_sourceTransform == null) { return; }
		transform.position = m_sourceTransform.position;
	}
}
