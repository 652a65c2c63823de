// The engine's own loop (no Unity API): what the Unity player does each frame, driven by the console player and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationPause, OnLevelWasLoaded, OnWillRenderObject, Count }

		static readonly Dictionary<Type, MethodInfo[]> s_methods = new Dictionary<Type, MethodInfo[]>();
		static readonly List<GameObject> s_roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<PendingLoad> s_pendingLoads = new List<PendingLoad>();
		internal static bool s_buildingAsset;
		static int s_defer;
		static float s_fixedTime;

		class PendingLoad
		{
			public int m_index;
			public bool m_additive;
			public AsyncOperation m_op;
		}

		/// <summary>Folder that Resources.Load reads (the game's Resources/).</summary>
		public static string ResourcesFolder { get; set; } = "Resources";

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Exceptions thrown by game code inside messages and coroutines (also logged).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static string LoadedLevelName { get; private set; } = "";

		public static void SetPersistentDataPath(string p_path)
		{
			Application.s_persistentDataPath = p_path;
		}

		public static void SetPlatform(RuntimePlatform p_platform)
		{
			Application.s_platform = p_platform;
		}

		/// <summary>Adds a scene; its index is the order of registration. The build runs with Awake/OnEnable held until it ends.</summary>
		public static int RegisterScene(string p_name, Action p_build)
		{
			s_scenes.Add(new KeyValuePair<string, Action>(p_name, p_build));
			return s_scenes.Count - 1;
		}

		/// <summary>Runs p_build as a scene build: Awake/OnEnable of what it creates come after it returns.</summary>
		public static void Build(Action p_build)
		{
			s_defer++;
			try
			{
				p_build();
			}
			finally
			{
				s_defer--;
			}
			if (s_defer == 0)
			{
				foreach (GameObject l_go in s_roots.ToArray()) SyncHierarchy(l_go);
			}
		}

		/// <summary>Runs one frame of p_dt seconds (unscaled).</summary>
		public static void Step(float p_dt)
		{
			Time.frameCount++;
			// Unity's realtimeSinceStartup reads the real clock, but here it only grows by the
			// p_dt given to each Step, so it follows simulated time without scaling and stands
			// still between calls.
			Time.realtimeSinceStartup += p_dt;
			Time.deltaTime = p_dt * Time.timeScale;
			Time.smoothDeltaTime = Time.frameCount == 1 ? Time.deltaTime : Time.smoothDeltaTime + (Time.deltaTime - Time.smoothDeltaTime) * 0.2f;
			float l_time = Time.time + Time.deltaTime;
			Time.time = l_time;
			// Every queued load, additive or not, is built in full here at the start of the next
			// Step, in the order it was queued, so its AsyncOperation is done one frame after the
			// request; Unity's asynchronous loads run in the background and may take several
			// frames.
			RunPendingLoads();
			RunStarts();
			float l_dt = Time.deltaTime;
			// Unity clamps a frame's delta to Time.maximumDeltaTime, which also bounds how many
			// fixed steps one frame runs; nothing is clamped here, so a Step(1f) with
			// fixedDeltaTime 0.02 runs about fifty FixedUpdate passes before Update.
			while (Time.fixedDeltaTime > 0f && s_fixedTime + Time.fixedDeltaTime <= l_time)
			{
				s_fixedTime += Time.fixedDeltaTime;
				Time.time = s_fixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				RunStarts();
				SendAll(Msg.FixedUpdate);
				Coroutine.Run(Coroutine.Wait.FixedUpdate);
			}
			Time.time = l_time;
			Time.deltaTime = l_dt;
			RunStarts();
			SendAll(Msg.Update);
			Coroutine.Run(Coroutine.Wait.Frame);
			RunStarts();
			SendAll(Msg.LateUpdate);
			Render();
			RunDestroys();
			Coroutine.Run(Coroutine.Wait.EndOfFrame);
			RunDestroys();
			s_behaviours.RemoveAll(b => b.m_destroyed);
			EndInputFrame();
		}

		/// <summary>Sends OnApplicationPause(p_paused) to the active behaviours.</summary>
		public static void Pause(bool p_paused)
		{
			SendAll(Msg.OnApplicationPause, p_paused);
		}

		/// <summary>Destroys every object and forgets scenes, caches, pending work and time.</summary>
		public static void Reset()
		{
			foreach (GameObject l_go in s_roots.ToArray()) DestroyNow(l_go);
			foreach (ScriptableObject l_so in s_scriptables.ToArray()) DestroyNow(l_so);
			s_roots.Clear();
			s_behaviours.Clear();
			s_scriptables.Clear();
			s_destroyQueue.Clear();
			s_scenes.Clear();
			s_pendingLoads.Clear();
			Coroutine.Clear();
			Resources.ClearCache();
			Exceptions.Clear();
			s_defer = 0;
			s_buildingAsset = false;
			s_fixedTime = 0f;
			QuitRequested = false;
			LoadedLevelName = "";
			Time.time = Time.deltaTime = Time.smoothDeltaTime = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
		}

		#region Messages

		internal static MethodInfo Method(Type p_type, Msg p_msg)
		{
			if (!s_methods.TryGetValue(p_type, out MethodInfo[] l_found))
			{
				l_found = new MethodInfo[(int)Msg.Count];
				for (int i = 0; i < l_found.Length; i++)
				{
					string l_name = ((Msg)i).ToString();
					int l_params = i == (int)Msg.OnApplicationPause || i == (int)Msg.OnLevelWasLoaded ? 1 : 0;
					for (Type l_t = p_type; l_t != null && l_t != typeof(Object) && l_found[i] == null; l_t = l_t.BaseType)
					{
						foreach (MethodInfo l_m in l_t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (l_m.Name == l_name && l_m.GetParameters().Length == l_params && !l_m.IsGenericMethodDefinition)
							{
								l_found[i] = l_m;
								break;
							}
						}
					}
				}
				s_methods[p_type] = l_found;
			}
			return l_found[(int)p_msg];
		}

		internal static void Send(Object p_target, Msg p_msg, object p_arg = null)
		{
			MethodInfo l_m = Method(p_target.GetType(), p_msg);
			if (l_m == null) return;
			try
			{
				object l_result = l_m.Invoke(p_target, BindingFlags.DoNotWrapExceptions, null, p_arg != null ? new[] { p_arg } : null, null);
				// Any message that returns IEnumerator is started as a coroutine here, Update,
				// LateUpdate and FixedUpdate included; Unity lets Start be a coroutine but reports
				// an error for an Update written as one.
				if (l_result is IEnumerator l_routine && p_target is MonoBehaviour l_mb) l_mb.StartCoroutine(l_routine);
			}
			catch (Exception l_e)
			{
				ReportException(l_e);
			}
		}

		internal static void ReportException(Exception p_e)
		{
			Exceptions.Add(p_e);
			Debug.LogError(p_e.ToString());
		}

		static void SendAll(Msg p_msg, object p_arg = null)
		{
			foreach (MonoBehaviour l_mb in s_behaviours.ToArray())
			{
				if (l_mb.m_destroyed || !l_mb.m_enableSent) continue;
				if ((p_msg == Msg.Update || p_msg == Msg.LateUpdate || p_msg == Msg.FixedUpdate) && !l_mb.m_started) continue;
				Send(l_mb, p_msg, p_arg);
			}
		}

		// nothing is drawn, but each enabled camera, in depth order, tells the scripts of the renderers it sees (OnWillRenderObject)
		static void Render()
		{
			List<MonoBehaviour> l_told = s_behaviours.FindAll(b => !b.m_destroyed && b.m_enableSent && Method(b.GetType(), Msg.OnWillRenderObject) != null);
			if (l_told.Count == 0) return;
			List<Camera> l_cameras = new List<Camera>((Camera[])Object.FindObjectsOfType(typeof(Camera)));
			l_cameras.RemoveAll(c => !c.enabled);
			l_cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
			foreach (Camera l_camera in l_cameras)
			{
				Camera.s_current = l_camera;
				foreach (MonoBehaviour l_mb in l_told)
				{
					Renderer l_renderer = l_mb.m_destroyed ? null : l_mb.GetComponent<Renderer>();
					if (l_renderer != null && l_renderer.isVisible && (l_camera.cullingMask & (1 << l_mb.gameObject.layer)) != 0) Send(l_mb, Msg.OnWillRenderObject);
				}
			}
			Camera.s_current = null;
		}

		static void RunStarts()
		{
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour l_mb = s_behaviours[i];
				if (l_mb.m_started || l_mb.m_destroyed || !l_mb.m_enableSent) continue;
				l_mb.m_started = true;
				Send(l_mb, Msg.Start);
			}
		}

		// brings a component's messages in line with its state: Awake once active, OnEnable/OnDisable as enabled and active change
		internal static void SyncComponent(Component p_c)
		{
			GameObject l_go = p_c.m_gameObject;
			if (s_defer > 0 || p_c.m_destroyed || l_go == null || l_go.m_isAsset) return;
			Behaviour l_b = p_c as Behaviour;
			if (!l_go.activeInHierarchy)
			{
				if (l_b != null && l_b.m_enableSent)
				{
					l_b.m_enableSent = false;
					Send(l_b, Msg.OnDisable);
				}
				if (p_c is MonoBehaviour l_stopped && l_stopped.m_coroutines.Count > 0) l_stopped.StopAllCoroutines();
				return;
			}
			if (!p_c.m_awoken)
			{
				p_c.m_awoken = true;
				if (p_c is MonoBehaviour l_mb) s_behaviours.Add(l_mb);
				Send(p_c, Msg.Awake);
				if (p_c.m_destroyed || !l_go.activeInHierarchy) return;
			}
			if (l_b == null) return;
			bool l_want = l_b.m_enabled;
			if (l_want && !l_b.m_enableSent)
			{
				l_b.m_enableSent = true;
				Send(l_b, Msg.OnEnable);
			}
			else if (!l_want && l_b.m_enableSent)
			{
				l_b.m_enableSent = false;
				Send(l_b, Msg.OnDisable);
			}
		}

		internal static void SyncHierarchy(GameObject p_go)
		{
			if (s_defer > 0 || p_go.m_destroyed || p_go.m_isAsset) return;
			for (int i = 0; i < p_go.m_components.Count; i++) SyncComponent(p_go.m_components[i]);
			foreach (Transform l_child in p_go.m_transform.m_children.ToArray()) SyncHierarchy(l_child.m_gameObject);
		}

		#endregion

		#region Registry

		internal static void AddRoot(GameObject p_go)
		{
			if (s_roots.FindIndex(g => ReferenceEquals(g, p_go)) < 0) s_roots.Add(p_go);
		}

		internal static void RemoveRoot(GameObject p_go)
		{
			RemoveRef(s_roots, p_go);
		}

		internal static void AddScriptable(ScriptableObject p_so)
		{
			s_scriptables.Add(p_so);
			Send(p_so, Msg.Awake);
			if (p_so.m_destroyed) return;
			p_so.m_enableSent = true;
			Send(p_so, Msg.OnEnable);
		}

		// removal by reference: destroyed objects compare equal to each other
		internal static void RemoveRef<T>(List<T> p_list, T p_item) where T : class
		{
			int l_index = p_list.FindIndex(x => ReferenceEquals(x, p_item));
			if (l_index >= 0) p_list.RemoveAt(l_index);
		}

		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			List<GameObject> l_all = new List<GameObject>();
			foreach (GameObject l_root in s_roots.ToArray()) Collect(l_root.m_transform, l_all);
			return l_all;
		}

		static void Collect(Transform p_t, List<GameObject> p_all)
		{
			p_all.Add(p_t.m_gameObject);
			foreach (Transform l_child in p_t.m_children) Collect(l_child, p_all);
		}

		#endregion

		#region Destroy

		internal static void QueueDestroy(Object p_obj, float p_delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(p_obj, Time.time + p_delay));
		}

		static void RunDestroys()
		{
			for (int i = 0; i < s_destroyQueue.Count; i++)
			{
				KeyValuePair<Object, float> l_entry = s_destroyQueue[i];
				if (l_entry.Value > Time.time) continue;
				s_destroyQueue.RemoveAt(i--);
				if (l_entry.Key) DestroyNow(l_entry.Key);
			}
		}

		internal static void DestroyNow(Object p_obj)
		{
			if (p_obj.m_destroyed) return;
			if (p_obj is GameObject l_go)
			{
				DestroyGameObject(l_go);
				if (l_go.m_transform.m_parent != null) RemoveRef(l_go.m_transform.m_parent.m_children, l_go.m_transform);
				else RemoveRef(s_roots, l_go);
			}
			else if (p_obj is Transform l_t)
			{
				Debug.LogWarning("Can't destroy Transform component of '" + l_t.name + "'.");
			}
			else if (p_obj is Component l_c)
			{
				DestroyComponent(l_c);
				if (l_c.m_gameObject != null) RemoveRef(l_c.m_gameObject.m_components, l_c);
			}
			else if (p_obj is ScriptableObject l_so)
			{
				if (l_so.m_enableSent)
				{
					l_so.m_enableSent = false;
					Send(l_so, Msg.OnDisable);
				}
				Send(l_so, Msg.OnDestroy);
				l_so.m_destroyed = true;
				RemoveRef(s_scriptables, l_so);
			}
			else
			{
				p_obj.m_destroyed = true;
			}
		}

		static void DestroyGameObject(GameObject p_go)
		{
			foreach (Component l_c in p_go.m_components.ToArray()) DestroyComponent(l_c);
			foreach (Transform l_child in p_go.m_transform.m_children.ToArray()) DestroyGameObject(l_child.m_gameObject);
			p_go.m_destroyed = true;
		}

		static void DestroyComponent(Component p_c)
		{
			if (p_c.m_destroyed) return;
			if (p_c is Behaviour l_b && l_b.m_enableSent)
			{
				l_b.m_enableSent = false;
				Send(l_b, Msg.OnDisable);
			}
			if (p_c is MonoBehaviour l_mb) l_mb.StopAllCoroutines();
			if (p_c.m_awoken) Send(p_c, Msg.OnDestroy);
			p_c.m_destroyed = true;
		}

		#endregion

		#region Levels

		internal static int SceneIndex(string p_name)
		{
			for (int i = 0; i < s_scenes.Count; i++)
			{
				if (s_scenes[i].Key == p_name) return i;
			}
			return -1;
		}

		internal static bool IsLoading { get { return s_pendingLoads.Count > 0; } }

		internal static AsyncOperation QueueLoad(int p_index, bool p_additive)
		{
			AsyncOperation l_op = new AsyncOperation();
			if (p_index < 0 || p_index >= s_scenes.Count)
			{
				if (p_index >= 0) Debug.LogError("Level " + p_index + " couldn't be loaded because it has not been added to the build settings.");
				l_op.m_isDone = true;
				return l_op;
			}
			s_pendingLoads.Add(new PendingLoad { m_index = p_index, m_additive = p_additive, m_op = l_op });
			return l_op;
		}

		static void RunPendingLoads()
		{
			while (s_pendingLoads.Count > 0)
			{
				PendingLoad l_load = s_pendingLoads[0];
				s_pendingLoads.RemoveAt(0);
				LoadNow(l_load.m_index, l_load.m_additive);
				l_load.m_op.m_isDone = true;
			}
		}

		static bool Kept(GameObject p_go)
		{
			return p_go.m_dontDestroyOnLoad || (p_go.hideFlags & HideFlags.DontSave) != 0;
		}

		static void LoadNow(int p_index, bool p_additive)
		{
			if (!p_additive)
			{
				foreach (GameObject l_go in s_roots.ToArray())
				{
					if (Kept(l_go)) continue;
					foreach (GameObject l_kept in AllSceneObjects())
					{
						if (Kept(l_kept) && l_kept.m_transform.root == l_go.m_transform) l_kept.m_transform.parent = null;
					}
					DestroyNow(l_go);
				}
				LoadedLevelName = s_scenes[p_index].Key;
			}
			Build(s_scenes[p_index].Value);
			if (!p_additive) SendAll(Msg.OnLevelWasLoaded, p_index);
		}

		#endregion
	}
}
