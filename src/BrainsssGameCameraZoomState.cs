using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds a list of things to enable and disable to the main camera when transitioning in and out of the state.
/// </summary>
[Serializable]
public class BrainsssGameCameraZoomState
{
	/// <summary>
	/// Camera transition position offset.
	/// </summary>
	public Vector3 m_positionOffset;
	
	/// <summary>
	/// The camera rotation.
	/// </summary>
	public Vector3 m_rotationOffset;
	
	/// <summary>
	/// List of objects to activate on enable.
	/// </summary>
	public List<GameObject> m_activateOnEnable;
	
	/// <summary>
	/// List of objects to deactivate on enable.
	/// </summary>
	public List<GameObject> m_deactivateOnEnable;
	
	/// <summary>
	/// List of objects to activate on disable.
	/// </summary>
	public List<GameObject> m_activateOnDisable;
	
	/// <summary>
	/// List of objects to deactivate on disable.
	/// </summary>
	public List<GameObject> m_deactivateOnDisable;
	
	/// <summary>
	/// The camera panning multiplier.
	/// </summary>
	public float m_panningScale = 1.0f;
	
	/// <summary>
	///  Sets the active state of every object in the list.
	/// </summary>
	/// <param name="p_list">
	/// The objects to change.
	/// </param>
	/// <param name="p_value">
	/// A <see cref="System.Boolean"/>
	/// </param>
	private static void SetActive(List<GameObject> p_list, bool p_value)
	{
		// A null or empty list is skipped; null entries inside a list are not.
		if (p_list==null||p_list.Count==0)
		{
			return;
		}
		
		foreach (GameObject obj in p_list)
		{
			obj.active = p_value;
		}
	}
	
	/// <summary>
	/// Activate this instance. Activates/Deactivates objects in the lists passed in.
	/// </summary>
	public void Activate()
	{
		// Objects in both lists end up inactive because deactivation runs second.
		SetActive(m_activateOnEnable, true);
		SetActive(m_deactivateOnEnable, false);
	}
	
	/// <summary>
	/// Deactivate this instance.
	/// </summary>
	public void Deactivate()
	{
		// Objects in both lists end up inactive because deactivation runs second.
		SetActive(m_activateOnDisable, true);
		SetActive(m_deactivateOnDisable, false);
	}
}
