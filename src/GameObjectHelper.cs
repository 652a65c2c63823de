/*
 * Wraps Unity's object search calls so that callers get a List<T> instead of an array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectHelper {
	
	public static List<T> FindSceneObjectsOfType<T>() where T : UnityEngine.Object
	{
        T[] candidates = UnityEngine.Object.FindSceneObjectsOfType(typeof(T)) as T[];
        List<T> targets = new List<T>(candidates);
        return targets;
	}


    public static List<T> FindObjectsOfType<T>() where T : UnityEngine.Object
    {
        T[] candidates = UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[];
        List<T> targets = new List<T>(candidates);
        return targets;
    }
		
	public static List<T> FindSceneObjectsOfType<T>(bool p_includeHidden) where T : UnityEngine.Object
	{
        return new List<T>();
	}
    /// <summary>
    /// With p_includeHidden false this matches FindObjectsOfType&lt;T&gt;(); with true it uses
    /// Resources.FindObjectsOfTypeAll, which also returns inactive objects and loaded assets.
    /// </summary>
    public static List<T> FindObjectsOfType<T>(bool p_includeHidden) where T : UnityEngine.Object
    {
		if ( p_includeHidden == false )
			return FindObjectsOfType<T>();
        T[] candidates = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(T)) as T[];
        List<T> targets = new List<T>(candidates);
        return targets;
	}
}
