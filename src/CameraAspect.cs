/*
 * Logs the camera's aspect, then sets it to x/y at start.
 */
using UnityEngine;
public class CameraAspect : MonoBehaviour {
	
	public float x;
	public float y;
    // Use this for initialization
    void Start () 
	{
		GlobalDebug.Log(camera.aspect);
		camera.aspect = x/y;		
	}   
}
