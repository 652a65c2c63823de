/*
 * Tests touch input against this object's GUITexture and exposes press and release as public flags
 * that other code polls. Each enabled instance joins a static list, so AutomateInput can feed one
 * scripted touch to all of them. Otherwise Update feeds touch 0, or the Escape key as a touch that
 * ignores position. After enabling, input is ignored for m_enableDelay seconds. Static helpers
 * disable, snapshot and restore every instance's enabled state, and GLRenderOutlines draws the hit
 * rectangle with GL lines.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu ("GUI/Hit Check")]
[ExecuteInEditMode]
public class GUIHitCheck : MonoBehaviour
{
	public bool m_wasDown; 	// Event to detect press 
	public bool m_wasHit; 	// Event to detect release
	public bool m_released;
	public bool m_maintainDown;
	public bool m_noSlideOn;
	
	public bool m_useViewpointCoords = true;
	
	public float m_enableDelay = 0.3f;	// Wait before allowing presses to go through after you enable the script. Useful for when you disable a state, then rapidly open a new state.
	
	private GUITexture thisTexture;

	public bool m_android_backButton;
	
	public Vector3 m_hitPosition;
	public Vector3 m_inputPosition;
	public float m_globalMovement;
	
	/// <summary>
	/// When set, an instance of m_trackPrefab follows the input position at depth m_trackZPos while
	/// the touch is held, and is hidden otherwise.
	/// </summary>
	public bool m_track;
	public GameObject m_trackPrefab;
	public bool m_trackDownOnly;
	public float m_trackZPos = 2000;
	public GameObject m_trackPrefabInstance;
	private Vector3 m_globalStartPos;
	
	/// <summary>
	/// Set in OnEnable and cleared by EnableDelay; while it is true, ProcessInput returns before
	/// changing any state.
	/// </summary>
	private bool m_delayBlocked;
	
	private IEnumerator EnableDelay()
	{
		if (m_enableDelay <= 0)
		{
			m_delayBlocked = false;
			yield break;
		}
		
		yield return new WaitForSeconds(m_enableDelay);
		m_delayBlocked = false;
	}
	
	private void Start()
	{
		if (thisTexture == null)
		{
			thisTexture = (GUITexture)GetComponent(typeof(GUITexture));
		}
		
		if (thisTexture == null)
		{
			// Without a GUITexture there is nothing to HitTest, so the whole GameObject is
			// switched off.
			gameObject.active = false;
		}		
	}
	
	private void OnEnable()
	{
		// Blocking is set before the coroutine starts, so no input slips through in the frame the
		// component is enabled.
		m_delayBlocked = true;
		StartCoroutine(EnableDelay());
		Register(this);
	}
	
	public void OnDisable()
	{
		// Cleared so that a component that is enabled again does not report a press left over from
		// before.
		m_wasDown = false;
		m_wasHit = false;
		Unregister(this);
	}
	
	/// <summary>
	/// Holds only enabled instances; it is created lazily and never holds duplicates.
	/// </summary>
	private static List<GUIHitCheck> s_instances;
	
	private static void Register(GUIHitCheck p_hitCheck)
	{
		if (p_hitCheck == null)
		{
			return;
		}
		
		if (s_instances == null)
		{
			s_instances = new List<GUIHitCheck>();
		}
		if (s_instances.Contains(p_hitCheck))
		{
			return;
		}
		s_instances.Add(p_hitCheck);
	}
	
	private static void Unregister(GUIHitCheck p_hitCheck) 
	{
		if (p_hitCheck == null || s_instances == null || s_instances.Count == 0 || !s_instances.Contains(p_hitCheck)) 
		{
			return;
		}
		s_instances.Remove(p_hitCheck);
	}
	
	/// <summary>
	/// Success and failure flags bypass touch handling. Otherwise p_position is in 0..1 viewport
	/// units and is scaled to ScreenHelper pixels, e.g. (0.5, 0.5) on 800x600 becomes (400, 300).
	/// </summary>
	public static void AutomateInput(TouchPhase p_phase, Vector3 p_position, bool p_levelSuccess, bool p_levelFailure, string p_params)
	{
		if (p_levelSuccess)
		{
			BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.LEVEL_SUCCESS, p_params, "LevelSuccess");
		}
		else if (p_levelFailure)
		{
			BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.LEVEL_FAILURE, p_params, "LevelFailure");
		}
		else
		{	
			BrainsssInput.BrainsssTouch touch = new BrainsssInput.BrainsssTouch(ViewportToScreen(p_position), p_phase);
			AutomateInput(touch);
		}
	}
	
	public static void AutomateInput(BrainsssInput.BrainsssTouch p_touch)
	{
		if (s_instances == null)
		{
			s_instances = new List<GUIHitCheck>();
		}
		
		foreach (GUIHitCheck s in s_instances)
		{
			s.ProcessInput(p_touch);
		}
	}
	
	private static bool s_renderOutlines;
	public bool m_renderOutlines;
	
	/// <summary>
	/// Waiting for the end of the frame lets the lines draw over the frame that has already been
	/// rendered.
	/// </summary>
	private IEnumerator DrawOutline()
	{
		yield return new WaitForEndOfFrame();
		GLRenderOutlines(true);
	}
	
	public void GLRenderOutlines(bool p_skipDisabled)
	{
		if (p_skipDisabled) 
		{
			if (gameObject == null || !gameObject.active || this == null || enabled == false)
			{
				return;
			}
		}
		var colMat = new Material("Shader \"Hidden/Alpha\" {SubShader { Pass { ZTest Always Cull Off ZWrite Off Blend One Zero Color (1,1,1,1) }}}");
		Rect r = guiTexture.GetScreenRect();
		// GL.LoadOrtho uses 0..1 coordinates, so the pixel rectangle is divided by the screen
		// size.
		Vector3 botLeft = new Vector3(r.xMin / Screen.width, r.yMin / Screen.height, 0);
		Vector3 botRight = new Vector3(r.xMax / Screen.width, r.yMin / Screen.height, 0);
		Vector3 topRight = new Vector3(r.xMax / Screen.width, r.yMax / Screen.height, 0);
		Vector3 topLeft = new Vector3(r.xMin / Screen.width, r.yMax / Screen.height, 0);
		
		
		GL.PushMatrix();
		
		// create material for drawing lines
		colMat.SetPass(0);
		
		// reset linear/ortho rendering
		GL.LoadOrtho();
		
		// set the render mode that determines what subsequent GL.Vertex3() are drawn as
		GL.Begin(GL.LINES);

		// box
		GL.Color(Color.red);
		GL.Vertex(botLeft);
		GL.Vertex(botRight);
		
		GL.Vertex(botRight);
		GL.Vertex(topRight);
		
		GL.Vertex(topRight);
		GL.Vertex(topLeft);
		
		GL.Vertex(topLeft);
		GL.Vertex(botLeft);
		
		// X
		GL.Color(Color.cyan);
		GL.Vertex(botLeft);
		GL.Vertex(topRight);
		
		GL.Vertex(topLeft);
		GL.Vertex(botRight);
		
		GL.End();
		
		GL.PopMatrix();
	}
	
	/// <summary>
	/// Divides by the ScreenHelper size rather than by Screen, the inverse of ViewportToScreen.
	/// </summary>
	private static Vector3 ScreenToViewport(Vector3 pInVec3)
	{
		pInVec3.x = pInVec3.x / ScreenHelper.Get().m_width;
		pInVec3.y = pInVec3.y / ScreenHelper.Get().m_height;
		return pInVec3;
	}
	
	private static Vector3 ViewportToScreen(Vector3 pInVec3)
	{
		pInVec3.x = pInVec3.x * ScreenHelper.Get().m_width;
		pInVec3.y = pInVec3.y * ScreenHelper.Get().m_height;
		return pInVec3;
	}
	
	private void ProcessInput(BrainsssInput.BrainsssTouch p_touch)
	{
		ProcessInput(p_touch, false);
	}
	
	/// <summary>
	/// When p_ignorePos is true, the touch counts as inside no matter where it is, as the Escape
	/// key handling uses it.
	/// </summary>
	private void ProcessInput(BrainsssInput.BrainsssTouch p_touch, bool p_ignorePos)
	{
		if (m_delayBlocked)
		{
			return;
		}
		
		bool began = false; 			// Normal Touch Began phase check
		bool btnDown = false; 			// Normal Touch moved/stationary phase check 
		bool ended = false;				// Touch release check
		// With no touch every phase stays false, so the call reaches the final branch and cancels
		// any press that is not maintained.
		Vector3 pos = -Vector3.one;
		bool touch = false;
		
		if (p_touch != null)
		{
			pos = p_touch.m_position;
			began = p_touch.m_phase == TouchPhase.Began;
			btnDown = p_touch.m_phase == TouchPhase.Moved || p_touch.m_phase == TouchPhase.Stationary;
			ended = p_touch.m_phase == TouchPhase.Ended || p_touch.m_phase == TouchPhase.Canceled;
				
			m_inputPosition = pos;
			if (m_useViewpointCoords)
			{
				m_inputPosition = ScreenToViewport(m_inputPosition);
			}
			
			// HitTest is given the raw screen position, not m_inputPosition, which may have been
			// converted to viewport units.
			touch = p_ignorePos || (thisTexture.HitTest(pos));
		}
		
		if (began || btnDown) 
		{
			if (m_track)
			{
				Vector3 pos3d = m_inputPosition;
				pos3d.z = m_trackZPos;
				
		        if (m_trackPrefabInstance == null)   // Check to see if the prefab has already been created
				{
	                m_trackPrefabInstance = Instantiate(m_trackPrefab) as GameObject;                       
				}
		        else    // If not, activate the one that already exists (this saves having to instantiate more than necessary)
                	m_trackPrefabInstance.active = true;
			
				m_trackPrefabInstance.transform.position = pos3d;				
				
			}
		} 
		else 
		{
			if (m_track && m_trackPrefabInstance != null)
			{
				m_trackPrefabInstance.active = false; 
			}
		}
		
		
		if (began)
		{
			// The start point for m_globalMovement, the drag distance.
			m_globalStartPos = m_inputPosition;
		}
		
		if (began || btnDown)
		{
			// Distance in m_inputPosition units; e.g. dragging from (0.2, 0.5) to (0.5, 0.9) gives
			// 0.5.
			m_globalMovement = (m_inputPosition - m_globalStartPos).magnitude;
		}
		
		// A finger that slides onto the texture while already held counts as a fresh press, unless
		// m_noSlideOn is set.
		if (!m_wasDown && !m_noSlideOn && btnDown)
		{
			began = true;
		}
		
		if (began && touch)
		{
			m_hitPosition = m_inputPosition;
			m_wasDown = true;
			m_released = false;
		}
		else if (ended && touch && m_wasDown)
		{
			// Releasing inside after a press inside is the only path that sets m_wasHit.
			m_hitPosition = m_inputPosition;
			m_wasHit = true;
			m_released = true;
			m_wasDown = false;
		}
		else 
		{
			// Leaving the texture without m_maintainDown, or ending anywhere other than this
			// branch, cancels the press. m_released becomes true but m_wasHit does not, and the
			// return keeps m_released set until the next call.
			if (
				(!m_maintainDown && !touch) || ended
				)
			{
				if (m_wasDown)
				{
					m_wasDown = false;
					m_released = true;
					return;
				}
			}
			// Clears the one-call events, so m_wasHit and m_released each last for a single
			// ProcessInput call.
			m_wasHit = false;
			m_released = false;
		}
	}
	
	public static void DisableAll()
	{
		List<GUIHitCheck> hitChecks = new List<GUIHitCheck>((GUIHitCheck[])FindObjectsOfType(typeof(GUIHitCheck)));
		foreach (GUIHitCheck hitCheck in hitChecks)
		{
			if ((null == hitCheck) || !hitCheck.enabled)
			{
				continue;
			}
			hitCheck.enabled = false;
		}
	}
	
	/// <summary>
	/// Maps each component found to whether it is enabled; RestoreState reapplies this map, for
	/// example after DisableAll.
	/// </summary>
	public static Dictionary<GUIHitCheck, bool> StoreState()
	{
		List<GUIHitCheck> hitChecks = new List<GUIHitCheck>((GUIHitCheck[])FindObjectsOfType(typeof(GUIHitCheck)));
		Dictionary<GUIHitCheck, bool> state = new Dictionary<GUIHitCheck, bool>();
		foreach (GUIHitCheck hitCheck in hitChecks)
		{
			if (null == hitCheck)
			{
				continue;
			}
			
			state.Add(hitCheck, hitCheck.enabled);
		}
		return state;
	}
	
	public static void RestoreState(Dictionary<GUIHitCheck, bool> p_state)
	{
		if ((null == p_state) || p_state.Count == 0)
		{
			return;
		}
		
		foreach (KeyValuePair<GUIHitCheck, bool> entry in p_state)
		{
			// Skips destroyed components and those already in the stored state, so only changed
			// ones are toggled.
			if ((null == entry.Key) || entry.Key.enabled == entry.Value)
			{
				continue;
			}
			
			entry.Key.enabled = entry.Value;
		}
	}
	
	
	private void Update()
	{
		bool ignorePos = false;
		
		// During smoke-test playback, live input is ignored and only AutomateInput drives these
		// checks.
		if (BrainsssMenuSmokeTester._instance != null && BrainsssMenuSmokeTester._instance.m_playback)
		{
			return;
		}
		
		BrainsssInput.BrainsssTouch touch = null;
		
		if (BrainsssInput.TouchCount > 0)
		{
			touch = BrainsssInput.GetTouch(0);
		}
				
		// Maps the Escape key (the Android back button) onto the touch phases with ignorePos set,
		// so a back-button check fires wherever it sits on screen.
		if (m_android_backButton) 
		{
			if (Input.GetKeyDown (KeyCode.Escape)) 
			{
				touch = new BrainsssInput.BrainsssTouch(Vector2.zero, TouchPhase.Began);
				ignorePos = true;
			} 
			else if (Input.GetKey (KeyCode.Escape)) 
			{
				ignorePos = true;
				touch = new BrainsssInput.BrainsssTouch(Vector2.zero, TouchPhase.Stationary);
			} 
			else if (Input.GetKeyUp (KeyCode.Escape)) 
			{
				ignorePos = true;
				touch = new BrainsssInput.BrainsssTouch(Vector2.zero, TouchPhase.Ended);
			}
		}
		
		// Runs every frame, even with no touch, so the release and cancel logic still runs.
		ProcessInput(touch, ignorePos);
	}
}
