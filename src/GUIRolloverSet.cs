/*
 * Swaps a GUITexture's image between a rollover and a default texture; Initialize flags the set
 * invalid when the target or rollover texture is missing, and GUIRollover removes such sets.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIRolloverSet
{
	public bool m_invalid;
	
	public GUITexture m_rolloverTarget;
	public Texture m_rolloverTexture;
	public Texture m_defaultTexture;
	
	public GUIRolloverSet()
	{}
	
	public void Initialize()
	{
		if(m_rolloverTarget == null 
			|| m_rolloverTexture == null)
		{
			m_invalid = true;
			return;
		}
		
		m_invalid = false;
	}
	
	public void DoDown()
	{
		m_rolloverTarget.texture = m_rolloverTexture;
	}
	
	public void DoUp()
	{
		m_rolloverTarget.texture = m_defaultTexture;
	}
}
