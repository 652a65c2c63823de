/*
 * Ties other objects' active state to this component's enabled state. Enabling activates
 * linkedObjects and m_enableOnly, and disabling deactivates linkedObjects and m_disableOnly,
 * optionally down each hierarchy. ForceUpdate reapplies the current state.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LinkEnable : MonoBehaviour
{
	public string m_name;
	public List<GameObject> linkedObjects;
	public List<GameObject> m_disableOnly;
	public List<GameObject> m_enableOnly;
	public bool recursive;
	public bool disableOnAwake;

	void Awake()
	{
		if(!Application.isPlaying)
			return;
		
		if(disableOnAwake)
		{
			this.enabled = false;
		}
	}
	
	void ApplyEnable(List<GameObject> p_gos, bool p_value)
	{
		if(p_gos == null || p_gos.Count == 0)
			return;
	
		foreach(GameObject go in p_gos)
		{
			if(go == null)
				continue;
			
			if(recursive)
			{
				// The recursive path also sets the active state of every child.
				go.SetActiveRecursively(p_value);
			}
			else
			{
				go.active = p_value;
			}
		}
	}

	public void ForceUpdate()
	{
		if(enabled)
			DoEnable();
		else
			DoDisable();
	}

	void DoEnable()
	{
		ApplyEnable(linkedObjects, true);
		ApplyEnable(m_enableOnly, true);
	}

	void DoDisable()
	{
		ApplyEnable(linkedObjects, false);
		ApplyEnable(m_disableOnly, false);
	}

	void OnEnable()
	{
		DoEnable();
	}

	void OnDisable()
	{
		DoDisable();
	}
}
