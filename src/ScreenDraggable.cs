using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Slider driven by GUIHitCheck input. m_canvasPos runs from 0 to 1 and moves the attached objects
/// horizontally.
/// </summary>
[RequireComponent (typeof (GUIHitCheck))]
public class ScreenDraggable : MonoBehaviour 
{
	public float m_canvasPos;
	public float m_min;				// these get overwritten if guitexture is present!
	public float m_max;
	public float m_marginLeft;
	public float m_marginRight;

	public List<GameObject> m_attachedObjects;
	public Vector2 m_baseRes;
	private bool m_dragging = false;
	private float m_lastPos;
	private GUIHitCheck m_GUIHitCheck;

	public List<ScreenResScaleKey> m_scaleKeys;
	
	private bool m_initialized = false;
    private float m_afterDrag;

	private IEnumerator SetCanvasValueDelayed(float p_value, int p_frameDelay)
	{
		int count = 0;
		while (count < p_frameDelay)
		{
			yield return new WaitForEndOfFrame ();
			++count;
		}

		SetCanvasValue (p_value);
	}

	public bool Dragging
	{
		get{return m_dragging;}
	}

	public void SetCanvasValue(float p_value, int p_frameDelay)
	{
		if (p_frameDelay > 0)
		{
			StartCoroutine(SetCanvasValueDelayed (p_value, p_frameDelay));
		}
		else
		{
			SetCanvasValue(p_value);
		}
	}

	public void SetCanvasValue(float p_value)
	{
		Initialize ();

		float offset = p_value - m_canvasPos;
		m_canvasPos = p_value;
        // m_afterDrag is kept in step so GetXScaled(true) reports values set by code as well as by
        // dragging.
        m_afterDrag = m_canvasPos;
		ApplyOffset(offset);
	}
	
	public float GetXScaled()
	{
		return GetXScaled(false);
	}

	public float GetXScaled(bool pOnRelease)
	{
		if (!pOnRelease)
		{
			return m_canvasPos;
		}
		else
		{
			return m_afterDrag;
		}
	}

	public void Initialize ()
	{
		if (m_initialized)
		{
			return ;
		}
		m_initialized = true;

		ScreenRes res = ScreenHelper.Get()	;
		float scale = ScreenResScaleKey.GetScale(m_scaleKeys, 1f);

		// quick fix getting the current aspect ratio assuming
		Vector2 screenRes = ScreenHelper.Get().GetVec2();
		float wd = 1f;
		// The scale follows the shorter screen side compared against m_baseRes. For example, 540
		// high against a base of 1080 gives 0.5.
		if (screenRes.x < screenRes.y)
		{
			// width is shorter
			wd = screenRes.x/m_baseRes.x;//screen aspect
		}
		else
		{
            // height is shorter
			wd = screenRes.y/m_baseRes.y;//screen aspect
		}

		scale *= wd;

		// start x start with true position
		float startX = transform.position.x * res.m_width;
		float wdth = guiTexture.pixelInset.width;
		float startOfficalX = guiTexture.pixelInset.x;
		m_min = startOfficalX + startX + m_marginLeft * scale;
		// The track runs from the left margin to the width minus both margins, scaled to this
		// screen.
		m_max = m_min + wdth - (m_marginRight + m_marginLeft) * scale;

		m_GUIHitCheck = GetComponent<GUIHitCheck>();
		// A position set in the inspector is where the attached objects already are.
		m_lastPos = m_canvasPos;
		m_afterDrag = m_canvasPos;
	}

	private void Start()
	{
		Initialize();
	}

	public void ApplyOffset(float p_value)
	{
		if (p_value != 0)
		{
			// we have an offset update any stuff!
			foreach(GameObject go in m_attachedObjects)
			{
				// add the value to the attached gameobject's position
				Vector3 offset = go.transform.position;
				// A 0 to 1 offset is turned into world x by multiplying by the track width in
				// pixels and dividing by the screen width.
				offset.x += (p_value * (m_max - m_min) / UnityEngine.Screen.width);
				go.transform.position = offset;
			}
		}
		// m_lastPos always follows m_canvasPos, so the next drag only moves objects by the new
		// change.
		m_lastPos = m_canvasPos;
	}

	private void Update()
	{
        if (!m_dragging)
        {
            if (m_GUIHitCheck.m_wasDown)
            {
                m_dragging = true;
            }
        }
        else if (m_dragging)
        {
            if (m_GUIHitCheck.m_released)
            {
                m_dragging = false;
                m_afterDrag = m_canvasPos;
            }
        }

		if (m_dragging)
		{
			// The input x is mapped onto the track and clamped, so dragging past either end stops
			// at 0 or 1.
			m_canvasPos = Mathf.Clamp(((m_GUIHitCheck.m_inputPosition.x - m_min)/(m_max - m_min)), 0f, 1f);
			
			// We need to check this first as canvasPos may already have been changed by set!
			float offset = m_canvasPos - m_lastPos;

			// apply offset to the target objects
			ApplyOffset(offset);
		}
	}
}
