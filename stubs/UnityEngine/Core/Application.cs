// Stand-in for UnityEngine.Application (Unity 3.5/4.x API): level loading through the scenes EngineHost registered.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_persistentDataPath = "";
		internal static RuntimePlatform s_platform = RuntimePlatform.Android;

		/// <summary>
		/// Always false here, whereas Unity gives true when running inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Always true here; in the Unity editor it is false outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		// The player is an Android phone unless a test says otherwise.
		public static RuntimePlatform platform { get { return s_platform; } }
		public static bool isLoadingLevel { get { return EngineHost.IsLoading; } }
		public static string persistentDataPath { get { return s_persistentDataPath; } }

		public static string dataPath
		{
			get { return Path.GetDirectoryName(Path.GetFullPath(EngineHost.ResourcesFolder)); }
		}

		public static void LoadLevel(int p_index) { EngineHost.QueueLoad(p_index, false); }
		public static void LoadLevel(string p_name) { EngineHost.QueueLoad(Index(p_name), false); }
		public static void LoadLevelAdditive(string p_name) { EngineHost.QueueLoad(Index(p_name), true); }
		public static AsyncOperation LoadLevelAsync(int p_index) { return EngineHost.QueueLoad(p_index, false); }
		public static AsyncOperation LoadLevelAsync(string p_name) { return EngineHost.QueueLoad(Index(p_name), false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string p_name) { return EngineHost.QueueLoad(Index(p_name), true); }

		static int Index(string p_name)
		{
			int l_index = EngineHost.SceneIndex(p_name);
			if (l_index < 0) Debug.LogError("Level '" + p_name + "' couldn't be loaded because it has not been added to the build settings.");
			return l_index;
		}

		/// <summary>
		/// Only logs the URL, whereas Unity opens it.
		/// </summary>
		public static void OpenURL(string p_url)
		{
			Debug.Log("OpenURL: " + p_url);
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}
	}
}
