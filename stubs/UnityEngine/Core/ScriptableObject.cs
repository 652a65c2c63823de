// Stand-in for UnityEngine.ScriptableObject and UnityEngine.TextAsset (Unity 3.5/4.x API).
using System;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal bool m_enableSent;

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(string p_className)
		{
			Type l_type = JsonView.FindType(p_className);
			if (l_type == null || !typeof(ScriptableObject).IsAssignableFrom(l_type) || l_type.IsAbstract)
			{
				Debug.LogWarning("Instance of " + p_className + " couldn't be created because there is no script with that name.");
				return null;
			}
			return CreateInstance(l_type);
		}

		public static ScriptableObject CreateInstance(Type p_type)
		{
			ScriptableObject l_so = (ScriptableObject)Activator.CreateInstance(p_type, true);
			EngineHost.AddScriptable(l_so);
			return l_so;
		}
	}

	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];

		internal TextAsset()
		{
		}

		public byte[] bytes { get { return m_bytes; } }

		public string text
		{
			get
			{
				int l_start = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, l_start, m_bytes.Length - l_start);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
