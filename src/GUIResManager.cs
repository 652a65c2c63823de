using System;
using UnityEngine;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
[AddComponentMenu("GUI/Resolution Manager")]
public class GUIResManager : MonoBehaviour
{
	public bool m_dontExport = false;
	public static bool s_leftHanded = false;
	public List<GUIResState> m_guiResStates;
	
	public bool m_ignoreTexture = false;
	public bool m_applyLeftHanded = false;
	
	public bool m_android_backButton = false;
	
	public bool m_disable_android = false;
	public bool m_destroy_android = false;
	public bool m_disable_iphone = false;
	public bool m_destroy_iphone = false;
	public bool m_applyOffsetAll = false;
	public Vector3 m_offsetAll = Vector3.zero;
	
	public bool m_dontCreateNew;
	public GameObject m_positionCanvas;
	public GameObject m_scaleCanvas;
	
	public bool m_autoScaleGUI = false;
	public GameObject m_autoScaleGUICenter = null;
	public bool m_autoScaleGUIScreenSpace = false;
	public bool m_forceAutoHorizonalScale = false;
	public List<ScreenResScaleKey> m_autoScaleKeys;
	
	public float GetScaleKey()
	{
		return ScreenResScaleKey.GetScale(m_autoScaleKeys, 1f);
	}
	
	[SerializeField][HideInInspector]
	Rect m_autoScaleBasePixelInset;
	[SerializeField][HideInInspector]
	Vector3 m_autoScaleBaseScale;
	[SerializeField][HideInInspector]
	Vector3 m_autoScaleBasePos;
	[SerializeField][HideInInspector]
	Vector2 m_autoScaleBaseRes;
	
	bool m_posCanvasWasNull = true;
	Vector3 m_posCanvasOffset;
	Vector3 m_posCanvasAttachScale;
	
	bool m_scaleCanvasWasNull = true;
	Vector3 m_scaleCanvasAttachScale;
	Rect m_scaleCanvasAttachInset;
	Vector3 m_scaleCanvasAttach;
	
	static List<Vector2> validResolutions;
	public static List<Vector2> GetValidResolutions()
	{
		if(validResolutions == null)
		{
			validResolutions = new List<Vector2>();
			validResolutions.Add(Vector2.zero);
			validResolutions.Add( new Vector2( 480, 320) );
			validResolutions.Add( new Vector2( 640, 480) );
			validResolutions.Add( new Vector2( 800, 480) );
			validResolutions.Add( new Vector2( 800, 600) );
			validResolutions.Add( new Vector2( 854, 480) );
			validResolutions.Add( new Vector2( 960, 640) );
			validResolutions.Add( new Vector2( 1024, 600) );
			validResolutions.Add( new Vector2( 1024, 768) );
			validResolutions.Add( new Vector2( 1136, 640) );
			validResolutions.Add( new Vector2( 1152, 864) );
			validResolutions.Add( new Vector2( 1232, 720) );
			validResolutions.Add( new Vector2( 1280, 720) );
			validResolutions.Add( new Vector2( 1280, 752) );
			validResolutions.Add( new Vector2( 1280, 800) );
			validResolutions.Add( new Vector2( 1280, 960) );
			validResolutions.Add( new Vector2( 1360, 768) );
			validResolutions.Add( new Vector2( 1366, 768) );
			validResolutions.Add( new Vector2( 1400, 1050) );
			validResolutions.Add( new Vector2( 1440, 900) );
			validResolutions.Add( new Vector2( 1600, 900) );
			validResolutions.Add( new Vector2( 1600, 1024) );
			validResolutions.Add( new Vector2( 1600, 1200) );
			validResolutions.Add( new Vector2( 1680, 1050) );
			validResolutions.Add( new Vector2( 1920, 1200) );
			validResolutions.Add( new Vector2( 1920, 1440) );
			validResolutions.Add( new Vector2( 2048, 1536) );
			validResolutions.Add( new Vector2( 2560, 1440) );
			validResolutions.Add( new Vector2( 2560, 1600) );
		}
		return validResolutions;
	}
	
	static Vector2 GetRes()
	{
		ScreenRes screenRes = ScreenHelper.Get();
		float w = screenRes.m_width;
		float h = screenRes.m_height;
		return new Vector2(w, h);
	}
	
	static bool ResEquals(Vector2 p_resA, Vector2 p_resB)
	{
		if(Mathf.Approximately(p_resA.x, p_resB.x) 
			&& Mathf.Approximately(p_resA.y, p_resB.y))
			return true;
		return false;	
	}
	
