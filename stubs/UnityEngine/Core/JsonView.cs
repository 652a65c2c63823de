// Loader for the views and prefabs of Resources/ (plain JSON files standing in for Unity's prefab assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class JsonView
	{
		const BindingFlags c_all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static readonly JsonDocumentOptions s_options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		// a type by name: the game's (global namespace) first, then UnityEngine's
		internal static Type FindType(string p_name)
		{
			if (string.IsNullOrEmpty(p_name)) return null;
			if (s_types.TryGetValue(p_name, out Type l_type)) return l_type;
			try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			foreach (string l_full in new[] { p_name, "UnityEngine." + p_name })
			{
				foreach (Assembly l_asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					l_type = l_asm.GetType(l_full);
					if (l_type != null) return s_types[p_name] = l_type;
				}
			}
			return null;
		}

		// p_built gets the root before its fields are read, so prefabs that refer to each other load once (as Unity's assets)
		internal static GameObject Load(string p_json, string p_name, Action<GameObject> p_built = null)
		{
			bool l_asset = EngineHost.s_buildingAsset;
			EngineHost.s_buildingAsset = true;
			try
			{
				using (JsonDocument l_doc = JsonDocument.Parse(p_json, s_options))
				{
					List<KeyValuePair<object, JsonElement>> l_fields = new List<KeyValuePair<object, JsonElement>>();
					GameObject l_root = Build(l_doc.RootElement, null, l_fields);
					p_built?.Invoke(l_root);
					foreach (KeyValuePair<object, JsonElement> l_entry in l_fields) SetFields(l_entry.Key, l_entry.Value, l_root);
					return l_root;
				}
			}
			finally
			{
				EngineHost.s_buildingAsset = l_asset;
			}
		}

		static GameObject Build(JsonElement p_el, Transform p_parent, List<KeyValuePair<object, JsonElement>> p_fields)
		{
			GameObject l_go = new GameObject(Get(p_el, "name")?.GetString() ?? "GameObject");
			if (p_parent != null) l_go.m_transform.SetParentRaw(p_parent);
			if (Get(p_el, "tag") is JsonElement l_tag) l_go.tag = l_tag.GetString();
			if (Get(p_el, "layer") is JsonElement l_layer) l_go.layer = l_layer.GetInt32();
			if (Get(p_el, "active") is JsonElement l_active) l_go.m_activeSelf = l_active.GetBoolean();
			if (Get(p_el, "isStatic") is JsonElement l_static) l_go.isStatic = l_static.GetBoolean();
			if (Get(p_el, "position") is JsonElement l_pos) l_go.m_transform.localPosition = (Vector3)Convert(l_pos, typeof(Vector3), null);
			if (Get(p_el, "rotation") is JsonElement l_rot) l_go.m_transform.localRotation = (Quaternion)Convert(l_rot, typeof(Quaternion), null);
			if (Get(p_el, "scale") is JsonElement l_scale) l_go.m_transform.localScale = (Vector3)Convert(l_scale, typeof(Vector3), null);
			if (Get(p_el, "components") is JsonElement l_comps)
			{
				foreach (JsonElement l_c in l_comps.EnumerateArray())
				{
					string l_typeName = Get(l_c, "type")?.GetString();
					Type l_type = FindType(l_typeName);
					if (l_type == null || !typeof(Component).IsAssignableFrom(l_type))
					{
						Debug.LogWarning("View '" + l_go.name + "': no component type '" + l_typeName + "'.");
						continue;
					}
					Component l_comp = l_go.AddComponent(l_type);
					if (Get(l_c, "enabled") is JsonElement l_en && l_comp is Behaviour l_b) l_b.m_enabled = l_en.GetBoolean();
					Serial.Normalize(l_comp, 0);
					if (Get(l_c, "fields") is JsonElement l_f) p_fields.Add(new KeyValuePair<object, JsonElement>(l_comp, l_f));
				}
			}
			if (Get(p_el, "children") is JsonElement l_children)
			{
				foreach (JsonElement l_child in l_children.EnumerateArray()) Build(l_child, l_go.m_transform, p_fields);
			}
			return l_go;
		}

		static JsonElement? Get(JsonElement p_el, string p_name)
		{
			return p_el.ValueKind == JsonValueKind.Object && p_el.TryGetProperty(p_name, out JsonElement l_v) ? l_v : (JsonElement?)null;
		}

		static void SetFields(object p_target, JsonElement p_fields, GameObject p_root)
		{
			foreach (JsonProperty l_p in p_fields.EnumerateObject())
			{
				Type l_type = p_target.GetType();
				FieldInfo l_field = null;
				for (Type l_t = l_type; l_t != null && l_field == null; l_t = l_t.BaseType) l_field = l_t.GetField(l_p.Name, c_all | BindingFlags.DeclaredOnly);
				PropertyInfo l_prop = l_type.GetProperty(l_p.Name, BindingFlags.Instance | BindingFlags.Public);
				// Unity's serializer fills only fields and never calls property setters; here a
				// writable public property wins whenever the same-named field is private and has
				// no SerializeField, or there is no such field.
				if (l_prop != null && l_prop.CanWrite && (l_field == null || !l_field.IsPublic && !l_field.IsDefined(typeof(SerializeField), false)))
				{
					l_prop.SetValue(p_target, Convert(l_p.Value, l_prop.PropertyType, p_root));
				}
				else if (l_field != null)
				{
					// Unity serializes only public fields and fields marked SerializeField, but
					// here any field found up the type chain is written, private or not.
					l_field.SetValue(p_target, Convert(l_p.Value, l_field.FieldType, p_root));
				}
				else
				{
					Debug.LogWarning("View '" + p_root.name + "': " + l_type.Name + " has no field '" + l_p.Name + "'.");
				}
			}
		}

		static float F(JsonElement p_a, int p_i, float p_default)
		{
			return p_i < p_a.GetArrayLength() ? p_a[p_i].GetSingle() : p_default;
		}

		static object Convert(JsonElement p_v, Type p_type, GameObject p_root)
		{
			// A JSON null leaves strings, lists, arrays and class fields null here, whereas
			// Unity's serializer does not store null for these and gives an empty or new value
			// instead.
			if (p_v.ValueKind == JsonValueKind.Null) return p_type.IsValueType ? Activator.CreateInstance(p_type) : null;
			if (p_type == typeof(string)) return p_v.ValueKind == JsonValueKind.String ? p_v.GetString() : p_v.GetRawText();
			if (p_type == typeof(bool)) return p_v.GetBoolean();
			if (p_type.IsEnum)
			{
				return p_v.ValueKind == JsonValueKind.String ? Enum.Parse(p_type, p_v.GetString(), true) : Enum.ToObject(p_type, p_v.GetInt64());
			}
			if (p_type.IsPrimitive) return System.Convert.ChangeType(p_v.GetDouble(), p_type, CultureInfo.InvariantCulture);
			if (p_type == typeof(Vector2)) return new Vector2(F(p_v, 0, 0f), F(p_v, 1, 0f));
			if (p_type == typeof(Vector3)) return new Vector3(F(p_v, 0, 0f), F(p_v, 1, 0f), F(p_v, 2, 0f));
			if (p_type == typeof(Color)) return new Color(F(p_v, 0, 0f), F(p_v, 1, 0f), F(p_v, 2, 0f), F(p_v, 3, 1f));
			if (p_type == typeof(Rect)) return new Rect(F(p_v, 0, 0f), F(p_v, 1, 0f), F(p_v, 2, 0f), F(p_v, 3, 0f));
			if (p_type == typeof(Quaternion))
			{
				return p_v.GetArrayLength() == 4 ? new Quaternion(F(p_v, 0, 0f), F(p_v, 1, 0f), F(p_v, 2, 0f), F(p_v, 3, 1f)) : Quaternion.Euler(F(p_v, 0, 0f), F(p_v, 1, 0f), F(p_v, 2, 0f));
			}
			if (typeof(Object).IsAssignableFrom(p_type)) return Reference(p_v.GetString(), p_type, p_root);
			if (p_type.IsArray || p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type l_elem = p_type.IsArray ? p_type.GetElementType() : p_type.GetGenericArguments()[0];
				IList l_list = p_type.IsArray ? Array.CreateInstance(l_elem, p_v.GetArrayLength()) : (IList)Activator.CreateInstance(p_type);
				int i = 0;
				foreach (JsonElement l_e in p_v.EnumerateArray())
				{
					object l_value = Convert(l_e, l_elem, p_root);
					if (p_type.IsArray) l_list[i++] = l_value;
					else l_list.Add(l_value);
				}
				return l_list;
			}
			if (p_v.ValueKind == JsonValueKind.Number)
			{
				MethodInfo l_implicit = p_type.GetMethod("op_Implicit", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(int) }, null);
				if (l_implicit != null) return l_implicit.Invoke(null, new object[] { p_v.GetInt32() });
			}
			if (p_v.ValueKind == JsonValueKind.Object)
			{
				// Unity deserializes a custom class only when it is marked Serializable; here any
				// type given as a JSON object is created and has its fields set, with or without
				// that attribute.
				object l_obj = Serial.New(p_type);
				Serial.Normalize(l_obj, 1);
				SetFields(l_obj, p_v, p_root);
				return l_obj;
			}
			throw new FormatException("View '" + (p_root ? p_root.name : "") + "': can't read " + p_v.GetRawText() + " as " + p_type.Name);
		}

		// "#Path/To/Child" or "#Path:Type" inside the view, else a Resources path
		static Object Reference(string p_ref, Type p_type, GameObject p_root)
		{
			if (string.IsNullOrEmpty(p_ref)) return null;
			if (!p_ref.StartsWith("#"))
			{
				bool l_component = typeof(Component).IsAssignableFrom(p_type);
				Object l_asset = Resources.Load(p_ref, l_component ? typeof(GameObject) : p_type);
				if (l_asset == null) Debug.LogWarning("View '" + p_root.name + "': no resource '" + p_ref + "'.");
				return l_component ? (l_asset as GameObject)?.GetComponent(p_type) : l_asset;
			}
			string l_path = p_ref.Substring(1);
			string l_typeName = null;
			int l_colon = l_path.LastIndexOf(':');
			if (l_colon >= 0)
			{
				l_typeName = l_path.Substring(l_colon + 1);
				l_path = l_path.Substring(0, l_colon);
			}
			Transform l_t = p_root.m_transform;
			foreach (string l_part in l_path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				l_t = l_t.m_children.Find(c => c.m_gameObject.m_name == l_part);
				if (l_t == null) break;
			}
			Object l_found = null;
			if (l_t != null)
			{
				Type l_want = l_typeName != null ? FindType(l_typeName) : p_type;
				if (l_want == typeof(GameObject) || l_want == typeof(Object)) l_found = l_t.m_gameObject;
				else if (l_want != null) l_found = l_t.m_gameObject.GetComponent(l_want);
			}
			if (l_found == null) Debug.LogWarning("View '" + p_root.name + "': nothing at '" + p_ref + "'.");
			return l_found;
		}
	}
}
