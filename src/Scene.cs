/*
 * Keeps a static list of scenes, each holding parallel lists of lowercase keys and their scene
 * file paths, with entry 0 being the scene's fallback. The static lookups (Get, GetFromPath,
 * GetPath, GetLoadName, GetDataStrings) load the list on first use: Initialize reads and decrypts
 * the build-scene data file, and SetFromDataString feeds each line to the static Set. m_scenes and
 * m_sceneNames are parallel, so one index names one scene, and names are stored lowercase.
 * GetDataString writes the same tab-separated lines that SetFromDataString reads back.
 */
using MitaRa.IO;
using UnityEngine;
using System;
using System.Collections.Generic;

public class Scene
{
	public static string m_saveLoadPath = "data/BuildSettingsScenes/_BuildSceneData_";
	public static List<Scene> m_scenes;
	/// <summary>
	/// Lowercased names, kept index-for-index with m_scenes.
	/// </summary>
	public static List<string> m_sceneNames;

	public string m_name;
	public List<string> m_keys;
	public List<string> m_paths;

	private static bool m_initialized = false;

	public Scene(string pName)
	{
		m_name = pName;
	}

    private bool IsValid()
    {
        if (m_paths == null || m_paths.Count == 0)
        {
            return false;
        }

        return true;
    }
	
	public string GetDataString()
	{
		string result = string.Empty;
		
		if (m_keys == null)
		{
			return result;
		}
		
		for (int i = 0; i < m_keys.Count; i++)
		{
			if (i != 0)
			{
                result += "\n";
			}
			
			string isfallback = "0";
			string fallbackSelect = "1";
			if (i == 0)
			{
				isfallback = "1";
				fallbackSelect = "1";
			}
			
			result += "\t"+fallbackSelect;
			result += "\t\""+ m_name +"\"";
			result += "\t\""+ m_keys[i] +"\"";
			result += "\t"+ isfallback;
			result += "\t\""+ m_paths[i] +"\"";
		}
		return result;
	}

	// pIsFallback this path '.unity' file is the best match pProvided there is no exact path match
	public void Set(string pKey, string pPath, bool pIsFallback)
	{
		Set (pKey, pPath, pIsFallback, false);
	}

	/// <summary>
	/// A fallback entry is moved or inserted at index 0, and other keys are appended with their
	/// path filled in. p_replace drops every earlier key and path first. Empty key or path is
	/// ignored.
	/// </summary>
	public void Set(string p_key, string p_path, bool p_isFallBack, bool p_replace)
	{
		if (p_key == string.Empty || p_path == string.Empty)
		{
			return;
		}

		if (m_keys == null || p_replace)
        {
            m_keys = new List<string>();
        }
        if (m_paths == null || p_replace)
        {
            m_paths = new List<string>();
        }

        int keyIndex = m_keys.IndexOf(p_key);
		// A new fallback key skips this append and keeps index -1, so the fallback branch only
		// inserts it.
		if (keyIndex == -1 && !p_isFallBack)
		{
			// add a new one
			keyIndex = m_keys.Count;
			m_keys.Add(p_key);
			m_paths.Add(string.Empty);
		}

		if (p_isFallBack)
		{
			// We want this added to front of list so we always overwrite key at this point
			if (keyIndex != -1)
			{
				// already there
				m_paths.RemoveAt(keyIndex);
				m_keys.RemoveAt(keyIndex);
			}
			m_paths.Insert(0, p_path);
			m_keys.Insert(0, p_key);
		}
		else
		{
			m_paths[keyIndex] = p_path;
		}
	}

	/// <summary>
	/// An unknown key yields the fallback at index 0 when asked for, otherwise an empty string.
	/// </summary>
	public string GetPath(string pKey, bool pUseFallback)
	{
        if (!IsValid())
        {
            return string.Empty;
        }
		int index = m_keys.IndexOf(pKey);
		if (index == -1)
		{
			if (pUseFallback)
			{
				// this is the fallback return it
				return m_paths[0];
			}
			// no key no pway dude
			return string.Empty;
		}
		
		return m_paths[index];
	}

    public List<string> GetScenePaths()
    {
        if (m_paths == null || m_paths.Count == 0)
        {
            return new List <string> ();
        }

        return new List<string>(m_paths);
    }

	public static void Set(string pName, string pKey, string pPath, bool pIsFallback)
	{
		Scene scene = Get(pName);
		bool isNew = scene == null;
		if (isNew)
		{
			// there was no scene by name so lazily initialize what we have.
			scene = new Scene(pName);
		}

		// Keys are lowercased here, which matches the lowercasing in the static GetPath.
		scene.Set(pKey.ToLower(), pPath, pIsFallback);

		if (m_sceneNames == null)
        {
            m_sceneNames = new List<string>();
        }
        if (m_scenes == null)
        {
            m_scenes = new List<Scene>();
        }

        if (isNew)
        {
            m_sceneNames.Add(pName.ToLower());
            m_scenes.Add(scene);
        }
	}

