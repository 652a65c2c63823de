/*
 * Sets the camera's orthographic size once in Awake to half the ScreenHelper height times m_scale,
 * e.g. 768 gives 384 at scale 1.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("GUI/Orthograhpic Updater")]
public class GUIOrthCameraUpdater : MonoBehaviour { 
	
	private Camera attachedCamera;
	private ScreenRes res;
	
	public float m_scale = 1.0f;
	
	private void Awake()
	{
		attachedCamera = camera;
		
		if (attachedCamera == null)
		{
			enabled = false;
			return;
		}
		
		res = ScreenHelper.Get(); 
		
		attachedCamera.orthographicSize = (res.m_height/2f) * m_scale;
	}
	
	private void Update()
	{              
    }
}
