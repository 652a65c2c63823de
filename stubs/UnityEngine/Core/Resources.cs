// Stand-in for UnityEngine.Resources (Unity 3.5/4.x API): reads <EngineHost.ResourcesFolder>/<path>.* from disk.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".tif", ".bmp", ".gif", ".exr" };
		static readonly string[] s_sounds = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

		public static Object Load(string p_path, Type p_type)
		{
			if (string.IsNullOrEmpty(p_path)) return null;
			string l_key = p_path + "|" + p_type.FullName;
			if (s_cache.TryGetValue(l_key, out Object l_cached) && l_cached) return l_cached;
			string l_dir = Path.Combine(EngineHost.ResourcesFolder, Path.GetDirectoryName(p_path) ?? "");
			string l_name = Path.GetFileName(p_path);
			if (!Directory.Exists(l_dir)) return null;
			List<string> l_files = new List<string>();
			foreach (StringComparison l_cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
			{
				foreach (string l_f in Directory.GetFiles(l_dir))
				{
					if (string.Equals(Path.GetFileNameWithoutExtension(l_f), l_name, l_cmp) && !l_files.Contains(l_f)) l_files.Add(l_f);
				}
			}
			l_files.Sort((a, b) => Rank(a).CompareTo(Rank(b)));
			foreach (string l_file in l_files)
			{
				Object l_o = LoadFile(l_file, l_name, p_type, l_key);
				if (l_o == null) continue;
				s_cache[l_key] = l_o;
				return l_o;
			}
			return null;
		}

		static int Rank(string p_file)
		{
			string l_ext = Path.GetExtension(p_file).ToLowerInvariant();
			return l_ext == ".json" ? 0 : l_ext == ".txt" || l_ext == ".bytes" ? 1 : 2;
		}

		static Object LoadFile(string p_file, string p_name, Type p_type, string p_key)
		{
			string l_ext = Path.GetExtension(p_file).ToLowerInvariant();
			Object l_o = null;
			if (l_ext == ".json" && p_type.IsAssignableFrom(typeof(GameObject)))
			{
				l_o = JsonView.Load(File.ReadAllText(p_file), p_name, g => s_cache[p_key] = g);
			}
			else if (Array.IndexOf(s_images, l_ext) >= 0 && p_type.IsAssignableFrom(typeof(Texture2D)))
			{
				byte[] l_b = File.ReadAllBytes(p_file);
				// Width and height are read only from a PNG header, any other image gives a 1×1
				// texture, and no pixel data is loaded for any format, unlike Unity, which imports
				// the real image.
				bool l_png = l_b.Length >= 24 && l_b[1] == 'P' && l_b[2] == 'N' && l_b[3] == 'G';
				int l_w = l_png ? (l_b[16] << 24) | (l_b[17] << 16) | (l_b[18] << 8) | l_b[19] : 1;
				int l_h = l_png ? (l_b[20] << 24) | (l_b[21] << 16) | (l_b[22] << 8) | l_b[23] : 1;
				l_o = new Texture2D(l_w, l_h, TextureFormat.RGBA32, false);
			}
			else if (Array.IndexOf(s_sounds, l_ext) >= 0 && p_type.IsAssignableFrom(typeof(AudioClip)))
			{
				l_o = new AudioClip();
			}
			else if (l_ext == ".mat" && p_type.IsAssignableFrom(typeof(Material)))
			{
				l_o = new Material(File.ReadAllText(p_file));
			}
			else if (p_type.IsAssignableFrom(typeof(TextAsset)) && (p_type == typeof(TextAsset) || l_ext != ".json"))
			{
				l_o = new TextAsset { m_bytes = File.ReadAllBytes(p_file) };
			}
			if (l_o != null) l_o.name = p_name;
			return l_o;
		}

		public static Object[] FindObjectsOfTypeAll(Type p_type)
		{
			return (Object[])Object.FindAll(p_type, true);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded here and the operation comes back already done, whereas Unity
			// frees the assets that nothing references.
			return new AsyncOperation { m_isDone = true };
		}

		public static void UnloadAsset(Object p_asset)
		{
			foreach (KeyValuePair<string, Object> l_entry in new List<KeyValuePair<string, Object>>(s_cache))
			{
				if (ReferenceEquals(l_entry.Value, p_asset)) s_cache.Remove(l_entry.Key);
			}
		}

		internal static void ClearCache()
		{
			s_cache.Clear();
		}
	}
}
