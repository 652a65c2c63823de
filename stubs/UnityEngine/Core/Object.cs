// Stand-in for UnityEngine.Object (Unity 3.5/4.x API): names, null-on-destroy, Instantiate, Destroy, Find*.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}

	public class Object
	{
		// every live object, weakly (Resources.FindObjectsOfTypeAll)
		static readonly List<WeakReference<Object>> s_all = new List<WeakReference<Object>>();
		static int s_prune = 256;

		internal string m_name = "";
		internal bool m_destroyed;
		internal bool m_dontDestroyOnLoad;

		public HideFlags hideFlags { get; set; }

		/// <summary>
		/// Objects are tracked only through weak references, so an object that nothing else
		/// references can drop out of Resources.FindObjectsOfTypeAll once it is garbage collected,
		/// whereas Unity keeps an object until it is destroyed or unloaded.
		/// </summary>
		public Object()
		{
			s_all.Add(new WeakReference<Object>(this));
			if (s_all.Count > s_prune)
			{
				s_all.RemoveAll(w => !w.TryGetTarget(out Object o) || o.m_destroyed);
				s_prune = Math.Max(256, s_all.Count * 2);
			}
		}

		public string name
		{
			get { Component l_c = this as Component; return l_c != null && l_c.m_gameObject != null ? l_c.m_gameObject.m_name : m_name; }
			set { Component l_c = this as Component; if (l_c != null && l_c.m_gameObject != null) l_c.m_gameObject.m_name = value; else m_name = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object p_other)
		{
			return this == (p_other as Object) && (p_other is Object || p_other == null);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		static bool IsNull(Object p_o)
		{
			return ReferenceEquals(p_o, null) || p_o.m_destroyed;
		}

		public static bool operator ==(Object p_a, Object p_b)
		{
			bool l_an = IsNull(p_a), l_bn = IsNull(p_b);
			if (l_an || l_bn) return l_an && l_bn;
			return ReferenceEquals(p_a, p_b);
		}

		public static bool operator !=(Object p_a, Object p_b)
		{
			return !(p_a == p_b);
		}

		public static implicit operator bool(Object p_o)
		{
			return !IsNull(p_o);
		}

		#region Instantiate / Destroy

		public static Object Instantiate(Object p_original)
		{
			return Serial.Instantiate(p_original, null, null);
		}

		public static Object Instantiate(Object p_original, Vector3 p_position, Quaternion p_rotation)
		{
			return Serial.Instantiate(p_original, p_position, p_rotation);
		}

		public static void Destroy(Object p_obj)
		{
			Destroy(p_obj, 0f);
		}

		public static void Destroy(Object p_obj, float p_t)
		{
			if (IsNull(p_obj)) return;
			EngineHost.QueueDestroy(p_obj, p_t);
		}

		public static void DestroyImmediate(Object p_obj)
		{
			if (IsNull(p_obj)) return;
			EngineHost.DestroyNow(p_obj);
		}

		public static void DontDestroyOnLoad(Object p_obj)
		{
			if (IsNull(p_obj)) return;
			GameObject l_go = p_obj as GameObject ?? (p_obj as Component)?.m_gameObject;
			(l_go ?? p_obj).m_dontDestroyOnLoad = true;
		}

		#endregion

		#region Find

		// live objects of p_type; scene objects only when active unless p_all (which also gives assets)
		internal static Array FindAll(Type p_type, bool p_all)
		{
			List<Object> l_found = new List<Object>();
			bool l_sceneType = p_type == typeof(GameObject) || typeof(Component).IsAssignableFrom(p_type);
			if (l_sceneType && !p_all)
			{
				foreach (GameObject l_go in EngineHost.AllSceneObjects())
				{
					if (!l_go.activeInHierarchy) continue;
					if (p_type == typeof(GameObject)) l_found.Add(l_go);
					else foreach (Component l_c in l_go.m_components)
					{
						if (!l_c.m_destroyed && p_type.IsInstanceOfType(l_c)) l_found.Add(l_c);
					}
				}
			}
			else
			{
				foreach (WeakReference<Object> l_w in s_all.ToArray())
				{
					if (!l_w.TryGetTarget(out Object l_o) || l_o.m_destroyed || !p_type.IsInstanceOfType(l_o)) continue;
					GameObject l_go = l_o as GameObject ?? (l_o as Component)?.m_gameObject;
					if (!p_all && (l_o is GameObject || l_o is Component) && (l_go == null || !l_go.activeInHierarchy)) continue;
					l_found.Add(l_o);
				}
			}
			Array l_result = Array.CreateInstance(p_type, l_found.Count);
			for (int i = 0; i < l_found.Count; i++) l_result.SetValue(l_found[i], i);
			return l_result;
		}

		public static Object FindObjectOfType(Type p_type)
		{
			Array l_all = FindAll(p_type, false);
			return l_all.Length > 0 ? (Object)l_all.GetValue(0) : null;
		}

		public static Object[] FindObjectsOfType(Type p_type)
		{
			return (Object[])FindAll(p_type, false);
		}

		public static Object[] FindSceneObjectsOfType(Type p_type)
		{
			return (Object[])FindAll(p_type, false);
		}

		#endregion
	}
}