	GUIResState GetState(Vector2 resolution)
	{
		if(m_guiResStates == null)
			return null;
		for(int i = 0; i < m_guiResStates.Count; ++i)
		{
			if(ResEquals(m_guiResStates[i].m_resolution, resolution))
			{
				return m_guiResStates[i];
			}
		}
		return null;
	}
	
	Vector2 lastRes = new Vector2();
	
	GUIResState GetClosestState(Vector2 resolution)
	{
		GUIResState s = GetState(resolution);
		if(s != null)
			return s;
		
		if(m_guiResStates == null || m_guiResStates.Count == 0)
			return null;
		
		float aspect = resolution.x / resolution.y;
		
		float d = float.MaxValue;
		int index = 0;
		if(m_guiResStates != null)
		{
			for(int i = 0; i < m_guiResStates.Count; ++i)
			{
				float aspect2 = m_guiResStates[i].m_resolution.x / m_guiResStates[i].m_resolution.y;
				float a = Mathf.Abs(aspect2 - aspect);
				if(a < d)
				{
					d = a;
					index = i;
				}
			}
		}
		
		return m_guiResStates[index];
	}
	
	void AddState(GUIResState state)
	{
		if(m_guiResStates == null)
			m_guiResStates = new List<GUIResState>();
		
		m_guiResStates.Add(state);
	}
	
	public void SwitchState(string pResolution)
	{
		char[] separators = "x".ToCharArray();
		string[] res = pResolution.Split(separators, StringSplitOptions.RemoveEmptyEntries);
		if(res.Length != 2)
			return;
		
		SwitchState(new Vector2(float.Parse(res[0]),
			float.Parse(res[1])));
	}
	
	bool m_switchingStates = false;
	
	private void DoAutoScale(Vector2 p_resolution)
	{
		if(!m_autoScaleGUI)
			return;
		float multiplier = GetScaleKey();
		
		if(guiText == null && guiTexture == null)
		{
			float scale_f = 1f;
			if(m_forceAutoHorizonalScale || p_resolution.x < p_resolution.y)
			{
				scale_f = p_resolution.x / m_autoScaleBaseRes.x * multiplier;
			}
			else
			{
				scale_f = p_resolution.y / m_autoScaleBaseRes.y * multiplier;
			}
			
			Vector3 localScale = m_autoScaleBaseScale * scale_f;
			
			Vector3 localPos = Vector3.zero;
			
			gameObject.transform.localScale = localScale;

			if(m_autoScaleGUICenter != null)
			{
				localPos = m_autoScaleGUICenter.transform.localPosition;
				Vector3 localPos2 = m_autoScaleBasePos;
				float yScaler = m_autoScaleBaseRes.y / p_resolution.y;
				float xScaler = m_autoScaleBaseRes.x / p_resolution.x;
				localPos2.x *= xScaler * scale_f;
				localPos2.y *= yScaler * scale_f;
				localPos += localPos2;
				gameObject.transform.localPosition = localPos;
			}
			
			if(m_autoScaleGUIScreenSpace)
			{
				localPos = gameObject.transform.localPosition;
				
				localPos.x = localPos.x / m_autoScaleBaseRes.x * p_resolution.x;
				localPos.y = localPos.y / m_autoScaleBaseRes.y * p_resolution.y;
				
				gameObject.transform.localPosition = localPos;
			}
		}

		if(!m_ignoreTexture && guiTexture != null)
		{
			Rect pixelInset = m_autoScaleBasePixelInset;
			float scale_f = 1f;
			
			if(m_forceAutoHorizonalScale || p_resolution.x < p_resolution.y)
			{
				scale_f = p_resolution.x / m_autoScaleBaseRes.x * multiplier;
			}
			else
			{
				scale_f = p_resolution.y / m_autoScaleBaseRes.y * multiplier;
			}
			
			pixelInset.width *= scale_f;
			pixelInset.height *= scale_f;
			
			pixelInset.x *= scale_f;
			pixelInset.y *= scale_f;
			
			guiTexture.pixelInset = pixelInset;
			
			gameObject.transform.localScale = m_autoScaleBaseScale * scale_f;
			
			if(m_autoScaleGUICenter != null)
			{
				Vector3 localPos = m_autoScaleGUICenter.transform.localPosition;
				Vector3 localPos2 = m_autoScaleBasePos;
				float yScaler = m_autoScaleBaseRes.y / p_resolution.y;
				float xScaler = m_autoScaleBaseRes.x / p_resolution.x;
				localPos2.x *= xScaler * scale_f;
				localPos2.y *= yScaler * scale_f;
				localPos += localPos2;
				gameObject.transform.localPosition = localPos;
			}
			
			if(m_applyLeftHanded && s_leftHanded)
			{
				Vector3 locPos = gameObject.transform.localPosition;
				locPos.x = 1.0f - locPos.x;
				gameObject.transform.localPosition = locPos;
			}
		}

		if(guiText != null)
		{
			float scale_f = 1f;
			
			Vector3 scale = m_autoScaleBaseScale;
			float aspectRes = m_autoScaleBaseRes.x / m_autoScaleBaseRes.y;
			float target = p_resolution.x / p_resolution.y;
			float alter = target / aspectRes;
			
			if(m_forceAutoHorizonalScale || p_resolution.x < p_resolution.y)
			{
				scale.y /= alter;
			}
			else
			{
				scale.x /= alter;
			}
			
			gameObject.transform.localScale = scale;

			if(m_forceAutoHorizonalScale || p_resolution.x < p_resolution.y)
			{
				scale_f = p_resolution.x / m_autoScaleBaseRes.x * multiplier;
			}
			else
			{
				scale_f = p_resolution.y / m_autoScaleBaseRes.y * multiplier;
			}
			
			if(m_autoScaleGUICenter != null)
			{
				Vector3 localPos = m_autoScaleGUICenter.transform.localPosition;
				Vector3 localPos2 = m_autoScaleBasePos;
				float yScaler = m_autoScaleBaseRes.y / p_resolution.y;
				float xScaler = m_autoScaleBaseRes.x / p_resolution.x;
				localPos2.x *= xScaler * scale_f;
				localPos2.y *= yScaler * scale_f;
				localPos += localPos2;
				gameObject.transform.localPosition = localPos;
			}
		}

		if(guiText != null && m_applyLeftHanded && s_leftHanded)
		{
			Vector3 locPos = gameObject.transform.localPosition;
			locPos.x = 1.0f - locPos.x;
			gameObject.transform.localPosition = locPos;
		}
		else if(guiTexture == null && !m_ignoreTexture && m_applyLeftHanded && s_leftHanded)
		{
			Vector3 locPos = gameObject.transform.localPosition;
			locPos.x = -locPos.x;
			gameObject.transform.localPosition = locPos;
		}
	}
	
