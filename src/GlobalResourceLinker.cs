/*
 * Maps path strings to objects from a prefab that is loaded from Resources once, on the first Get.
 * The prefab's GlobalResourceLinker lists paths and objects, which are paired by index into a
 * static dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalResourceLinker : MonoBehaviour
{
	public List<string> m_paths;
	public List<Object> m_links;
	
	static private bool s_failed = false;
	static private Dictionary<string, Object> s_links;

	private static void SetStaticProperties()
	{
		if(s_failed)
			return;
		
		s_links = new Dictionary<string, Object>();
		
		GameObject containerGO = Resources.Load("Prefabs/GlobalResourceLinker", typeof(GameObject)) as GameObject;
		
		if(containerGO == null)
		{
			// With no prefab the dictionary stays empty, so every Get returns null.
			s_failed = true;
			return;
		}
		
		GlobalResourceLinker linker = containerGO.GetComponent<GlobalResourceLinker>();
		
		if(linker == null)
			return;
		
		if(linker.m_paths == null || linker.m_links == null)
			return;
		
		for(int i = 0; i < linker.m_paths.Count; i++)
		{
			s_links.Add(linker.m_paths[i], linker.m_links[i]);
		}
	}
	
	public static Object Get(string p_path)
	{
		if(s_links == null)
			SetStaticProperties();
		
		Object obj = null;
		s_links.TryGetValue(p_path, out obj);
		
		return obj;
	}
}
