/*
 * Static helpers that draw gizmo lines, plain, coloured or dashed.
 */
using UnityEngine;

public class LineGizmo {

	public LineGizmo()
	{
	}
	
	
    public static void Draw( Vector3 p_start, Vector3 p_end, Color p_color )
    {
        // The colour is set on Gizmos and not reset, so it also applies to later gizmo draws.
        Gizmos.color = p_color;
        Draw( p_start, p_end );
    }

    public static void Draw( Vector3 p_start, Vector3 p_end )
    {
        Gizmos.DrawLine( p_start , p_end );
    }

    /// <summary>
    /// Dashes and gaps are both p_dash long, and the count is truncated. Example: length 10 with
    /// dash 1 gives 5 dashes, at 0-1, 2-3, 4-5, 6-7 and 8-9.
    /// </summary>
    public static void Draw( Vector3 p_start, Vector3 p_end, float p_dash )
    {
        var dif       = (p_end - p_start);
        var mag       = dif.magnitude;
        var count     = (int)(mag / 2.0f / p_dash);
        
        var norms     = dif.normalized;
        var normScale = norms * p_dash;

        var prev      = p_start;

        for( int i=0; i<count;++i )
        {
            var v = prev + normScale;

            Gizmos.DrawLine( prev, prev + normScale );

            prev = v + normScale;
        }
    }
}
