// Stand-in for UnityEngine.GameObject (Unity 4.x API): components, tags, layers, the active hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;

		/// <summary>
		/// Any string is accepted as a tag here; Unity logs an error when the tag is not defined in
		/// its tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here, while Unity accepts only 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string p_name)
		{
			m_name = p_name;
			m_isAsset = EngineHost.s_buildingAsset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!m_isAsset) EngineHost.AddRoot(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		#region Active

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				return !m_isAsset && ActiveChain();
			}
		}

		// activeSelf up the chain, for assets as well as scene objects
		internal bool ActiveChain()
		{
			for (Transform l_t = m_transform; l_t != null; l_t = l_t.m_parent)
			{
				if (!l_t.m_gameObject.m_activeSelf) return false;
			}
			return !m_destroyed;
		}

		// Unity 4: the getter tells whether the object is active in the scene, the setter is SetActive
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool p_value)
		{
			if (m_activeSelf == p_value) return;
			m_activeSelf = p_value;
			EngineHost.SyncHierarchy(this);
		}

		public void SetActiveRecursively(bool p_value)
		{
			SetSelfRecursively(this, p_value);
			EngineHost.SyncHierarchy(this);
		}

		static void SetSelfRecursively(GameObject p_go, bool p_value)
		{
			p_go.m_activeSelf = p_value;
			foreach (Transform l_child in p_go.m_transform.m_children.ToArray()) SetSelfRecursively(l_child.m_gameObject, p_value);
		}

		#endregion

		#region Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type p_type)
		{
			if (p_type == typeof(Transform)) return m_transform;
			foreach (RequireComponent l_req in p_type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type named by each RequireComponent is added here; Unity also
				// adds the second and third types the attribute can name.
				if (l_req.m_Type0 != null && GetComponent(l_req.m_Type0) == null) AddComponent(l_req.m_Type0);
			}
			Component l_c = (Component)Activator.CreateInstance(p_type, true);
			// as Unity's serializer leaves a new component: no serialized string, list or class is null
			Serial.Normalize(l_c, 0);
			l_c.m_gameObject = this;
			m_components.Add(l_c);
			EngineHost.SyncComponent(l_c);
			return l_c;
		}

		public Component GetComponent(Type p_type)
		{
			foreach (Component l_c in m_components)
			{
				if (!l_c.m_destroyed && p_type.IsInstanceOfType(l_c)) return l_c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string p_type)
		{
			foreach (Component l_c in m_components)
			{
				if (!l_c.m_destroyed && l_c.GetType().Name == p_type) return l_c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] l_all = GetComponentsInChildren<T>(false);
			return l_all.Length > 0 ? l_all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool p_includeInactive)
		{
			List<T> l_found = new List<T>();
			Collect(this, p_includeInactive, l_found);
			return l_found.ToArray();
		}

		static void Collect<T>(GameObject p_go, bool p_includeInactive, List<T> p_found)
		{
			if (!p_includeInactive && !p_go.ActiveChain()) return;
			foreach (Component l_c in p_go.m_components)
			{
				if (!l_c.m_destroyed && l_c is T l_t) p_found.Add(l_t);
			}
			foreach (Transform l_child in p_go.m_transform.m_children) Collect(l_child.m_gameObject, p_includeInactive, p_found);
		}

		#endregion

		public static GameObject FindGameObjectWithTag(string p_tag)
		{
			foreach (GameObject l_go in EngineHost.AllSceneObjects())
			{
				// A tag that is not defined gives null in this stub, unlike Unity, which throws.
				if (l_go.tag == p_tag && l_go.activeInHierarchy) return l_go;
			}
			return null;
		}
	}
}
