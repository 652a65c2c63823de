/*
 * Static access point for an IApplicationGlobals passed to Set; DebugDraw reads false until Set
 * receives a non-null instance.
 */
using UnityEngine;

public static class ApplicationGlobals {
	
	private static IApplicationGlobals s_instance;
	
	public static void Set( IApplicationGlobals p_inAppGlobals) {
		s_instance = p_inAppGlobals;
	}
	
	public static bool DebugDraw {
		get { if ( s_instance == null ) return false; return s_instance.DebugDraw; }
	}
}
