using UnityEngine;

/// <summary>
/// On-screen finger marker under a pixel-sized orthographic GUI camera (one unit a pixel, the
/// screen centre at the marker's start position). It follows the first touch, or the mouse.
/// </summary>
public class TrackInput : MonoBehaviour
{
	// Where the marker stood when it woke: the screen centre on the marker's plane.
	public Vector3 startPos;
	
	private void Awake()
	{
		startPos = transform.position;
	}
	
	/// <summary>
	/// Maps startPos plus a screen point in pixels to the marker's space: the screen centre goes
	/// to startPos and z is kept on the marker's plane, so distances are in pixels.
	/// </summary>
	public Vector3 ConvertToScreenPos(Vector3 p_pos)
	{
		ScreenRes l_res = ScreenHelper.Get();
		return new Vector3(p_pos.x - l_res.m_width / 2f, p_pos.y - l_res.m_height / 2f, startPos.z);
	}
	
	private void OnEnable()
	{
		Track();
	}
	
	private void Update()
	{
		Track();
	}
	
	private void Track()
	{
		Vector3 l_pos = Input.mousePosition;
		if (Input.touchCount > 0)
		{
			l_pos = Input.touches[0].position;
		}
		l_pos.z = 0f;
		transform.position = ConvertToScreenPos(startPos + l_pos);
	}
}
