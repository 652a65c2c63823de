// Stand-in for the Google Play OBB Downloader plugin (GooglePlayDownloader). The expansion folder
// is <persistentDataPath>/Android/obb/<package>; FetchOBB places the main expansion file there at
// once, as a finished download would (an empty file: the WWW stand-in only needs it to exist).
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public const string c_package = "com.mitara.brainsss";
	public const int c_versionCode = 1;

	// A phone may have no external storage mounted; a test may unmount it.
	public static bool s_externalStorage = true;

	public static string GetExpansionFilePath()
	{
		if (!s_externalStorage)
		{
			return null;
		}
		return Path.Combine(Application.persistentDataPath, "Android", "obb", c_package);
	}

	public static string GetMainOBBPath(string p_expansionPath)
	{
		return GetOBBPath(p_expansionPath, "main");
	}

	public static string GetPatchOBBPath(string p_expansionPath)
	{
		return GetOBBPath(p_expansionPath, "patch");
	}

	public static void FetchOBB()
	{
		string l_folder = GetExpansionFilePath();
		Directory.CreateDirectory(l_folder);
		string l_path = Path.Combine(l_folder, OBBName("main"));
		File.WriteAllBytes(l_path, new byte[0]);
		Debug.Log("[OBB] fetched " + l_path);
	}

	private static string OBBName(string p_kind)
	{
		return p_kind + "." + c_versionCode + "." + c_package + ".obb";
	}

	// The file's path when it is there, else null.
	private static string GetOBBPath(string p_expansionPath, string p_kind)
	{
		if (p_expansionPath == null)
		{
			return null;
		}
		string l_path = Path.Combine(p_expansionPath, OBBName(p_kind));
		return File.Exists(l_path) ? l_path : null;
	}
}
