/*
 * Returns a TextAsset's text loaded through PrefabLoader, warning and returning empty when it is
 * missing or empty.
 */
using UnityEngine;

namespace MitaRa.IO
{
	public static class FileIO
	{
		public static string Read(string file)
		{
			TextAsset f = PrefabLoader.Get<TextAsset>(file);
			if (f == null || f.text.Length == 0)
			{
				GlobalDebug.LogWarning("Trying to read the file \"" + file + "\" but it doesn't exist");
				return string.Empty;
			} 
			else {
				return f.text;
			}
		}
	}
}
