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
		
		// Cleared on the first call of a frame, so the list holds the cameras of this frame.
		if (!Mathf.Approximately(Time.time, m_lastUpdate))
			m_cameras.Clear();
		m_lastUpdate = Time.time;
		
		if (m_cameras.Contains(Camera.current))
			return;
		
		m_cameras.Add(Camera.current);
	}
}
