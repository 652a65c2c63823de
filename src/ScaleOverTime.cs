/*
 * Scales an object's transform and its material's main texture tiling together over time, so the
 * tiling grows with the size. Update turns the m_doIt flag into one DoIt call, which runs
 * ScaleWorker as a coroutine on this object.
 */
using UnityEngine;
using System.Collections;

public class ScaleOverTime : MonoBehaviour 
{
	public bool m_doIt = false;
	public Vector3 m_scale = Vector3.one;
	public float m_time = 1f;
	public Vector2 m_materialScale = Vector2.one;

	public void DoIt(Vector3 p_scale, float p_time)
	{
		StartCoroutine( ScaleWorker( gameObject, p_scale, p_time ) );
	}

	public static IEnumerator ScaleWorker(GameObject p_target, Vector3 p_scale, float p_time)
	{
		float startTime = Time.time;
		Vector3 startScale = p_target.transform.localScale;
		// The target is the current scale multiplied per axis, e.g. (2,1,1) with p_scale (2,2,2)
		// gives (4,2,2); the x and y factors also scale the texture tiling.
		Vector3 endScale = new Vector3( startScale.x * p_scale.x, startScale.y * p_scale.y, startScale.z * p_scale.z); 
		Vector2 startTexScale = p_target.renderer.material.mainTextureScale;
		Vector2 endTexScale = new Vector2( startTexScale.x * p_scale.x, startTexScale.y * p_scale.y); 
		while ( (Time.time - startTime) < p_time )
		{
			yield return new WaitForFixedUpdate();
			// Lerp clamps factor to 1, so a step that wakes after p_time has passed lands exactly
			// on the end values.
			float factor = (Time.time - startTime)/p_time;
			p_target.transform.localScale = Vector3.Lerp(startScale, endScale, factor);
			p_target.renderer.material.mainTextureScale = Vector2.Lerp(startTexScale, endTexScale, factor);
		}
	}	

	void Update()
	{
		if (m_doIt)
		{
			m_doIt = false;
			DoIt(m_scale, m_time);
		}

	}
}
