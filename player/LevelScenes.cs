// The level scenes of the scene map, made in code as the engine would load them from the scene files: the camera
// rig, the ground on layers 10 and 31, a nav grid round a block, characters from the prefabs and the level's rules.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class LevelScenes
{
	// walkable rectangles (x0, z0, x1, z1) round a block at x -2..2, z -6..0
	static readonly int[][] s_groups = { new[] { -8, -12, 8, -6 }, new[] { -8, -6, -2, 0 }, new[] { 2, -6, 8, 0 }, new[] { -8, 0, 8, 6 } };

	/// <summary>Registers a scene for each level of the scene map under its load name (after scenes 0 and 1).</summary>
	public static void Register()
	{
		// reads the scene map
		Scene.Get(string.Empty);
		foreach (string l_name in Scene.m_sceneNames)
		{
			string l_loadName = Scene.GetLoadName(l_name, "960x640", true);
			EngineHost.RegisterScene(l_loadName, () => Build(l_loadName));
		}
	}

	static void Build(string p_name)
	{
		LevelDef l_def = LevelDef.Get(p_name);
		GameObject l_level = new GameObject(p_name);
		BrainsssLevel l_brainsss = l_level.AddComponent<BrainsssLevel>();
		l_brainsss.m_ambienceAudioClipPicker = "Ambience";
		l_brainsss.m_shakeCheck = l_level.AddComponent<ShakeCheck>();

		// camera rig: pan (x, z) > tilt > zoom (back along the view) > the camera; zoom state 1 is the start pose, with the
		// ground it sees centred on the origin (the interface's camera box starts there)
		Transform l_pan = Child("CameraPan", l_level.transform, new Vector3(0f, 0f, -7.7f));
		Transform l_tilt = Child("CameraXRotator", l_pan, Vector3.zero);
		l_tilt.localRotation = Quaternion.Euler(50f, 0f, 0f);
		Transform l_zoom = Child("CameraZoom", l_tilt, new Vector3(0f, 0f, -16f));
		GameObject l_cameraGO = Child("LevelCamera", l_zoom, Vector3.zero).gameObject;
		l_cameraGO.tag = "MainCamera";
		Camera l_camera = l_cameraGO.AddComponent<Camera>();
		l_camera.cullingMask = ~((1 << 10) | (1 << 31));
		l_brainsss.cameraPanTransform = l_pan;
		l_brainsss.cameraXRotator = l_tilt;
		l_brainsss.cameraZoomTransform = l_zoom;
		l_brainsss.interfaceCamera = l_camera;
		l_brainsss.m_zoomStates = new List<BrainsssGameCameraZoomState> { Zoom(-11f, 55f, 0.6f), Zoom(-16f, 50f, 1f), Zoom(-24f, 45f, 1.4f) };
		l_brainsss.m_zoomDefault = 1;

		// the finger marker and its pointer arrows under a pixel-sized GUI camera
		Transform l_guiCamera = Child("SelectionCamera", l_level.transform, new Vector3(0f, 0f, -1000f));
		Camera l_ortho = l_guiCamera.gameObject.AddComponent<Camera>();
		l_ortho.orthographic = true;
		l_ortho.orthographicSize = 320f;
		l_ortho.depth = 2f;
		l_ortho.cullingMask = 1 << 8;
		Transform l_tracker = Child("SelectionTouchTracker", l_guiCamera, new Vector3(0f, 0f, 100f));
		l_tracker.gameObject.layer = 8;
		l_brainsss.m_selectionTouchTracker = l_tracker.gameObject.AddComponent<TrackInput>();
		l_brainsss.m_zombiePointers = new List<Transform>();
		for (int i = 0; i < 4; i++)
		{
			Transform l_pointer = Child("ZombiePointer" + i, l_tracker, Vector3.zero);
			l_pointer.gameObject.AddComponent<MeshRenderer>();
			l_pointer.gameObject.active = false;
			l_brainsss.m_zombiePointers.Add(l_pointer);
		}
		l_tracker.gameObject.active = false;
		l_brainsss.zombieTarget = Marker("ZombieTarget", l_level.transform);
		l_brainsss.zombieTargetFailed = Marker("ZombieTargetFailed", l_level.transform);

		// the ground the taps hit (layer 10) and the camera box is cast on (layer 31), and the camera limits
		Ground("NavRayCast", l_level.transform, 10);
		Ground("CameraRayCast", l_level.transform, 31);
		Transform l_limits = Child("CameraLimits", l_level.transform, Vector3.zero);
		l_limits.gameObject.tag = "CameraLimits";
		foreach (Vector3 l_at in new[] { new Vector3(-90f, 0f, -3f), new Vector3(90f, 0f, -3f), new Vector3(0f, 0f, -93f), new Vector3(0f, 0f, 87f) })
		{
			Child("Limit", l_limits, l_at).localScale = l_at.x == 0f ? new Vector3(300f, 1f, 60f) : new Vector3(60f, 1f, 300f);
		}
		Nav(l_level.transform);

		// the cast: four zombies (the first the hero's slot) at the south, humans at the north
		List<Character> l_humans = new List<Character>();
		Vector3[] l_zombieAt = { new Vector3(0f, 0f, -9f), new Vector3(-1.5f, 0f, -10f), new Vector3(1.5f, 0f, -10f), new Vector3(0f, 0f, -11f) };
		List<Zombie> l_zombies = new List<Zombie>();
		for (int i = 0; i < l_zombieAt.Length; i++)
		{
			l_zombies.Add(Character<Zombie>("Zombie", l_zombieAt[i]));
			l_zombies[i].m_heroSlot = i == 0;
		}
		string[] l_cast = l_def.Type == LevelType.Survival ? new[] { "Human", "Police", l_def.Phase > 0 ? "Medic" : "Human", "Human", "Human", "Police", "Human", "Human" }
			: new[] { "Human", "Human", "Human", "Human", "Human", "Human", "Human", "Human" };
		for (int i = 0; i < l_cast.Length; i++)
		{
			l_humans.Add(Character<Human>(l_cast[i], new Vector3(-6f + 4f * (i % 4), 0f, 3f + 2f * (i / 4))));
		}

		// the rules: every human converted wins; a time trial fails at its timer, a tower defense when humans escape and
		// a survival level when its zombies walk into the pit (at the south-west) that only zombies fall in
		BrainsssLevelStateManager l_rules = new GameObject("LevelStateManager").AddComponent<BrainsssLevelStateManager>();
		l_rules.m_successKillAllHumans = true;
		if (l_def.Type == LevelType.Survival)
		{
			EntityKiller l_pit = Child("Pit", l_level.transform, new Vector3(-6f, 0f, -10f)).gameObject.AddComponent<EntityKiller>();
			l_pit.m_size = 1.5f;
			l_pit.m_excludeEntities = l_humans.ConvertAll(h => (Entity)h);
		}
		else if (l_def.Type == LevelType.TimeTrial)
		{
			l_rules.m_failureTimer = 150f;
			l_rules.m_showCountDown = true;
		}
		else if (l_def.Type == LevelType.TowerDefense)
		{
			l_rules.m_failureMaxHumanEscaped = 3;
			l_rules.m_humanFleeTriggerTimer = 20f;
			l_rules.m_fleeCharacters = l_humans;
			l_rules.m_fleePosition = new Vector3(8f, 0f, 6f);
			Transform l_zone = Child("EscapeZone", l_level.transform, l_rules.m_fleePosition);
			l_zone.localScale = new Vector3(2f, 1f, 2f);
			l_zone.gameObject.AddComponent<EscapeZone>().m_humans = true;
		}

		if (p_name == "Level_1_2")
		{
			// a building beside the zombies' start, for them to wreck
			Child("HumanStructure", l_level.transform, new Vector3(4f, 0f, -10f)).gameObject.AddComponent<HumanStructure>();
		}
		else if (p_name == "Level_2_2")
		{
			Mechanics(l_level.transform, l_humans, l_zombies.GetRange(2, 2));
		}

		// edge-of-screen icons for characters out of view
		CharacterRadar l_radar = new GameObject("CharacterRadar").AddComponent<CharacterRadar>();
		l_radar.m_camera = l_camera;
		l_radar.m_humanRadarPoint = (Texture)Resources.Load("Images/GUI/blank", typeof(Texture2D));
		l_radar.m_zombieRadarPoint = l_radar.m_humanRadarPoint;
	}

	// the placed mechanics in one level, away from the east where its medic cures: a human patrolling a user path
	// down the west corridor into a scare zone, a fear zone at the north-west, a zone that stuns zombies in the west
	// corridor, a trigger there that makes the two back zombies selectable and selects them, and a zone (south-east)
	// that pulls zombies to a police man
	static void Mechanics(Transform p_parent, List<Character> p_humans, List<Zombie> p_targets)
	{
		List<Entity> l_humans = p_humans.ConvertAll(h => (Entity)h);
		NavUserNodeGUI l_start = UserNode(p_parent, new Vector3(-6f, 0f, -1f)), l_end = UserNode(p_parent, new Vector3(-6f, 0f, -5f));
		Serialized<NavNode>(l_start.GetNode(), "m_userLinks", new List<NavUserLink> { new NavUserLink(l_start.GetNode(), l_end.GetNode(), new List<float> { 0f, 4f }) });
		Human l_patroller = Character<Human>("Human", l_start.transform.position);
		l_patroller.name = "Patroller";
		l_patroller.m_userPathStart = l_start;
		l_humans.Add(l_patroller);
		Zone(p_parent, "ScareZone", l_end.transform.position, 1f, null, "e_scare").m_humansOnly = true;
		Zone(p_parent, "StunZone", new Vector3(-5f, 0f, -3f), 1.5f, l_humans, "e_stun");
		Zone(p_parent, "PullZone", new Vector3(5f, 0f, -9f), 1.5f, l_humans, "e_pull").m_source = p_humans[1];
		CharacterFearer l_fear = Child("FearZone", p_parent, new Vector3(-8.5f, 0f, 4f)).gameObject.AddComponent<CharacterFearer>();
		l_fear.m_size = 3f;
		l_fear.m_affectZombies = false;
		TriggerZone l_trigger = Child("TriggerZone", p_parent, Vector3.zero).gameObject.AddComponent<TriggerZone>();
		Serialized<TriggerZone>(l_trigger, "m_min", new Vector2(-8f, -6f));
		Serialized<TriggerZone>(l_trigger, "m_max", new Vector2(-2f, 0f));
		ZombieTrigger l_select = l_trigger.gameObject.AddComponent<ZombieTrigger>();
		l_select.m_targets = p_targets;
		l_select.m_select = true;
		l_select.m_selectable = true;
		l_trigger.m_zombieTriggerTargets = new List<ZombieTrigger> { l_select };
	}

	static NavUserNodeGUI UserNode(Transform p_parent, Vector3 p_at)
	{
		NavUserNodeGUI l_gui = Child("UserNode", p_parent, p_at).gameObject.AddComponent<NavUserNodeGUI>();
		NavUserNode l_node = ScriptableObject.CreateInstance<NavUserNode>();
		l_node.SetPosition(p_at);
		l_gui.m_navElement = l_node;
		return l_gui;
	}

	static EntityEffectZone Zone(Transform p_parent, string p_name, Vector3 p_at, float p_size, List<Entity> p_exclude, string p_effect)
	{
		EntityEffectZone l_zone = Child(p_name, p_parent, p_at).gameObject.AddComponent<EntityEffectZone>();
		l_zone.m_size = p_size;
		l_zone.m_excludeEntities = p_exclude;
		l_zone.m_effectsToApply = new List<string> { p_effect };
		return l_zone;
	}

	// a private serialized field, set as the scene file would
	static void Serialized<T>(T p_target, string p_field, object p_value)
	{
		typeof(T).GetField(p_field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(p_target, p_value);
	}

	static Transform Child(string p_name, Transform p_parent, Vector3 p_localPosition)
	{
		Transform l_t = new GameObject(p_name).transform;
		l_t.parent = p_parent;
		l_t.localPosition = p_localPosition;
		l_t.localRotation = Quaternion.identity;
		return l_t;
	}

	static BrainsssGameCameraZoomState Zoom(float p_distance, float p_tilt, float p_panScale)
	{
		return new BrainsssGameCameraZoomState { m_positionOffset = new Vector3(0f, p_distance, 0f), m_rotationOffset = new Vector3(p_tilt, 0f, 0f), m_panningScale = p_panScale };
	}

	static GameObject Marker(string p_name, Transform p_parent)
	{
		GameObject l_go = Child(p_name, p_parent, Vector3.zero).gameObject;
		l_go.AddComponent<MeshRenderer>();
		l_go.active = false;
		return l_go;
	}

	static void Ground(string p_name, Transform p_parent, int p_layer)
	{
		GameObject l_go = Child(p_name, p_parent, new Vector3(0f, -0.5f, -3f)).gameObject;
		l_go.layer = p_layer;
		l_go.AddComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
	}

	static T Character<T>(string p_prefab, Vector3 p_position) where T : Character
	{
		GameObject l_prefab = (GameObject)Resources.Load("Prefabs/Characters/" + p_prefab, typeof(GameObject));
		return ((GameObject)Object.Instantiate(l_prefab, p_position, Quaternion.identity)).GetComponent<T>();
	}

	// each rectangle a group: regular nodes at its corners, fill nodes on its other whole-unit points, shared where
	// rectangles touch; the level's object holds them as the editor's nav GUIs do
	static void Nav(Transform p_parent)
	{
		Dictionary<Vector3, NavNode> l_nodes = new Dictionary<Vector3, NavNode>();
		GameObject l_navGO = Child("Navigation", p_parent, Vector3.zero).gameObject;
		foreach (int[] l_r in s_groups)
		{
			NavGroup l_group = ScriptableObject.CreateInstance<NavGroup>();
			for (int x = l_r[0]; x <= l_r[2]; x++)
			{
				for (int z = l_r[1]; z <= l_r[3]; z++)
				{
					bool l_corner = (x == l_r[0] || x == l_r[2]) && (z == l_r[1] || z == l_r[3]);
					Vector3 l_key = new Vector3(x, l_corner ? 1f : 0f, z);
					NavNode l_node;
					if (!l_nodes.TryGetValue(l_key, out l_node))
					{
						l_node = l_corner ? ScriptableObject.CreateInstance<NavNode>() : ScriptableObject.CreateInstance<NavFillNode>();
						l_node.SetPosition(new Vector3(x, 0f, z));
						l_nodes[l_key] = l_node;
					}
					l_group.AddNode(l_node);
				}
			}
			l_navGO.AddComponent<NavGroupGUI>().m_navElement = l_group;
		}
		NavFillNode.CacheNodes();
		NavNode.CacheNodes();
	}
}
