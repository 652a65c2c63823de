/*
 * Slides the object in local x and y from accelerometer tilt: device x drives local y and negated
 * device y drives local x, each scaled and individually lockable. Near-level tilt eases it back to
 * the position captured in Awake, and each step is clamped so x and y stay inside their limits.
 */
using UnityEngine;

public class TiltRotateTest : MonoBehaviour
{
	public bool xLock;
	public bool yLock;
	public bool zLock;
	
	public float xScale = 1.0f;
	public float yScale = 1.0f;
	public float zScale = 1.0f;
	
	public float speed = 5.0f;
	
	public float zMin;
	public float zMax;
	
	public float yMin;
	public float yMax;
	public float xMin;
	public float xMax;
	
	public float returnScale = 1.0f;
	
	private Vector3 basePos;
	
	private float zValue;
	private float yValue;
	private float xValue;
	
	void Awake()
	{
		basePos = transform.localPosition;
	}
	
	
	void Update()
	{
		Vector3 rotateAxis = Vector3.zero;
		if(!yLock)
			rotateAxis.y = Input.acceleration.x * yScale;
		if(!xLock)
			rotateAxis.x = -Input.acceleration.y * xScale;
		
		// Dead zone: when both tilt terms are under 0.1, the object eases back toward its Awake
		// position instead of moving.
		if( Mathf.Abs( rotateAxis.y ) < 0.1f &&
			Mathf.Abs( rotateAxis.x ) < 0.1f )
		{
	        transform.localPosition = Vector3.Lerp( transform.localPosition, basePos, Time.deltaTime * speed * returnScale );
			return;
		}
		
		// SPEED CAP
		if( rotateAxis.sqrMagnitude > 1.0f ) { rotateAxis.Normalize(); }

		// Example: axis (0.6, 0.8), speed 5 and a 0.02 s frame give a step of (0.06, 0.08).
		Vector3 translation = rotateAxis * Time.deltaTime * speed;
		
		if(!yLock)
			if (transform.localPosition.y + translation.y > yMax)
			{
				// Each clamp shortens the step so the axis ends exactly on its limit rather than
				// past it.
				translation.y = yMax - transform.localPosition.y;
			}
		if(!yLock)
			if (transform.localPosition.y + translation.y < yMin)
			{
				translation.y = yMin - transform.localPosition.y;
			}
		
		if(!xLock)
			if (transform.localPosition.x + translation.x > xMax)
			{
				translation.x = xMax - transform.localPosition.x;
			}
		if(!xLock)
			if (transform.localPosition.x + translation.x < xMin)
			{
				translation.x = xMin - transform.localPosition.x;
			}
		

		transform.Translate(translation);
	}
}