	public void SwitchState(Vector2 resolution)
	{
		#if UNITY_EDITOR
		if(EditorApplication.isPlaying == false)
		{
			return;
		}
		#endif

		GUIResState s = GetState(resolution);
		if(s == null)
			return;
		
		gameObject.transform.localPosition = s.m_position;
		if(s.m_version >= 1)
			gameObject.transform.localScale = s.m_scale;
		
		if(!m_ignoreTexture && guiTexture != null)
		{
			guiTexture.texture = s.m_texture;
			guiTexture.enabled = !s.m_disableGUITexture;
			guiTexture.pixelInset = s.m_pixelInset;
			if(s.m_GUITextureColorSet)
				guiTexture.color = s.m_GUITextureColor;
			else
				s.m_GUITextureColor = guiTexture.color;
			s.m_GUITextureColorSet = true;
			
			if(m_applyLeftHanded && s_leftHanded)
			{
				Vector3 locPos = gameObject.transform.localPosition;
				locPos.x = 1.0f - locPos.x;
				gameObject.transform.localPosition = locPos;
			}
		}
		else if(guiText != null && m_applyLeftHanded && s_leftHanded)
		{
			Vector3 locPos = gameObject.transform.localPosition;
			locPos.x = 1.0f - locPos.x;
			gameObject.transform.localPosition = locPos;
		}
		else if(guiTexture == null && m_applyLeftHanded && s_leftHanded)
		{
			Vector3 locPos = gameObject.transform.localPosition;
			locPos.x = -locPos.x;
			gameObject.transform.localPosition = locPos;
		}

		if(guiText != null)
		{
			guiText.font = s.m_font;
			guiText.enabled = !s.m_disableGUIText;
		}
		
		if(s.m_version >= 1 && gameObject.camera != null && gameObject.camera.isOrthoGraphic)
		{
			gameObject.camera.orthographicSize = s.m_cameraOrthSize;
		}
	}
	
	GUIResState CreateState()
	{
		GUIResState ret = GetClosestState(GetRes());
		if(ret == null)
		{
			ret = new GUIResState(GetRes(),
				gameObject.transform,
				guiTexture,
				guiText,
				gameObject.camera);
		}
		else
		{
			ret = ret.GetCopy();
			ret.Update(GetRes(), 
				gameObject.transform,
				guiTexture,
				guiText,
				gameObject.camera);
		}
		return ret;
	}
	