	public static Scene Get(string pName)
	{
		if (!m_initialized)
		{
			Initialize ();
		}

		if (m_sceneNames == null || m_sceneNames.Count == 0)
		{
			return null;
		}
		
		if (m_scenes == null || m_scenes.Count == 0)
		{
			return null;
		}

		int index = m_sceneNames.IndexOf(pName.ToLower());
		
		if (index == -1)
		{
            return null;
		}
		
		return m_scenes[index];
	}

    public static Scene GetFromPath(string pPath)
    {
        if (!m_initialized)
        {
            Initialize();
        }

        if (m_sceneNames == null || m_sceneNames.Count == 0)
        {
            return null;
        }

        if (m_scenes == null || m_scenes.Count == 0)
        {
            return null;
        }


        for (int i = 0; i < m_scenes.Count; i++)
        {
            // Exact, case-sensitive match against the stored paths.
            if (m_scenes[i].m_paths.Contains(pPath))
            {
                return m_scenes[i];
            }
        }

        // there was no scene with this path
        return null;
    }
	
	private static void Initialize()
	{
		// Set before loading because SetFromDataString calls Set, which calls Get; with the flag
		// still false, that Get would call Initialize again.
		m_initialized = true;

        string data = CryptoHelper.Decrypt(FileIO.Read(m_saveLoadPath));
		SetFromDataString(data);
	}

    // will auto trim the directory paths off of the pPath if we actually find an exact match in the dat file
	public static string GetLoadName (string pName, string pKey, bool pUseFallback)
	{
		if (!m_initialized)
		{
			Initialize ();
		}

		string path = GetPath(pName, pKey, pUseFallback);

        if (path == string.Empty)
	    {
            return path;
	    }

	    // "Assets/Scenes/Menu.unity" has its last '/' at 13, so the name starts at 14 and runs 24
	    // - 14 - 6 = 4 characters, giving "Menu".
	    int directoryLimiter = path.LastIndexOf('/');
	    string ext = ".unity";
	    directoryLimiter += 1;

        // A path with no '/' gives -1 + 1 = 0 here.
        if (directoryLimiter == 0 )
	    {
	        GlobalDebug.LogWarning(pName + " Scene doesn't exist!");
            return string.Empty;
	    }

        return path.Substring(directoryLimiter, path.Length - directoryLimiter - ext.Length);
	}

    // returns full directory path with extension for the key and scene name in the generated 
    // scene build data
	public static string GetPath(string pName, string pKey, bool pUseFallback)
	{
		if (!m_initialized)
		{
			Initialize ();
		}
			
		Scene scene = Get(pName);
		if (scene == null)
		{
			return string.Empty;
		}
			
		pKey = pKey.ToLower();

		return scene.GetPath(pKey, pUseFallback);
	}

	public static void Clear()
	{
		m_sceneNames = null;
		m_scenes = null;
		// Marked initialized so the next lookup starts from the empty list instead of reloading
		// the file.
		m_initialized = true;
	}
	
	public static string GetDataStrings()
	{
		if (!m_initialized)
		{
			Initialize ();
		}
		
		string result = string.Empty;
		if (m_scenes == null)
		{
			return result;
		}
		
		for (int i = 0; i < m_scenes.Count; i++)
		{
			result += m_scenes[i].GetDataString();
			result += "\n";
		}
		
		return result;
	}
	
	public static void SetFromDataString(string pData)
	{
		m_scenes = new List<Scene>();
		m_sceneNames = new List<string>();

        // A line written by GetDataString starts with a tab; with empty entries removed, the
        // fields are select flag, name, key, fallback flag and path, and the select flag at 0 is
        // not read.
        int fSceneName = 1;
        int fKey = 2;
        int fIsFallback = 3;
        int fPath = 4;
        int numFields = 5;
		
		// split it to get name key bytes data!
		string[] scenes = pData.Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		foreach(string scene in scenes)
		{
			string[] dataString = scene.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			// Lines without exactly five fields are skipped; a quoted value holding a tab would
			// split into extra fields.
			if (dataString.Length != numFields)
			{
				continue;
			}


		    int isFb = 0;
			bool isFallback = false;
		    if (Int32.TryParse(dataString[fIsFallback], out isFb))
			{
				// Only "1" marks a fallback; anything else, including text that won't parse, adds
				// a normal key.
				isFallback = (isFb == 1);
			}

			string name = dataString[fSceneName].Trim("\"".ToCharArray());
			string key = dataString[fKey].Trim("\"".ToCharArray());
			string path = dataString[fPath].Trim("\"".ToCharArray());
			Set(name, key, path, isFallback);
		}
	}
}
