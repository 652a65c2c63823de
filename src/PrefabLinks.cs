/*
 * Looks up objects by set name and link name from the PrefabLinks component on the prefab loaded
 * from "Prefabs/PrefabLinks". The sets are read into a static list on the first Get and reused
 * afterwards; if loading fails, the list stays empty and every Get returns null.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class PrefabLinks : MonoBehaviour 
{
	[Serializable]
	public class Link
	{
		public string m_name;
		public UnityEngine.Object m_object;
	}

	[Serializable]
	public class LinkSet
	{
		public string m_name;
		public List<Link> m_links;
	}

	public List<LinkSet> m_linkSets;

	static List<LinkSet> s_linkSets;
	
	static void SetStaticProperties()
	{
		s_linkSets = new List<LinkSet>();

		GameObject linksGO = PrefabLoader.Get<GameObject>("Prefabs/PrefabLinks");
		if (linksGO == null)
			return;

		PrefabLinks script = linksGO.GetComponent<PrefabLinks>();
		if (script == null)
			return;

		if (script.m_linkSets == null)
			return;

		s_linkSets = new List<LinkSet>(script.m_linkSets);
	}
	
	public static UnityEngine.Object Get(string p_linkSet, string p_link)
	{
		if (s_linkSets == null)
			SetStaticProperties();
		
		// Sets and links are searched in list order, so with duplicate names the first match wins.
		foreach (LinkSet set in s_linkSets)
		{
			if (set.m_name != p_linkSet)
				continue;
			
			foreach (Link link in set.m_links)
			{
				if (link.m_name != p_link)
					continue;
				
				return link.m_object;
			}
		}
		
		return null;
	}
}
