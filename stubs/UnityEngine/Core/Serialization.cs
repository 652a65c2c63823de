// What Unity's serializer does for Instantiate and for loading views and prefabs (here plain JSON files).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serial
	{
		const BindingFlags c_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngine(Type p_type)
		{
			return p_type.Assembly == typeof(Object).Assembly;
		}

		static bool IsCore(Type p_type)
		{
			return p_type == typeof(Object) || p_type == typeof(Component) || p_type == typeof(Behaviour) || p_type == typeof(MonoBehaviour) || p_type == typeof(ScriptableObject) || p_type == typeof(object) || p_type == typeof(ValueType);
		}

		// the fields Unity would serialize: the game's public or [SerializeField] ones, the engine's own state
		internal static FieldInfo[] Fields(Type p_type)
		{
			if (s_fields.TryGetValue(p_type, out FieldInfo[] l_found)) return l_found;
			List<FieldInfo> l_list = new List<FieldInfo>();
			for (Type l_t = p_type; l_t != null && !IsCore(l_t); l_t = l_t.BaseType)
			{
				foreach (FieldInfo l_f in l_t.GetFields(c_fields))
				{
					if (l_f.IsInitOnly || l_f.IsNotSerialized || !IsSerializable(l_f.FieldType, 0)) continue;
					if (IsEngine(l_t) || l_f.IsPublic || l_f.IsDefined(typeof(SerializeField), false)) l_list.Add(l_f);
				}
			}
			return s_fields[p_type] = l_list.ToArray();
		}

		static Type ElementType(Type p_type)
		{
			if (p_type.IsArray) return p_type.GetArrayRank() == 1 ? p_type.GetElementType() : null;
			if (p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>)) return p_type.GetGenericArguments()[0];
			return null;
		}

		static bool IsSerializable(Type p_type, int p_depth)
		{
			if (p_type.IsPrimitive || p_type.IsEnum || p_type == typeof(string) || typeof(Object).IsAssignableFrom(p_type)) return true;
			Type l_elem = ElementType(p_type);
			if (l_elem != null) return p_depth == 0 && IsSerializable(l_elem, 1);
			if (p_type.IsValueType) return IsEngine(p_type) || p_type.IsSerializable;
			return p_type.IsSerializable && !p_type.IsAbstract && !p_type.IsGenericType && !typeof(Delegate).IsAssignableFrom(p_type) && p_type.Assembly != typeof(object).Assembly;
		}

		internal static object New(Type p_type)
		{
			return p_type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(p_type, true) : RuntimeHelpers.GetUninitializedObject(p_type);
		}

		// a serialized value never stays null: empty strings, arrays, lists and fresh [Serializable] objects
		internal static void Normalize(object p_target, int p_depth)
		{
			if (IsEngine(p_target.GetType()) || p_depth > 7) return;
			foreach (FieldInfo l_f in Fields(p_target.GetType()))
			{
				Type l_t = l_f.FieldType;
				if (l_f.GetValue(p_target) != null || typeof(Object).IsAssignableFrom(l_t) || l_t.IsValueType) continue;
				if (l_t == typeof(string)) l_f.SetValue(p_target, "");
				else if (l_t.IsArray) l_f.SetValue(p_target, Array.CreateInstance(l_t.GetElementType(), 0));
				else
				{
					object l_new = New(l_t);
					if (ElementType(l_t) == null) Normalize(l_new, p_depth + 1);
					l_f.SetValue(p_target, l_new);
				}
			}
		}

		#region Instantiate

		internal static Object Instantiate(Object p_original, Vector3? p_position, Quaternion? p_rotation)
		{
			if (!p_original) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject l_srcGo = p_original as GameObject ?? (p_original as Component)?.m_gameObject;
			Dictionary<Object, Object> l_map = new Dictionary<Object, Object>();
			if (l_srcGo == null)
			{
				Object l_copy = (Object)New(p_original.GetType());
				CopyFields(p_original, l_copy, l_map, 0);
				l_copy.name = p_original.name + "(Clone)";
				if (l_copy is ScriptableObject l_so) EngineHost.AddScriptable(l_so);
				return l_copy;
			}
			bool l_asset = EngineHost.s_buildingAsset;
			EngineHost.s_buildingAsset = false;
			GameObject l_root;
			List<Component> l_pairs = new List<Component>();
			try
			{
				l_root = CloneTree(l_srcGo, null, l_map, l_pairs);
				for (int i = 0; i < l_pairs.Count; i += 2) CopyFields(l_pairs[i], l_pairs[i + 1], l_map, 0);
			}
			finally
			{
				EngineHost.s_buildingAsset = l_asset;
			}
			Transform l_t = l_root.m_transform;
			l_t.localPosition = p_position ?? l_srcGo.m_transform.position;
			l_t.localRotation = p_rotation ?? l_srcGo.m_transform.rotation;
			l_root.m_name = l_srcGo.m_name + "(Clone)";
			EngineHost.SyncHierarchy(l_root);
			return l_map[p_original];
		}

		static GameObject CloneTree(GameObject p_src, Transform p_parent, Dictionary<Object, Object> p_map, List<Component> p_pairs)
		{
			GameObject l_dst = new GameObject(p_src.m_name);
			l_dst.tag = p_src.tag;
			l_dst.layer = p_src.layer;
			l_dst.isStatic = p_src.isStatic;
			l_dst.hideFlags = p_src.hideFlags;
			l_dst.m_activeSelf = p_src.m_activeSelf;
			Transform l_st = p_src.m_transform, l_dt = l_dst.m_transform;
			l_dt.localPosition = l_st.localPosition;
			l_dt.localRotation = l_st.localRotation;
			l_dt.localScale = l_st.localScale;
			if (p_parent != null) l_dt.SetParentRaw(p_parent);
			p_map[p_src] = l_dst;
			p_map[l_st] = l_dt;
			foreach (Component l_c in p_src.m_components)
			{
				if (l_c is Transform || l_c.m_destroyed) continue;
				Component l_copy = (Component)Activator.CreateInstance(l_c.GetType(), true);
				l_copy.m_gameObject = l_dst;
				if (l_copy is Behaviour l_b) l_b.m_enabled = ((Behaviour)l_c).m_enabled;
				l_dst.m_components.Add(l_copy);
				p_map[l_c] = l_copy;
				p_pairs.Add(l_c);
				p_pairs.Add(l_copy);
			}
			foreach (Transform l_child in l_st.m_children) CloneTree(l_child.m_gameObject, l_dt, p_map, p_pairs);
			return l_dst;
		}

		static void CopyFields(object p_src, object p_dst, Dictionary<Object, Object> p_map, int p_depth)
		{
			foreach (FieldInfo l_f in Fields(p_src.GetType()))
			{
				l_f.SetValue(p_dst, CopyValue(l_f.GetValue(p_src), l_f.FieldType, p_map, p_depth));
			}
			if (p_depth == 0) Normalize(p_dst, 0);
		}

		static object CopyValue(object p_value, Type p_type, Dictionary<Object, Object> p_map, int p_depth)
		{
			if (p_value == null) return null;
			if (p_value is Object l_o) return p_map.TryGetValue(l_o, out Object l_mapped) ? l_mapped : l_o;
			if (p_value is string || p_type.IsPrimitive || p_type.IsEnum) return p_value;
			Type l_elem = ElementType(p_value.GetType());
			if (l_elem != null)
			{
				IList l_src = (IList)p_value;
				IList l_dst = p_value is Array ? Array.CreateInstance(l_elem, l_src.Count) : (IList)Activator.CreateInstance(p_value.GetType());
				for (int i = 0; i < l_src.Count; i++)
				{
					object l_v = CopyValue(l_src[i], l_elem, p_map, p_depth);
					if (l_dst is Array) l_dst[i] = l_v;
					else l_dst.Add(l_v);
				}
				return l_dst;
			}
			if (p_type.IsValueType && IsEngine(p_type) || p_depth > 7) return p_value;
			object l_copy = p_type.IsValueType ? p_value : New(p_value.GetType());
			CopyFields(p_value, l_copy, p_map, p_depth + 1);
			return l_copy;
		}

		#endregion
	}
}
