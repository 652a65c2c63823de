/*
 * Base for navigation elements stored as ScriptableObjects. Each one has a position, joins a
 * static list of all elements when enabled and leaves it when destroyed, and takes the NavManager
 * instance if none is set. The static helpers build and query a dictionary that finds an element
 * by the whole-number x and z of its position.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavElement : ScriptableObject, IPosition
{
	[SerializeField]
	private Vector3 m_position = new Vector3();
	public NavElementGUI m_navGUI = null;
	[SerializeField]public NavManager m_manager = null;
	public bool m_dontRegister = false;
	public bool m_notPathable = false;

	private static List<NavElement> s_allElements = null;
	/// <summary>
	/// Returns a copy, so callers can loop over it while elements register or unregister; it is
	/// null before any element registers.
	/// </summary>
	public static List<NavElement> AllElements
	{
	    get
	    {
	        if(s_allElements == null)
	            return null;
	        
			return new List<NavElement>(s_allElements);
	    }
	}

	public static void Clear()
	{
		if(s_allElements == null)
			return;

		s_allElements.Clear();
		s_allElements.TrimExcess();
		s_allElements = null;
	}

	public virtual void Register()
	{
		if(s_allElements == null)
		    s_allElements = new List<NavElement>();
		    
	    ArrayFunc.AddUniqueConfirm(ref s_allElements, this);
	}
	
	public virtual void Unregister()
	{
		// this == null catches an element that Unity has already destroyed.
		if(this == null)
			return;

		if(s_allElements == null)
			return;
		
	    s_allElements.Remove(this);
	}

    public static void SetManager(NavManager p_obj)
    {
        if(s_allElements == null || s_allElements.Count == 0)
            return;
        
        foreach(NavElement element in s_allElements)
        {
            element.m_manager = p_obj;
        }
    }
	
	public virtual void OnEnable()
	{
		Register();
		
		if(m_manager == null)
		    m_manager = NavManager.GetInstance();
	}
	
	public virtual void OnDestroy()
	{
		Unregister();
	}
	
	public Vector3 Position
	{
		get{ return m_position; }
	}
	
	public virtual void SetPosition(Vector3 p_pos)
	{
		m_position = p_pos;
	}

	public static void CacheNodes<T>(ref List<T> p_elements, ref Dictionary<int, T> r_cache)
		where T : NavElement
	{
		if(r_cache == null)
			r_cache = new Dictionary<int, T>();
		else
			r_cache.Clear();

		if(p_elements == null || p_elements.Count == 0)
			return;
		
		foreach(T element in p_elements)
		{
			// The key folds the truncated x and z into one int, and the int arithmetic wraps on
			// overflow. Truncation toward zero puts -0.5 and 0.5 in the same cell, and a later
			// element in a cell replaces the earlier one.
			int hash = 2;
			hash = hash * 314159 + (int) element.Position.x;
			hash = hash * 314159 + (int) element.Position.z;

			if(r_cache.ContainsKey(hash))
				r_cache[hash] = element;
			else
				r_cache.Add(hash, element);
		}
	}

	/// <summary>
	/// p_y is matched against the z of the cached positions.
	/// </summary>
	public static bool ExistsInCache<T>(ref Dictionary<int, T> p_cache, int p_x, int p_y)
		where T : NavElement
	{
		if(p_cache == null || p_cache.Count == 0)
			return false;
		
		int hash = 2;
		hash = hash * 314159 + p_x;
		hash = hash * 314159 + p_y;

		return p_cache.ContainsKey(hash);
	}
	
	public static T GetFromCache<T>(ref Dictionary<int, T> p_cache, Vector3 p_point)
		where T : NavElement
	{
		// Casting truncates, so a point finds only an element in the same whole-number cell.
		return GetFromCache(ref p_cache, (int) p_point.x, (int) p_point.z);
	}

	public static T GetFromCache<T>(ref Dictionary<int, T> p_cache, int p_x, int p_y)
		where T : NavElement
	{
		if(p_cache == null || p_cache.Count == 0)
			return null;
		
		int hash = 2;
		hash = hash * 314159 + p_x;
		hash = hash * 314159 + p_y;

		T element = null;
		
		if(!p_cache.TryGetValue(hash, out element))
			return null;
		
		return element;
	}
}
