using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Horizontally dragged canvas that pages in steps of SnapX(). Page n sits at totalSlideX = n * SnapX(),
/// so pages run negative as the content moves left; totalSlideX stays inside [minX, maxX]. The
/// attached GUIs (viewport positions) are moved by every change of totalSlideX.
/// </summary>
public class SlideCanvas : MonoBehaviour
{
	public List<GameObject> m_attachedGUIs;
	public float minX;
	public float maxX;
	public float snapX = 1f;
	public float totalSlideX;
	// Speed of the snap and slide animation; the gap closes by this factor per second.
	public float m_slideSpeed = 10f;
	
	private bool m_dragging;
	private bool m_sliding;
	private float m_lastInputX;
	private float m_targetX;
	// The offset the attached GUIs have been moved by so far.
	private float m_appliedX;
	
	/// <summary>
	/// The snap step as a fraction of screen width.
	/// </summary>
	public float SnapX()
	{
		return snapX;
	}
	
	/// <summary>
	/// Back to page 0 (or the nearest page in range) at once, with any drag or slide dropped.
	/// </summary>
	public void Reset()
	{
		m_dragging = false;
		SetSnappedPosition(0);
	}
	
	public void SetSnappedPosition(int p_page)
	{
		m_targetX = SnapTarget(p_page * SnapX());
		totalSlideX = m_targetX;
		m_sliding = false;
		ApplySlide();
	}
	
	public void SetSnappedSlidePosition(int p_page)
	{
		m_targetX = SnapTarget(p_page * SnapX());
		m_dragging = false;
		m_sliding = true;
	}
	
	/// <summary>
	/// The page shown, or the one a running slide ends on; negative past the first page.
	/// </summary>
	public int GetSnappedPosition()
	{
		float l_snap = SnapX();
		if (l_snap <= 0f) { return 0; }
		float l_x = m_dragging ? SnapTarget(totalSlideX) : m_targetX;
		return Mathf.RoundToInt(l_x / l_snap);
	}
	
	private float ClampX(float p_x)
	{
		// When minX is above maxX (too few items to slide) maxX wins.
		return Mathf.Min(Mathf.Max(p_x, minX), maxX);
	}
	
	/// <summary>
	/// The nearest page position inside [minX, maxX]; without one, the clamped position.
	/// </summary>
	private float SnapTarget(float p_x)
	{
		float l_x = ClampX(p_x);
		float l_snap = SnapX();
		if (l_snap <= 0f) { return l_x; }
		float l_tolerance = l_snap * 0.001f;
		int l_page = Mathf.RoundToInt(l_x / l_snap);
		if (l_page * l_snap > maxX + l_tolerance) { l_page = Mathf.FloorToInt(maxX / l_snap + 0.001f); }
		if (l_page * l_snap < minX - l_tolerance) { l_page = Mathf.CeilToInt(minX / l_snap - 0.001f); }
		float l_pageX = l_page * l_snap;
		if (l_pageX > maxX + l_tolerance || l_pageX < minX - l_tolerance) { return l_x; }
		return l_pageX;
	}
	
	private void ApplySlide()
	{
		float l_offset = totalSlideX - m_appliedX;
		m_appliedX = totalSlideX;
		if (l_offset == 0f || m_attachedGUIs == null) { return; }
		foreach (GameObject l_go in m_attachedGUIs)
		{
			// Destroyed entries stay in the list; they compare equal to null.
			if (l_go == null) { continue; }
			Vector3 l_pos = l_go.transform.position;
			l_pos.x += l_offset;
			l_go.transform.position = l_pos;
		}
	}
	
	private void Update()
	{
		// Mouse values are the defaults; the first touch overrides them.
		Vector2 l_pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		bool l_down = Input.GetMouseButtonDown(0);
		bool l_held = Input.GetMouseButton(0);
		bool l_up = Input.GetMouseButtonUp(0);
		if (Input.touchCount > 0)
		{
			Touch l_touch = Input.touches[0];
			l_pos = l_touch.position;
			l_down = l_touch.phase == TouchPhase.Began;
			l_up = l_touch.phase == TouchPhase.Ended || l_touch.phase == TouchPhase.Canceled;
			l_held = !l_up;
		}
		
		// With a GUITexture on the canvas only a press inside it starts a drag.
		if (l_down && !m_dragging && (guiTexture == null || guiTexture.HitTest(l_pos)))
		{
			m_dragging = true;
			m_sliding = false;
			m_lastInputX = l_pos.x;
		}
		
		if (m_dragging)
		{
			// Pixels are turned into the viewport units the GUIs are placed in.
			totalSlideX = ClampX(totalSlideX + (l_pos.x - m_lastInputX) / Screen.width);
			m_lastInputX = l_pos.x;
			if (l_up || !l_held)
			{
				m_dragging = false;
				m_targetX = SnapTarget(totalSlideX);
				m_sliding = true;
			}
		}
		else if (m_sliding)
		{
			totalSlideX = Mathf.Lerp(totalSlideX, m_targetX, Mathf.Min(1f, Time.deltaTime * m_slideSpeed));
			if (Mathf.Abs(totalSlideX - m_targetX) < 0.0005f)
			{
				totalSlideX = m_targetX;
				m_sliding = false;
			}
		}
		ApplySlide();
	}
}
