/*
 * Inspector toggles for this camera's replacement shader: reset removes it once, while assign
 * reapplies inShader to all objects every frame and sets the global _occColor to red.
 */
using UnityEngine;

public class RenderWithShader : MonoBehaviour 
{
	public bool reset;
	public bool assign;
	public Shader inShader;
		
	Camera thisCamera;
	
	void Update () 
	{
		if (reset)
		{
			gameObject.camera.ResetReplacementShader();
			reset = false;
		}
		
		if (assign && inShader != null)
		{
			Shader.SetGlobalColor("_occColor", Color.red);
			gameObject.camera.SetReplacementShader(inShader, string.Empty);
		}
	}
}
