// The scenes of the build, made in code as the engine would load them from the scene files.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the two fixed scenes and registers them with the engine host; the level scenes are added
/// after them by LevelScenes.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		// Boot and Main are registered first, before the levels. The method comments below call
		// them scene 0 and scene 1, and Player.Start loads scene 0 right after this call.
		EngineHost.RegisterScene("Boot", BuildBoot);
		EngineHost.RegisterScene("Main", BuildMain);
		// Reads the scene map and registers one builder for each level, under its 960x640 load
		// name.
		LevelScenes.Register();
	}

	// Scene 0: the expansion file check and download screen.
	static void BuildBoot()
	{
		GameObject l_root = new GameObject("AndroidDownloadGUI");
		BrainsssOBBLoader l_loader = l_root.AddComponent<BrainsssOBBLoader>();
		l_loader.m_title = Text("Title", l_root, 0.5f, 0.75f);
		l_loader.m_desc = Text("Description", l_root, 0.5f, 0.6f);
		l_loader.m_confirmGroup = Child("ConfirmGroup", l_root);
		// With the zero scale set in Texture, the inset alone sizes the button: 240x56 pixels
		// centred on the anchor. On 960x640 the anchor is (480, 224), so the button spans x
		// 360..600 and y 196..252, and Player.Tap presses its centre.
		l_loader.m_button = Texture("DownloadButton", l_loader.m_confirmGroup, 0.5f, 0.35f, new Rect(-120f, -28f, 240f, 56f));
		l_loader.m_hitCheck = l_loader.m_button.gameObject.AddComponent<GUIHitCheck>();
		// The label shares the button's anchor so its text sits over the button.
		l_loader.m_buttonText = Text("DownloadButtonText", l_loader.m_confirmGroup, 0.5f, 0.35f);
		l_loader.m_buttonText.text = "DOWNLOAD";
		l_loader.m_loadingGroup = Child("LoadingGroup", l_root);
		// The inset starts at x 0, so the bar grows rightwards from the anchor: 0.2 × 960 = 192,
		// and 192 + 576 = 768, or 0.8 of the width.
		GUITexture l_bar = Texture("LoadingBar", l_loader.m_loadingGroup, 0.2f, 0.3f, new Rect(0f, -8f, 576f, 16f));
		// Adds an ObjectRegister entry that ties this name to the bar's object and its GUITexture.
		Register(l_bar.gameObject, "AndroidDownloadGUI.LoadingBar", l_bar);
	}

	// Scene 1: the application object and what its fields point at; it outlives the scene.
	static void BuildMain()
	{
		// This one blank texture serves as the splash image and as all five time-of-day menu
		// backgrounds.
		Texture2D l_blank = (Texture2D)Resources.Load("Images/GUI/blank", typeof(Texture2D));
		GameObject l_splash = new GameObject("Splash");
		GUITexture l_splashTexture = l_splash.AddComponent<GUITexture>();
		l_splashTexture.texture = l_blank;
		// Centred in viewport space, with z 10, the largest z set in this method.
		l_splash.transform.position = new Vector3(0.5f, 0.5f, 10f);

		GameObject l_camera = new GameObject("MainMenuCamera");
		l_camera.tag = "MainCamera";
		l_camera.AddComponent<Camera>();

		GameObject l_background = new GameObject("MainMenuBackground");
		// Gets the same DontDestroy tag as the application object and its audio children.
		l_background.tag = "DontDestroy";
		l_background.transform.position = new Vector3(0.5f, 0.5f, 0f);

		GameObject l_go = new GameObject("BrainsssApplication");
		l_go.tag = "DontDestroy";
		BrainsssApplication l_app = l_go.AddComponent<BrainsssApplication>();
		l_go.AddComponent<BrainsssServerQuery>();
		l_app.m_mainMenuCamera = l_camera.GetComponent<Camera>();
		// This GUITexture starts with no texture; the application holds the blank texture for each
		// time of day in its separate fields set below.
		l_app.m_mainMenuBackground = l_background.AddComponent<GUITexture>();
		// Each of the three players gets its own tagged child object with an AudioSource.
		l_app.m_musicPlayer = Audio("MusicPlayer", l_go);
		l_app.m_globalSoundPlayer = Audio("SoundPlayer", l_go);
		l_app.m_globalDialogPlayer = Audio("DialogPlayer", l_go);
		l_app.m_menuMusic = (AudioClip)Resources.Load("Audio/Music/MainMenu", typeof(AudioClip));
		l_app.m_audioSourcePrefab3D = Prefab("Prefabs/AudioSource3D");
		l_app.m_generalSpeechBubble = Prefab("Prefabs/Effects/SpeechBubble");
		// The splash is the only object in this list, and the delay is 2 seconds.
		l_app.m_splashClearObjects = new List<GameObject> { l_splash };
		l_app.splashDelay = 2f;
		// seconds between a character's voice lines
		l_app.m_expressionIdleMin = 6f;
		l_app.m_expressionIdleMax = 15f;
		// Fleeing and attacking get only minimums here; no maximum is set for them.
		l_app.m_expressionFleeingMin = 3f;
		l_app.m_expressionAttackingMin = 3f;
		// Resources.Load returns null for a path with no asset, so a missing backdrop leaves its
		// field null instead of failing.
		l_app.m_mainMenuBackdropMorningTime = Prefab("Prefabs/Backdrops/MainMenuBackdropMorning");
		l_app.m_mainMenuBackdropDayTime = Prefab("Prefabs/Backdrops/MainMenuBackdropDay");
		l_app.m_mainMenuBackdropSunsetTime = Prefab("Prefabs/Backdrops/MainMenuBackdropSunset");
		l_app.m_mainMenuBackdropNightTime = Prefab("Prefabs/Backdrops/MainMenuBackdropNight");
		l_app.m_mainMenuBackdropHalloweenTime = Prefab("Prefabs/Backdrops/MainMenuBackdropHalloween");
		l_app.m_mainMenuMorningBackground = l_blank;
		l_app.m_mainMenuDayBackground = l_blank;
		l_app.m_mainMenuSunsetBackground = l_blank;
		l_app.m_mainMenuNightBackground = l_blank;
		l_app.m_mainMenuHalloweenBackground = l_blank;
		// One body material and one outline material per time of day; Player.ScreenText prints
		// these names for each menu actor.
		l_app.m_morningCharacter = MenuMaterial("MorningCharacter");
		l_app.m_dayCharacter = MenuMaterial("DayCharacter");
		l_app.m_sunsetCharacter = MenuMaterial("SunsetCharacter");
		l_app.m_nightCharacter = MenuMaterial("NightCharacter");
		l_app.m_halloweenCharacter = MenuMaterial("HalloweenCharacter");
		l_app.m_morningCharOutline = MenuMaterial("MorningOutline");
		l_app.m_dayCharOutline = MenuMaterial("DayOutline");
		l_app.m_sunsetCharOutline = MenuMaterial("SunsetOutline");
		l_app.m_nightCharOutline = MenuMaterial("NightOutline");
		l_app.m_halloweenCharOutline = MenuMaterial("HalloweenOutline");
	}

	static GameObject Child(string p_name, GameObject p_parent)
	{
		GameObject l_go = new GameObject(p_name);
		// Only the parent is set here; Text and Texture set the world position afterwards.
		l_go.transform.parent = p_parent.transform;
		return l_go;
	}

	static GUIText Text(string p_name, GameObject p_parent, float p_x, float p_y)
	{
		GameObject l_go = Child(p_name, p_parent);
		l_go.transform.position = new Vector3(p_x, p_y, 1f);
		return l_go.AddComponent<GUIText>();
	}

	static GUITexture Texture(string p_name, GameObject p_parent, float p_x, float p_y, Rect p_inset)
	{
		GameObject l_go = Child(p_name, p_parent);
		l_go.transform.position = new Vector3(p_x, p_y, 1f);
		// A GUITexture's on-screen size is its scale times the screen size plus its pixel inset,
		// so a zero scale leaves the inset as the whole size.
		l_go.transform.localScale = Vector3.zero;
		GUITexture l_texture = l_go.AddComponent<GUITexture>();
		// The `as` cast yields null instead of throwing if the asset is missing.
		l_texture.texture = Resources.Load("Images/GUI/blank", typeof(Texture2D)) as Texture2D;
		l_texture.pixelInset = p_inset;
		return l_texture;
	}

	static AudioSource Audio(string p_name, GameObject p_parent)
	{
		GameObject l_go = Child(p_name, p_parent);
		l_go.tag = "DontDestroy";
		return l_go.AddComponent<AudioSource>();
	}

	static GameObject Prefab(string p_path)
	{
		return (GameObject)Resources.Load(p_path, typeof(GameObject));
	}

	static Material MenuMaterial(string p_name)
	{
		return (Material)Resources.Load("Materials/MainMenu/" + p_name, typeof(Material));
	}

	static void Register(GameObject p_go, string p_name, Component p_component)
	{
		ObjectRegister l_register = p_go.AddComponent<ObjectRegister>();
		l_register.m_registration = new RegObject { m_name = p_name, m_object = p_go, m_component = p_component };
	}
}
