/*
 * Turns its game object off m_delay seconds after each enable, using a coroutine started in
 * OnEnable.
 */
using UnityEngine;
using System.Collections;

public class AutoDeactivate : MonoBehaviour
{
    public float m_delay = 1f;

	IEnumerator DelayTime () 
	{
		yield return new WaitForSeconds(m_delay);
		
		gameObject.active = false;
	}

	void OnEnable()
	{
		StartCoroutine(DelayTime());
	}
	
}
