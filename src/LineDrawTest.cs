/*
 * Draws a fixed diagonal from the origin, as a gizmo and every frame through GlobalDebug, plus a
 * red downward ray lasting 2 seconds.
 */
using UnityEngine;

public class LineDrawTest : MonoBehaviour {

	public LineDrawTest()
	{
	}
	
	
    public void OnDrawGizmos()
    {
        Gizmos.DrawLine( Vector3.zero, Vector3.one*100 );
    }

    public void Update()
    {
        GlobalDebug.DrawLine( Vector3.zero, Vector3.one*100, Color.red, 2.0f );
        GlobalDebug.DrawRay( Vector3.zero, Vector3.down*100, Color.red, 2.0f );
    }
}
