/*
 * Holds one resolution's snapshot of a GUI object: local position and scale, GUITexture image,
 * inset, color and enabled flag, GUIText font and enabled flag, and orthographic camera size.
 * GUIResManager keeps a list of these, finds one by m_resolution and applies it in SwitchState.
 * The Update overloads fill a state either from live components or from another state, and each
 * ends with UpdateName so the key always follows the resolution.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIResState
{
	/// <summary>
	/// Stamped by the component-capturing Update; GUIResManager applies m_scale and camera size
	/// only when m_version is at least 1, so a default-constructed state never captured from
	/// components leaves those untouched.
	/// </summary>
	private static float s_latestVersion = 1.0f;
	
	public string m_name;
	
	public bool deleteNow;
	
	public float m_version;
	
	[HideInInspector][SerializeField]
	public string m_key;
	
	public Vector2 m_resolution;
	
	public Vector3 m_position = Vector3.zero;
	
	public Vector3 m_scale = Vector3.one;
	
	public Texture m_texture;
	public Rect m_pixelInset;
	public bool m_disableGUITexture;
	public Color m_GUITextureColor;
	/// <summary>
	/// When false, GUIResManager.SwitchState takes the live texture color into this state instead
	/// of applying m_GUITextureColor, then sets this true.
	/// </summary>
	public bool m_GUITextureColorSet = false;
	
	public Font m_font;
	public bool m_disableGUIText;

	public float m_cameraOrthSize = 100;
	
	public GUIResState()
	{}
	
	public GUIResState(Vector2 resolution, Transform pTransform, GUITexture guiTexture, GUIText guiText, Camera camera)
	{
		Update(resolution, pTransform, guiTexture, guiText, camera);
	}
	
	/// <summary>
	/// Resolution, position and scale are kept; both GUI elements end up disabled.
	/// </summary>
	public void ZeroOut()
	{
		m_font = null;
		m_texture = null;
		m_pixelInset = new Rect(0,0,0,0);
		m_disableGUITexture = true;
		m_disableGUIText = true;
		m_cameraOrthSize = 0f;
		m_GUITextureColor = Color.clear;
		
		UpdateName();
	}
	
	public GUIResState GetCopy()
	{
		GUIResState ret = new GUIResState();
		ret.Update(this);
		return ret;
	}
	
	public void Update(Vector2 p_resolution)
	{
		m_resolution = p_resolution;
		
		UpdateName();
	}

	/// <summary>
	/// A null texture, null text or a non-orthographic camera leaves its fields as they were, so
	/// after GetCopy those values carry over from the copied state.
	/// </summary>
	public void Update(Vector2 resolution, Transform pTransform, GUITexture guiTexture, GUIText guiText, Camera pCamera)
	{
		m_version = s_latestVersion;
		
		m_resolution = resolution;
		
		// transform
		m_position = pTransform.localPosition;
		m_scale = pTransform.localScale;
		
		if(guiTexture != null)
		{
			m_texture = guiTexture.texture;
			m_pixelInset = guiTexture.pixelInset;
			m_disableGUITexture = !guiTexture.enabled;
			m_GUITextureColor = guiTexture.color;
			m_GUITextureColorSet = true;
		}
		
		if(guiText != null)
		{
			m_font = guiText.font;
			m_disableGUIText = !guiText.enabled; 
		}
		
		if(pCamera != null && pCamera.isOrthoGraphic)
		{
			m_cameraOrthSize = pCamera.orthographicSize;
		}
		
		UpdateName();
	}
	
	public void Update(GUIResState state)
	{
		m_version = state.m_version;
		
		m_resolution = state.m_resolution;
		m_position = state.m_position;
		m_scale = state.m_scale;
		
		m_font = state.m_font;
		
		m_texture = state.m_texture;
		m_pixelInset = state.m_pixelInset;
		m_disableGUITexture = state.m_disableGUITexture;
		
		m_disableGUIText = state.m_disableGUIText;
		
		m_cameraOrthSize = state.m_cameraOrthSize;
		
		m_GUITextureColor = state.m_GUITextureColor;
		
		UpdateName();
	}
	
	public void UpdateName()
	{
		// Casting truncates, e.g. a resolution of (1024.7, 768) gives the key "1024x768".
		m_key = ((int)m_resolution.x) + "x" + ((int)m_resolution.y);
		m_name = string.Empty + m_key;
	}
}