	bool CheckPlatform()
	{
		if(!Application.isPlaying)
		{
			return true;
		}
		
		bool isAndroid = Application.platform == RuntimePlatform.Android;
		bool isIPhone = Application.platform == RuntimePlatform.IPhonePlayer;
		
		if((m_destroy_android && isAndroid) || (m_destroy_iphone && isIPhone))
		{
			Destroy(gameObject);
			return false;
		}
		
		if((m_disable_android && isAndroid) || (m_disable_iphone && isIPhone))
		{
			gameObject.SetActiveRecursively(false);
			return false;
		}
		
		if(m_android_backButton && isAndroid)
		{
			// we handle the Android backbutton shape
			// differently than other rollovers
			
			// we assume this is the actual shape that
			// will be checked
			
			if(guiText != null)
			{
				guiText.enabled = false;
			}
			
			if(guiTexture != null)
			{
				guiTexture.enabled = false;
			}
			
			GUIRollover rollover = GetComponent<GUIRollover>();
			if(rollover != null)
				rollover.enabled = false;
			
			GUIHitCheck hitCheck = GetComponent<GUIHitCheck>();
			if(hitCheck != null)
			{
				hitCheck.m_android_backButton = true;
			}
			
			enabled = false;
			
			return false;
		}
		
		return true;
	}
	
	void Awake()
	{
		if(CheckPlatform() == false)
			return;
		
		UpdateResolution();
	}
	
	public static void ConvertGUIText(GUIText p_text, int aX, int aY, int bX, int bY)
	{
		GameObject container = p_text.gameObject;
		
		Vector3 scale = container.transform.localScale;
		float xScaler = (float)bX / (float)aX;
		float newX = scale.x / xScaler;
		float newY = ((float)bX / (float)bY) * newX;
		Vector3 new_scale = new Vector3(newX, newY, scale.z);
		container.guiText.transform.localScale = new_scale;
	}

	bool IsValidResolution(Vector2 p_res)
	{
		List<Vector2> valid = GetValidResolutions();
		if(valid == null || valid.Count == 0)
			return false;
		int x = (int)p_res.x;
		int y = (int)p_res.y;
		foreach(Vector2 valid_res in valid)
		{
			int a = (int)valid_res.x;
			int b = (int)valid_res.y;
			if(x == a && y == b)
				return true;
		}
		return false;
	}

	public void UpdateResolution()
	{
		Vector2 res = GetRes();
		bool needsUpdate = !ResEquals(lastRes, res);
		
		if(m_switchingStates)
			return;
		
		GUIResState state = GetState(GetRes());
		GUIResState userState = GetClosestState(GetRes());
		
		GUIResState newState = CreateState();

		// we entered a new resolution, update and try again
		if(needsUpdate)
		{
			if(state != null)
			{
				SwitchState(res);
			}
			else if(userState != null)
			{
				SwitchState(userState.m_resolution);
			}
			if(m_autoScaleGUI)
			{
				DoAutoScale(res);
			}
			
			if(m_autoScaleGUI == false && state == null
				&& guiText != null 
				&& lastRes.x != 0 
				&& lastRes.y != 0)
			{
				// guitext conversion
				ConvertGUIText(guiText, 
					(int)lastRes.x, (int)lastRes.y,
					(int)res.x, (int)res.y);
			}
			
			lastRes = res;

			UpdateResolution();
			return;
		}


		// there's no state with this resolution yet
		if(state == null)
		{
			if(Application.isPlaying)
			{
				enabled = false;
			}
			else if(!m_dontCreateNew)
			{
				AddState(newState);
			}

			return;
		}


		// there's already a state with this resolution, 
		// but it doesn't match the current data
		if(state.m_position != newState.m_position
			|| state.m_scale != newState.m_scale
			|| state.m_texture != newState.m_texture
			|| state.m_pixelInset != newState.m_pixelInset
			|| state.m_disableGUITexture != newState.m_disableGUITexture
			|| state.m_GUITextureColor != newState.m_GUITextureColor
			|| state.m_disableGUIText != newState.m_disableGUIText
			|| state.m_font != newState.m_font
			|| state.m_cameraOrthSize != newState.m_cameraOrthSize
		)
		{
			state.Update(newState);
		}

		// when playing, no need to update the state any more
		if(Application.isPlaying)
		{
			enabled = false;
			return;
		}
	}
	
	void Update()
	{
		if(CheckPlatform() == false)
			return;
		UpdateResolution();
	}
}
