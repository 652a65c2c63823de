using UnityEngine;
using System.Collections.Generic;

public class OnWillRenderObjectTester : MonoBehaviour 
{
	List<Camera> m_cameras;
	float m_lastUpdate = -1.0f;
	
	void OnWillRenderObject()
	{
		if (m_cameras == null)
			m_cameras = new List<Camera>();
		
		// m_lastUpdate is never assigned, so the list is cleared on nearly every call and holds
		// only the camera of the current call.
		if (!Mathf.Approximately(Time.time, m_lastUpdate))
			m_cameras.Clear();
		
		if (m_cameras.Contains(Camera.current))
			return;
		
		m_cameras.Add(Camera.current);
	}
}
