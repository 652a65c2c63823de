/*
 * Keeps one shared list of the GUITexture of every enabled object carrying this component:
 * enabling adds the texture, disabling removes it, and Get hands out the list itself. The static
 * OnGUIRender coroutine, when some caller runs it, draws a red diagonal across each registered
 * texture's screen rectangle once a second.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[AddComponentMenu("GUI/Dead Zone Register")]
public class DeadZoneRegister : MonoBehaviour
{
	/// <summary>
	/// Null until first use or after Clear; Get and OnEnable both create it on demand.
	/// </summary>
	private static List<GUITexture> s_deadZoneGUIs = null;
	
	public static List<GUITexture> Get()
	{
		if ( s_deadZoneGUIs == null ) 
		{
			s_deadZoneGUIs = new List<GUITexture> ( );
		}
		return s_deadZoneGUIs;
	}
	
	public static void Clear()
	{
		s_deadZoneGUIs.Clear ( );
		s_deadZoneGUIs.TrimExcess ( );
		s_deadZoneGUIs = null;
	}
	
	public static void Initialize()
	{
		s_deadZoneGUIs = new List<GUITexture> ( );
	}

	/// <summary>
	/// Waits two seconds before the first pass, then one second between passes, and skips any pass
	/// while the list is null.
	/// </summary>
	public static IEnumerator OnGUIRender ()
	{
		yield return new WaitForSeconds ( 1f );
		while ( true ) 
		{
			yield return new WaitForSeconds ( 1f );
			if ( s_deadZoneGUIs == null ) continue;
			
			foreach ( GUITexture eachTexture in s_deadZoneGUIs )
			{
				Rect thisRect = eachTexture.GetScreenRect ( );
				GlobalDebug.DrawLine ( 
					new Vector3 ( thisRect.xMin, thisRect.yMin ),
					new Vector3 ( thisRect.xMax, thisRect.yMax ),
					Color.red,
					2f
					);
			}
		}
	}
	
	void OnEnable()
	{
		if ( guiTexture == null )
			return;
		
		if ( s_deadZoneGUIs == null )
		{
			s_deadZoneGUIs = new List<GUITexture> ( );
		}
		s_deadZoneGUIs.Add ( guiTexture );
	}
	
	void OnDisable()
	{
		if ( guiTexture == null )
			return;
		if ( s_deadZoneGUIs == null || s_deadZoneGUIs.Count == 0 ) return;
		
		if ( s_deadZoneGUIs.Contains ( guiTexture ) == false )
			return;
		s_deadZoneGUIs.Remove ( guiTexture );
	}
}
