using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads assets by Resources path and keeps them, and instances prefabs from them.
/// </summary>
public static class PrefabLoader
{
	/// <summary>
	/// Keyed by type and path, since one path may be asked for as a Texture and as a TextAsset.
	/// </summary>
	private static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

	/// <summary>
	/// The asset at p_path, or null when there is none; misses are not kept.
	/// </summary>
	public static T Get<T>(string p_path) where T : Object
	{
		string l_key = typeof(T).Name + ":" + p_path;
		Object l_asset;
		if (!s_cache.TryGetValue(l_key, out l_asset) || l_asset == null)
		{
			l_asset = Resources.Load(p_path, typeof(T));
			if (l_asset == null)
			{
				return null;
			}
			s_cache[l_key] = l_asset;
		}
		return l_asset as T;
	}

	public static GameObject InstanceGameObject(string p_path)
	{
		GameObject l_prefab = GetPrefab(p_path);
		if (l_prefab == null)
		{
			return null;
		}
		return Object.Instantiate(l_prefab) as GameObject;
	}

	/// <summary>
	/// The clone is placed at p_position with the prefab's own rotation.
	/// </summary>
	public static GameObject InstanceGameObject(string p_path, Vector3 p_position)
	{
		GameObject l_prefab = GetPrefab(p_path);
		if (l_prefab == null)
		{
			return null;
		}
		return Object.Instantiate(l_prefab, p_position, l_prefab.transform.rotation) as GameObject;
	}

	public static void Clear()
	{
		s_cache.Clear();
	}

	private static GameObject GetPrefab(string p_path)
	{
		GameObject l_prefab = Get<GameObject>(p_path);
		if (l_prefab == null)
		{
			GlobalDebug.LogWarning("No prefab at \"" + p_path + "\"");
		}
		return l_prefab;
	}
}
