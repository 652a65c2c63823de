using UnityEngine;
using System.Collections.Generic;

public class SelfDestructor : MonoBehaviour 
{
	public bool m_doIt;
	public float m_delay;
	private bool m_delayComplete;

	private System.Collections.IEnumerator DoDelay()
	{
		yield return new WaitForSeconds(m_delay);
		m_delayComplete = true;
		DoIt();
	}

	public void DoIt()
	{
		// Starts the wait once; when the coroutine calls back with the delay complete, the object
		// goes.
		if (!m_delayComplete && m_delay > 0)
		{
			StartCoroutine(DoDelay());
			return ;
		}
		Destroy(gameObject);
	}

	public void Update()
	{
		if (m_doIt)
		{
			m_doIt = false;
			DoIt();
		}
	}
}
