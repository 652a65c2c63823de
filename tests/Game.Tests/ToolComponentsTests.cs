/*
 * Each tool component is added to a fresh GameObject through Place, frames are run, and the test
 * asserts on what the component changed: textures, camera values, active flags, registry lookups,
 * loaded scenes, log output or written files. Place and OwnResources prepare the scene and its
 * Resources folder. Run and RunUntil advance frames, and Logged captures console output around a
 * block. Dispose puts the shared engine state back to its defaults, so tests that resize the
 * screen, build navigation nodes or repoint Resources do not leak into the next one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Tool components (captures, camera helpers, timers, registries, loaders, testers, editor tools): each placed on a
/// GameObject of a running scene, checked by the value it changes.
/// </summary>
public class ToolComponentsTests : GameTest
{
	// the screen size some tests change goes back to the default, the game's caches start over
	public override void Dispose()
	{
		// The readout test expects "960x640" and the blur test expects a 240 by 160 capture, so
		// both depend on this size being restored after the screenshot test changes it.
		EngineHost.SetScreen(960, 640, 326f);
		// The path tester and the finder test add nodes to NavManager's shared state, and clearing
		// it here keeps later tests from finding them.
		NavManager.Clear();
		// OwnResources repoints the Resources folder, so cached tables are dropped and the next
		// test reads its own files again.
		PublicCallsTests.ForgetTables();
		base.Dispose();
	}

	// adds the component inside a scene build, so its fields are set before Awake, as a scene gives them
	static T Place<T>(string p_name, Action<T> p_setup = null) where T : Component
	{
		// Assigned inside the build delegate through the captured variable, so it is only set once
		// Build has run the delegate.
		T l_c = null;
		EngineHost.Build(() =>
		{
			l_c = new GameObject(p_name).AddComponent<T>();
			// A null setup gives a component with default fields, as the NoCamera, LinkB and
			// Own-free placements use.
			if (p_setup != null) p_setup(l_c);
		});
		return l_c;
	}

	// frames until p_done (work on another thread), two seconds of real time at most
	static void RunUntil(Func<bool> p_done)
	{
		// At most 200 rounds of a 10 ms sleep and a 0.01 s frame. The condition is checked before
		// each round, so one that is already true costs no frame, and a timeout returns quietly,
		// leaving the caller's asserts to fail.
		for (int i = 0; i < 200 && !p_done(); i++)
		{
			// The sleep gives the other thread real time to work, while Run only moves the game on
			// by one short step.
			System.Threading.Thread.Sleep(10);
			Run(0.01f);
		}
	}

	static Camera MainCamera()
	{
		// Camera.main looks for the MainCamera tag, and the capture, sample and FOV components
		// read the screen through such a camera.
		GameObject l_go = new GameObject("Main Camera");
		l_go.tag = "MainCamera";
		return l_go.AddComponent<Camera>();
	}

	static T Find<T>(string p_name) where T : Component
	{
		// FindObjectsOfType skips inactive objects, so this returns the first active match by
		// name, or null; Clones below is used when inactive ones count.
		foreach (T l_c in (T[])Object.FindObjectsOfType(typeof(T)))
		{
			if (l_c.name == p_name) return l_c;
		}
		return null;
	}

	// what the game logs while p_run runs
	static string Logged(Action p_run)
	{
		// The caller's writer is kept so it can be put back afterwards.
		TextWriter l_out = Console.Out;
		StringWriter l_log = new StringWriter();
		Console.SetOut(l_log);
		try
		{
			p_run();
		}
		finally
		{
			// Restored in finally, so an assert that fails inside p_run does not leave later
			// output going into this StringWriter.
			Console.SetOut(l_out);
		}
		return l_log.ToString();
	}

	// a Resources folder of the test's own, beside the save folder (Application.dataPath is its parent)
	string OwnResources(params string[] p_files)
	{
		string l_res = Path.Combine(m_dataPath, "Resources");
		// Arguments come as pairs of relative path and content. The i + 1 bound drops an unpaired
		// last argument, and a call with none only creates the empty folder.
		for (int i = 0; i + 1 < p_files.Length; i += 2)
		{
			string l_file = Path.Combine(l_res, p_files[i]);
			Directory.CreateDirectory(Path.GetDirectoryName(l_file));
			File.WriteAllText(l_file, p_files[i + 1]);
		}
		// Also needed when no files were given, since EngineHost is pointed at this folder either
		// way.
		Directory.CreateDirectory(l_res);
		EngineHost.ResourcesFolder = l_res;
		return l_res;
	}

	#region Screen capture and blur

	[Fact]
	public void ScreenBlurShowsAQuarterSizeCaptureThatFadesIn()
	{
		MainCamera();
		// The GUITexture starts disabled so the assert below shows that the blur itself turns it
		// on.
		StaticScreenBlur l_blur = Place<StaticScreenBlur>("Blur", b => b.gameObject.AddComponent<GUITexture>().enabled = false);
		// the screen is read at the end of the frame, once it is drawn, not at Awake
		Assert.Null(Find<GUITexture>("loading_ss"));
		// One short frame gets past the end of the first frame, where the capture is taken.
		Run(0.01f);
		GUITexture l_shown = Find<GUITexture>("loading_ss");

		Assert.True(l_blur.guiTexture.enabled);
		// 240 by 160 is each side of the 960 by 640 default screen divided by four.
		Assert.Equal(new[] { 240, 160 }, new[] { l_shown.texture.width, l_shown.texture.height });
		// The fade starts fully transparent and reads 0.1 (within 0.01) after one second of
		// frames.
		Assert.Equal(0f, l_shown.color.a);
		Run(1f);
		Assert.InRange(l_shown.color.a, 0.09f, 0.11f);
		Assert.InRange(l_shown.texture.mipMapBias, 0.9f, 1.1f);

		// the box filter is centred: one bright pixel spreads as far left as right
		Texture2D l_dot = new Texture2D(5, 1, TextureFormat.RGB24, false);
		Color[] l_pixels = new Color[5];
		l_pixels[2] = Color.white;
		l_dot.SetPixels(l_pixels);
		MethodInfo l_kernel = typeof(StaticScreenBlur).GetMethod("BoxKernal", BindingFlags.NonPublic | BindingFlags.Instance);
		MethodInfo l_filter = typeof(StaticScreenBlur).GetMethod("ApplyFilter", BindingFlags.NonPublic | BindingFlags.Instance);
		Color[] l_blurred = ((Texture2D)l_filter.Invoke(l_blur, new[] { l_dot, l_kernel.Invoke(l_blur, new object[] { 3 }) })).GetPixels();
		Assert.Equal(l_blurred[1].r, l_blurred[3].r, 4);
		Assert.Equal(0f, l_blurred[4].r);

		// Destroy takes effect at the end of the frame, hence the short Run. The destroyed texture
		// then compares false through Unity's overloaded bool.
		Object.Destroy(l_blur.gameObject);
		Run(0.05f);
		Assert.False(l_shown);
	}

	[Fact]
	public void SampleBackgroundCapturesItsScreenRectWithTheMaskAlpha()
	{
		MainCamera();
		// Every mask pixel has alpha 0.25, and every captured pixel must carry that same alpha
		// whatever colour the screen gave.
		Texture2D l_mask = new Texture2D(8, 4, TextureFormat.ARGB32, false);
		Color[] l_alpha = l_mask.GetPixels();
		for (int i = 0; i < l_alpha.Length; i++) l_alpha[i] = new Color(1f, 1f, 1f, 0.25f);
		l_mask.SetPixels(l_alpha);
		SampleBackground l_sample = Place<SampleBackground>("Sample", s =>
		{
			GUITexture l_gt = s.gameObject.AddComponent<GUITexture>();
			// With the scale at zero, the GUITexture's screen rect comes from pixelInset alone: 8
			// by 4 pixels at 10, 20 from the lower left.
			l_gt.pixelInset = new Rect(10f, 20f, 8f, 4f);
			l_gt.texture = l_mask;
			s.transform.localScale = Vector3.zero;
		});

		// The capture flag asks for one capture; the component clears it afterwards, as the assert
		// below shows.
		l_sample.capture = true;
		Run(0.05f);

		Texture2D l_captured = (Texture2D)l_sample.guiTexture.texture;
		// The mask texture is replaced by a new one rather than written into.
		Assert.NotSame(l_mask, l_captured);
		Assert.False(l_sample.capture);
		Assert.Equal(new[] { 8, 4 }, new[] { l_captured.width, l_captured.height });
		Assert.All(l_captured.GetPixels(), c => Assert.Equal(0.25f, c.a));
	}

	[Fact]
	public void ScreenshotIsWrittenAtTheEndOfTheFrameAsAScreenSizedPng()
	{
		EngineHost.SetScreen(64, 32, 160f);
		string l_path = Path.Combine(m_dataPath, "shot.png");
		// Right after the call no file exists yet; the PNG appears only once a frame has ended.
		ScreenHelper.CaptureScreen(l_path);
		Assert.False(File.Exists(l_path));
		Run(0.01f);

		byte[] l_png = File.ReadAllBytes(l_path);
		Texture2D l_read = new Texture2D(1, 1);
		Assert.True(l_read.LoadImage(l_png));
		Assert.Equal(new[] { 64, 32 }, new[] { l_read.width, l_read.height });
		// ScreenHelper reports the 64 by 32 size that SetScreen set.
		Assert.Equal(new ScreenRes(64, 32), ScreenHelper.Get());
	}

	#endregion

	#region Camera helpers

	[Fact]
	public void CameraHelpersSetAspectFovOrthoSizeAndQuadSize()
	{
		Camera l_target = MainCamera();
		l_target.fov = 35f;
		// Each helper gets its own Camera to adjust; NoCamera gets none, to show that it switches
		// itself off.
		CameraAspect l_aspect = Place<CameraAspect>("Aspect", c => { c.gameObject.AddComponent<Camera>(); c.x = 16f; c.y = 9f; });
		MatchCameraFOV l_match = Place<MatchCameraFOV>("Match", c => { c.gameObject.AddComponent<Camera>(); c.targetCamera = l_target; });
		GUIOrthCameraUpdater l_ortho = Place<GUIOrthCameraUpdater>("Ortho", c => { c.gameObject.AddComponent<Camera>(); c.m_scale = 2f; });
		GUIOrthCameraUpdater l_noCamera = Place<GUIOrthCameraUpdater>("NoCamera");

		// one world unit a pixel; a 10-pixel quad 0.4 right of the centre
		Camera l_guiCamera = new GameObject("GUICamera").AddComponent<Camera>();
		l_guiCamera.orthographic = true;
		// Half the 640 screen height, 320, makes one world unit equal to one pixel.
		l_guiCamera.orthographicSize = Screen.height / 2f;
		l_guiCamera.transform.position = new Vector3(0f, 0f, -10f);
		GUIQuadTest l_quad = Place<GUIQuadTest>("Quad", q =>
		{
			q.gameObject.AddComponent<MeshRenderer>();
			q.transform.position = new Vector3(0.4f, 0f, 0f);
			q.transform.localScale = new Vector3(10f, 10f, 1f);
			q.m_camera = l_guiCamera;
			q.xGoal = 20f;
		});

		// Already 640, with the 640-pixel screen and m_scale 2, before any frame has run.
		Assert.Equal(640f, l_ortho.camera.orthographicSize);
		Assert.False(l_noCamera.enabled);
		Run(0.01f);
		// 16 by 9 gives an aspect of about 1.7778, compared to four places.
		Assert.Equal(16f / 9f, l_aspect.camera.aspect, 4);
		Assert.Equal(35f, l_match.camera.fov);
		// One frame takes the quad's x scale from 10 to its xGoal of 20, which later puts its left
		// edge at 0.4 - 10 = -9.6 world units.
		Assert.Equal(20f, l_quad.transform.localScale.x, 3);

		l_target.fov = 50f;
		// Snap is a one-shot request; the component clears it after use.
		l_quad.snap = true;
		Run(0.01f);
		Assert.Equal(50f, l_match.camera.fov);
		// the lower left corner (screen 470.4, 315) goes to the whole pixel (470, 315): the centred
		// quad moves by the same 0.4 pixel
		Assert.False(l_quad.snap);
		Assert.True(l_quad.transform.position.magnitude < 0.001f);
		Assert.Equal(20f, l_quad.transform.localScale.x, 3);
	}

	#endregion

	#region Lifecycle and registries

	[Fact]
	public void TimedComponentsSwitchOffAndDestroyTheirObjects()
	{
		SaveGameData.LoadData();
		// Each timer uses a 0.5 s delay, so at 0.3 s none has fired yet, and by 0.7 s all have.
		AutoDeactivate l_auto = Place<AutoDeactivate>("Auto", c => c.m_delay = 0.5f);
		DeactivateOnSpawn l_spawned = Place<DeactivateOnSpawn>("Spawned");
		DeactivateOnSpawn l_gone = Place<DeactivateOnSpawn>("SpawnedGone", c => c.m_selfDestruct = true);
		SelfDestructor l_self = Place<SelfDestructor>("Self", c => c.m_delay = 0.5f);
		SelfDestructor l_now = Place<SelfDestructor>("SelfNow");
		ParticleSystem l_particles = Place<ParticleSystem>("Particles", p =>
		{
			p.startLifetime = 0.2f;
			p.gameObject.AddComponent<SelfDestructParticleSystem>();
		});
		GameObject l_child = new GameObject("Child");
		BrainsssCasualMode l_strategy = Place<BrainsssCasualMode>("StrategyOnly", c =>
		{
			l_child.transform.parent = c.transform;
			c.m_recursive = true;
			c.m_strategyDisable = true;
			c.m_strategyDelay = 0.5f;
			c.m_casualDestroy = true;
		});
		// Casual mode is switched on only after StrategyOnly is placed, so StrategyOnly is handled
		// as non-casual while CasualGone is destroyed.
		BrainsssGlobals.CasualMode = true;
		BrainsssCasualMode l_casual = Place<BrainsssCasualMode>("CasualGone", c => c.m_casualDestroy = true);

		// DeactivateOnSpawn acts at placement: it deactivates its object and disables itself, or
		// destroys the object when m_selfDestruct is set.
		Assert.False(l_spawned.gameObject.activeSelf);
		Assert.False(l_spawned.enabled);
		Assert.False(l_gone);
		l_self.m_doIt = true;
		// SelfNow keeps the default delay and is gone within 0.3 s, while Self waits for its 0.5
		// s.
		l_now.m_doIt = true;
		Run(0.3f);
		Assert.True(l_auto.gameObject.activeSelf);
		Assert.True(l_self);
		Assert.False(l_now);
		Assert.True(l_particles);
		Assert.True(l_strategy.gameObject.activeSelf);
		Assert.False(l_casual);

		// Stopping the 0.2 s particles lets the remaining ones die in the next 0.4 s, after which
		// SelfDestructParticleSystem removes the object.
		l_particles.Stop();
		Run(0.4f);
		Assert.False(l_auto.gameObject.activeSelf);
		Assert.False(l_self);
		Assert.False(l_particles);
		Assert.False(l_strategy.gameObject.activeSelf);
		// m_recursive carries the strategy switch-off down to the child.
		Assert.False(l_child.activeSelf);
		Assert.False(l_strategy.enabled);

		// each enable starts the timer again
		l_auto.gameObject.SetActive(true);
		Run(0.3f);
		Assert.True(l_auto.gameObject.activeSelf);
		Run(0.3f);
		Assert.False(l_auto.gameObject.activeSelf);
		// CasualMode is a global, so it is reset for the other tests.
		BrainsssGlobals.CasualMode = false;
	}

	[Fact]
	public void LinkEnableSwitchesItsSetsAndCloneHelperCopiesASet()
	{
		GameObject l_both = new GameObject("Both"), l_onOnly = new GameObject("OnOnly"), l_offOnly = new GameObject("OffOnly");
		GameObject l_child = new GameObject("Child");
		l_child.transform.parent = l_both.transform;
		l_onOnly.SetActive(false);
		LinkEnable l_link = Place<LinkEnable>("Link", c =>
		{
			c.linkedObjects = new List<GameObject> { l_both };
			c.m_enableOnly = new List<GameObject> { l_onOnly };
			c.m_disableOnly = new List<GameObject> { l_offOnly };
			c.recursive = true;
			c.disableOnAwake = true;
		});

		// disableOnAwake switches the link off at placement, yet OnOnly stays inactive: turning
		// off never touches the enable-only list.
		Assert.False(l_link.enabled);
		Assert.False(l_onOnly.activeSelf);
		l_link.enabled = true;
		Assert.True(l_onOnly.activeSelf);
		// Turning off deactivates the linked object, its child through recursive, and the
		// disable-only object, but leaves the enable-only one active.
		l_link.enabled = false;
		Assert.False(l_both.activeSelf);
		Assert.False(l_child.activeSelf);
		Assert.False(l_offOnly.activeSelf);
		Assert.True(l_onOnly.activeSelf);
		// ForceUpdate applies the current disabled state again and changes nothing.
		l_link.ForceUpdate();
		Assert.False(l_both.activeSelf);

		// a set spread over two parents: the clones sit beside their originals and point at each other
		GameObject l_parentA = new GameObject("ParentA"), l_parentB = new GameObject("ParentB");
		GameObject l_memberB = new GameObject("MemberB");
		l_memberB.transform.parent = l_parentB.transform;
		LinkEnable l_memberA = new GameObject("MemberA").AddComponent<LinkEnable>();
		l_memberA.transform.parent = l_parentA.transform;
		l_memberA.linkedObjects = new List<GameObject> { l_memberB };

		// A null entry stays null at its own index, so the result lines up with the input.
		List<GameObject> l_clones = CloneHelper.CloneAsSet(new List<GameObject> { l_memberA.gameObject, null, l_memberB });
		Assert.Equal(3, l_clones.Count);
		Assert.Null(l_clones[1]);
		Assert.NotSame(l_memberA.gameObject, l_clones[0]);
		Assert.Same(l_parentA.transform, l_clones[0].transform.parent);
		Assert.Same(l_parentB.transform, l_clones[2].transform.parent);
		Assert.Same(l_parentA.transform, l_memberA.transform.parent);
		// The clone of MemberA links to the clone of MemberB, not to MemberB itself, so references
		// inside the set point at the new copies.
		Assert.Same(l_clones[2], l_clones[0].GetComponent<LinkEnable>().linkedObjects[0]);
		// No helper object is left in the scene after cloning.
		Assert.Null(Find<CloneHelper>("_cloneHelper_"));
	}

	[Fact]
	public void RegistriesFindObjectsByNameWhileTheyLive()
	{
		// Going by the asserts below, "#" in a prefab field resolves to the instanced object and
		// "#:LinkEnable" to its LinkEnable component.
		OwnResources(
			"Prefabs/Brute.json", "{ \"name\": \"Brute\" }",
			"Prefabs/PrefabLinks.json", "{ \"components\": [ { \"type\": \"PrefabLinks\", \"fields\": { \"m_linkSets\": [ { \"m_name\": \"heroes\", \"m_links\": [ { \"m_name\": \"brute\", \"m_object\": \"Prefabs/Brute\" } ] } ] } } ] }",
			"Prefabs/GlobalResourceLinker.json", "{ \"components\": [ { \"type\": \"GlobalResourceLinker\", \"fields\": { \"m_paths\": [ \"heroes/brute\" ], \"m_links\": [ \"Prefabs/Brute\" ] } } ] }",
			"Prefabs/Menu.json", "{ \"name\": \"Menu\", \"components\": [ { \"type\": \"LinkEnable\" }, { \"type\": \"GameObjectRegister\", \"fields\": { \"m_name\": \"Menu\", \"m_gameObject\": \"#\" } }, "
				+ "{ \"type\": \"ObjectRegister\", \"fields\": { \"m_registration\": { \"m_name\": \"Menu.Group\", \"m_object\": \"#\", \"m_component\": \"#:LinkEnable\" } } } ] }");
		// Tables read before this point would still point at the game's own Resources.
		PublicCallsTests.ForgetTables();

		Assert.Equal("Brute", PrefabLinks.Get("heroes", "brute").name);
		// An unknown name gives null rather than throwing.
		Assert.Null(PrefabLinks.Get("heroes", "medic"));
		Assert.Same(PrefabLinks.Get("heroes", "brute"), GlobalResourceLinker.Get("heroes/brute"));
		Assert.Null(GlobalResourceLinker.Get("heroes/medic"));

		GameObject l_menu = PrefabLoader.InstanceGameObject("Prefabs/Menu");
		Assert.Same(l_menu, GameObjectRegister.Get("Menu"));
		Assert.Same(l_menu, ObjectRegister.GetObject<GameObject>("Menu.Group"));
		Assert.Same(l_menu.GetComponent<LinkEnable>(), ObjectRegister.GetComponent<LinkEnable>("Menu.Group"));

		// the entry handed to a replacement outlives the object it came from
		GameObject l_replacement = new GameObject("MenuReplacement");
		ObjectRegister.ReplaceObject("Menu.Group", l_replacement);
		// Once the object is gone, GameObjectRegister has no entry left, while the ObjectRegister
		// entry survives because it was handed to the replacement.
		Object.DestroyImmediate(l_menu);
		Assert.Same(l_replacement, ObjectRegister.GetObject<GameObject>("Menu.Group"));
		Assert.Null(GameObjectRegister.Get("Menu"));

		ObjectRegister l_own = Place<ObjectRegister>("Own", r => r.m_registration = new RegObject { m_name = "Own", m_object = r.gameObject });
		Assert.Same(l_own.gameObject, ObjectRegister.GetObject<GameObject>("Own"));
		Object.Destroy(l_own.gameObject);
		// Destroy is deferred to the end of the frame, so a frame must run before the entry is
		// gone.
		Run(0.01f);
		Assert.Null(ObjectRegister.Get("Own"));

		// a later registration of the name overrides; the earlier object's end leaves it registered
		ObjectRegister l_first = Place<ObjectRegister>("First", r => r.m_registration = new RegObject { m_name = "Twice", m_object = r.gameObject });
		ObjectRegister l_second = Place<ObjectRegister>("Second", r => r.m_registration = new RegObject { m_name = "Twice", m_object = r.gameObject });
		Object.DestroyImmediate(l_first.gameObject);
		Assert.Same(l_second.gameObject, ObjectRegister.GetObject<GameObject>("Twice"));
	}

	[Fact]
	public void LoadersAndMusicStartWhatTheyName()
	{
		// The scene bodies only create a named root, whose presence shows that the scene was
		// loaded.
		EngineHost.RegisterScene("Menu", () => { });
		EngineHost.RegisterScene("Level", () => new GameObject("LevelRoot"));
		EngineHost.RegisterScene("Extra", () => new GameObject("ExtraRoot"));
		Camera l_camera = MainCamera();
		Color l_background = l_camera.backgroundColor;
		GameObject l_loading = new GameObject("Loading");
		l_loading.SetActive(false);
		GameObject l_menu = new GameObject("MenuGroup");
		LoadLevelButton l_button = Place<LoadLevelButton>("Play", b =>
		{
			// With the scale at zero, the button's hit rect is the 100 by 100 pixels from the
			// lower left that hold the press at 50, 50.
			b.gameObject.AddComponent<GUITexture>().pixelInset = new Rect(0f, 0f, 100f, 100f);
			b.transform.localScale = Vector3.zero;
			b.level = "Level";
			b.activateObject = l_loading;
			b.deactivateObject = l_menu;
		});
		GUIText l_text = new GameObject("Timing").AddComponent<GUIText>();
		l_text.gameObject.AddComponent<GUITextSequencer>();
		LoadLevelTimer l_timer = Place<LoadLevelTimer>("Timer", t =>
		{
			t.m_levelName = "Extra";
			t.m_async = true;
			t.m_text = l_text;
			t.m_delay = 0.2f;
		});
		// The bundle is a file named by its id in the data folder, and instancing its object
		// yields "Bundled(Clone)".
		File.WriteAllText(Path.Combine(m_dataPath, "bundle1"), "{ \"name\": \"Bundled\" }");
		Place<AutoLoadAssetBundle>("Bundle", a => a.m_bundleID = "bundle1");

		// the music player of an application that has not woken yet
		GameObject l_app = new GameObject("Application");
		// The object is inactive, so the application has not run Awake. SetInstacnce is called
		// through reflection so that BrainsssPlayMusic can still find it.
		l_app.SetActive(false);
		BrainsssApplication l_application = l_app.AddComponent<BrainsssApplication>();
		l_application.m_musicPlayer = new GameObject("Music").AddComponent<AudioSource>();
		typeof(BrainsssApplication).GetMethod("SetInstacnce", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { l_application });
		AudioClip l_clip = (AudioClip)Resources.Load("Audio/Voice/zombie", typeof(AudioClip));
		Place<BrainsssPlayMusic>("Music", m => m.music = l_clip);
		Assert.Same(l_clip, l_application.m_musicPlayer.clip);
		Assert.True(l_application.m_musicPlayer.isPlaying);

		// Half a second passes the timer's 0.2 s delay, so ExtraRoot is loaded and the text shows
		// its end message.
		Run(0.5f);
		RunUntil(() => Find<Transform>("Bundled(Clone)") != null);
		Assert.NotNull(Find<Transform>("Bundled(Clone)"));
		Assert.NotNull(Find<Transform>("ExtraRoot"));
		Assert.EndsWith(" load level", l_text.text);
		Assert.False(l_text.GetComponent<GUITextSequencer>().enabled);
		Assert.NotEqual(l_background, l_camera.backgroundColor);

		EngineHost.SetMouse(new Vector3(50f, 50f, 0f), true);
		// The press alone does nothing; only the release inside the rect acts.
		Run(0.01f);
		Assert.True(l_menu.activeSelf);
		EngineHost.SetMouse(new Vector3(50f, 50f, 0f), false);
		Run(0.01f);
		Assert.False(l_menu.activeSelf);
		Assert.True(l_loading.activeSelf);
		Assert.False(l_button.gameObject.activeSelf);
		// The level itself loads one frame after the release.
		Run(0.01f);
		Assert.Equal("Level", EngineHost.LoadedLevelName);
		Assert.NotNull(Find<Transform>("LevelRoot"));
		// The menu group goes with the old scene, while the timer object is still there.
		Assert.False(l_menu);
		Assert.True(l_timer);
	}

	#endregion

	#region Debug and test tools

	[Fact]
	public void DebugReadoutsReportScreenCloudComponentsAndPasses()
	{
		// Rows end in both \r\n and \n, and "no row" has no commas. Going by the expected report,
		// only the three comma rows are counted.
		OwnResources("users.txt", "1,alice,1\r\n2,alice,0\n3,bob,1\r\nno row\r\n");
		TextAsset l_users = (TextAsset)Resources.Load("users", typeof(TextAsset));
		ReadOutScreenSize l_readout = null;
		ICloudTester l_cloud = null;
		DebugComponents l_debug = null;
		// All of these are placed inside Logged so that what they print on placement and in the
		// frames is captured.
		string l_log = Logged(() =>
		{
			l_readout = Place<ReadOutScreenSize>("Readout");
			l_cloud = Place<ICloudTester>("Cloud");
			l_debug = Place<DebugComponents>("Debug", d => new GameObject("Label").AddComponent<GUIText>().transform.parent = d.transform);
			Place<PassUserData>("Passes", p => p.m_source = l_users);
			Place<GroupTest>("Groups");
			Place<LineDrawTest>("Lines");
			// "1" marks the cloud as available, and "0" later clears it.
			l_cloud.CloudAvailableCalllback("1");
			Run(0.05f);
			// The debug flag asks for one dump of the component type names and is then cleared.
			l_debug.debug = true;
			Run(0.05f);
		});

		Assert.Equal("960x640", l_readout.m_readout);
		Assert.True(l_cloud.m_cloudAvailable);
		l_cloud.CloudAvailableCalllback("0");
		Assert.False(l_cloud.m_cloudAvailable);
		Assert.False(l_debug.debug);
		List<string> l_lines = new List<string>(l_log.Split('\n'));
		Assert.Contains("DebugComponents", l_lines);
		Assert.Contains("UnityEngine.GUIText", l_lines);
		// The doubled backslashes make this a single log line. Under CRACKED each name counts its
		// rows flagged 1 (one each); under NOT CRACKED it counts rows flagged 0, one for the name
		// with rows 1 and 2 and none for the other.
		Assert.Contains("CRACKED\\nalice\t1\\nbob\t1\\nNOT CRACKED\\nalice\t1\\nbob\t0\\n", l_lines);
		Assert.Contains("Entities = 0", l_lines);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void StressTestersMoveSpawnAndRecycleObjects()
	{
		GameObject l_standard = new GameObject("Standard"), l_custom = new GameObject("Custom");
		for (int i = 0; i < 3; i++)
		{
			new GameObject("S" + i).transform.parent = l_standard.transform;
			new GameObject("C" + i).transform.parent = l_custom.transform;
		}
		Place<TransformCostTest>("Cost", c => { c.transformGroupStandard = l_standard; c.transformGroupCustom = l_custom; });
		GameObject l_template = new GameObject("Spark");
		ParticleTester l_sparks = Place<ParticleTester>("Sparks", p =>
		{
			p.gameObjects = new List<GameObject> { l_template };
			p.maxParticles = 4;
			p.lifeTime = 0.2f;
			p.speedMin = p.speedMax = new Vector3(0f, 10f, 0f);
		});
		ParticleSystem l_source = new GameObject("Smoke").AddComponent<ParticleSystem>();
		l_source.playOnAwake = false;
		ParticleSystemThrasher l_thrasher = Place<ParticleSystemThrasher>("Thrasher", t =>
		{
			t.m_source = l_source;
			t.m_count = 3;
			t.m_partileLife = 0.1f;
			t.m_onAwakeTest = true;
			t.m_destroyTest = true;
		});
		MemTester l_mem = Place<MemTester>("Mem", m => m.testInt = true);

		string l_log = Logged(() => Run(0.01f));
		// GetComponentsInChildren lists the parent's own Transform first, hence i + 1. Each
		// standard child must end up where its custom counterpart is, off the origin and within 20
		// units of it.
		for (int i = 0; i < 3; i++)
		{
			Vector3 l_moved = l_standard.transform.GetComponentsInChildren<Transform>()[i + 1].position;
			Assert.NotEqual(Vector3.zero, l_moved);
			Assert.InRange(l_moved.magnitude, 0f, 20f);
			Assert.Equal(l_moved, l_custom.transform.GetComponentsInChildren<Transform>()[i + 1].position);
		}
		Assert.False(l_mem.testInt);
		Assert.Contains("b per int", l_log);
		// m_onAwakeTest makes the thrasher set playOnAwake on its source.
		Assert.True(l_source.playOnAwake);
		List<ParticleSystem> l_first = new List<ParticleSystem>(l_thrasher.m_systems);
		Assert.Equal(3, l_first.Count);
		Assert.All(l_first, p => Assert.True(p.transform.position.y == 0f && p.transform.position.magnitude <= 10f));
		List<GameObject> l_clones = Clones("Spark(Clone)");
		Assert.Equal(4, l_clones.Count);
		Assert.All(l_clones, c => Assert.True(c.activeSelf));
		// At 10 units a second upward, 0.1 s should lift a spark by about 1 unit, so more than 0.5
		// is required.
		float l_height = l_clones[0].transform.position.y;

		Run(0.1f);
		Assert.True(l_clones[0].transform.position.y > l_height + 0.5f);
		// After 0.5 s every lifetime has run out. The spark clones are the same four objects,
		// reused rather than made again, and the thrasher holds three new systems, none from its
		// first set.
		Run(0.5f);
		Assert.Equal(l_clones, Clones("Spark(Clone)"));
		Assert.Equal(3, l_thrasher.m_systems.Count);
		Assert.DoesNotContain(l_thrasher.m_systems, p => ReferenceEquals(p, l_first[0]));
	}

	[Fact]
	public void SmoothPathTesterFindsBothPathsBetweenItsEndsEachFrame()
	{
		// a 2 by 2 walkable square: regular nodes at its corners, fill nodes between
		NavManager.Clear();
		NavGroup l_group = ScriptableObject.CreateInstance<NavGroup>();
		for (int i = 0; i < 9; i++)
		{
			// Node i sits at (i % 3, 0, i / 3), so the even indices other than 4 (0, 2, 6 and 8)
			// are the corners; index 5, for example, is a fill node at (2, 0, 1).
			NavNode l_node = i % 2 == 0 && i != 4 ? ScriptableObject.CreateInstance<NavNode>() : ScriptableObject.CreateInstance<NavFillNode>();
			l_node.SetPosition(new Vector3(i % 3, 0f, i / 3));
			l_group.AddNode(l_node);
		}
		l_group.SetPosition(Vector3.zero);
		// The fill nodes are cached after all nine are added and the group is placed.
		NavFillNode.CacheNodes();
		GameObject l_start = new GameObject("Start"), l_end = new GameObject("End");
		l_end.transform.position = new Vector3(2f, 0f, 2f);
		SmoothPathTester l_tester = Place<SmoothPathTester>("Paths", t => { t.m_start = l_start; t.m_end = l_end; });

		// Both goals are reached from Start at the origin: the far corner diagonally and the
		// corner along z. Both paths must run from the origin to the goal after each frame.
		foreach (Vector3 l_goal in new[] { new Vector3(2f, 0f, 2f), new Vector3(0f, 0f, 2f) })
		{
			l_end.transform.position = l_goal;
			Run(0.01f);
			foreach (string l_field in new[] { "m_smoothNodes", "m_preSmoothNodes" })
			{
				List<NavNode> l_path = (List<NavNode>)typeof(SmoothPathTester).GetField(l_field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_tester);
				Assert.Equal(Vector3.zero, l_path[0].Position);
				Assert.Equal(l_goal, l_path[l_path.Count - 1].Position);
			}
		}
	}

	// the clones of that name in the scene, active or not
	static List<GameObject> Clones(string p_name)
	{
		List<GameObject> l_found = new List<GameObject>();
		// Resources.FindObjectsOfTypeAll also returns inactive objects, which Find above would
		// miss.
		foreach (GameObject l_go in (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject)))
		{
			if (l_go.name == p_name) l_found.Add(l_go);
		}
		return l_found;
	}

	[Fact]
	public void FinderCleansNavigationAndRenderTesterListsItsCameras()
	{
		NavNode l_node = ScriptableObject.CreateInstance<NavNode>();
		// m_forceClean destroys stray navigation nodes such as l_node within a frame, and then
		// clears itself.
		ObjectFinder l_finder = Place<ObjectFinder>("Finder", f => f.m_forceClean = true);
		Camera l_near = new GameObject("Near").AddComponent<Camera>(), l_far = new GameObject("Far").AddComponent<Camera>();
		l_far.depth = 1f;
		Camera l_hidden = new GameObject("Hidden").AddComponent<Camera>();
		// A culling mask of 0 keeps the Hidden camera from rendering the object, so it never
		// appears in the tester's list.
		l_hidden.cullingMask = 0;
		OnWillRenderObjectTester l_tester = Place<OnWillRenderObjectTester>("Seen", t => t.gameObject.AddComponent<MeshRenderer>());

		Run(0.01f);
		Assert.False(l_node);
		Assert.False(l_finder.m_forceClean);
		List<Camera> l_cameras = (List<Camera>)typeof(OnWillRenderObjectTester).GetField("m_cameras", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_tester);
		// Near (depth 0) comes before Far (depth 1).
		Assert.Equal(new List<Camera> { l_near, l_far }, l_cameras);
		Run(0.01f);
		// A second frame does not add the cameras again.
		Assert.Equal(2, l_cameras.Count);
		Assert.Null(Camera.current);
	}

	#endregion

	#region Editor-time tools

	[Fact]
	public void EditorToolsGenerateLinkAndKeepTheirData()
	{
		// An empty Resources folder of the test's own, into which the UV export below writes.
		string l_res = OwnResources();
		ScriptableObjectGenerator l_generator = Place<ScriptableObjectGenerator>("Generator", g =>
		{
			g.m_type = "ScriptableObjectTest";
			g.m_count = 3;
			g.m_create = true;
		});
		Run(0.01f);
		Assert.False(l_generator.m_create);
		Assert.Equal(3, ScriptableObjectTest.all.Count);
		// The count replaces the set instead of adding to it: asking for 2 after 3 leaves 2.
		l_generator.m_count = 2;
		l_generator.m_create = true;
		Run(0.01f);
		Assert.Equal(2, ScriptableObjectTest.all.Count);

		// After a frame its position (1.3, 2, 0.6) becomes (1, 0, 1): x and z are rounded to whole
		// units and y is zeroed, and the link records the same point.
		TestSOLink l_a = Place<TestSOLink>("LinkA", l => l.transform.position = new Vector3(1.3f, 2f, 0.6f));
		TestSOLink l_b = Place<TestSOLink>("LinkB");
		Run(0.01f);
		Assert.Equal(new Vector3(1f, 0f, 1f), l_a.transform.position);
		Assert.Equal(new Vector3(1f, 0f, 1f), l_a.m_link.m_position);
		Assert.Same(l_a.m_link, l_b.m_link.m_links[0]);
		// Setting the drop field adds LinkB's link to LinkA's list and clears the field.
		l_a.m_linkerDrop = l_b;
		Run(0.01f);
		Assert.Contains(l_b.m_link, l_a.m_link.m_links);
		Assert.Null(l_a.m_linkerDrop);

		// a purge keeps the shared list once, drops the others and starts one fresh link
		l_a.m_purge = true;
		Run(0.1f);
		Assert.False(l_b);
		Assert.Equal(4, l_a.m_masterList.Count);
		Assert.Equal(5, ScriptableObjectTest.all.Count);

		Texture2D l_far = new Texture2D(2, 2), l_near = new Texture2D(2, 2);
		LightmapSettings.lightmaps = null;
		LightmapDataSave l_save = Place<LightmapDataSave>("Lightmaps", s =>
		{
			s.m_farLightmaps = new List<Texture2D> { l_far };
			s.m_nearLightmaps = new List<Texture2D> { l_near };
		});
		// LightmapDataSave applies its lists at placement, putting the far and near maps into the
		// first lightmap entry.
		Assert.Same(l_far, LightmapSettings.lightmaps[0].lightmapFar);
		Assert.Same(l_near, LightmapSettings.lightmaps[0].lightmapNear);

		LightmapUVs l_uvs = Place<LightmapUVs>("UVs", u =>
		{
			MeshFilter l_part = new GameObject("Part").AddComponent<MeshFilter>();
			l_part.transform.parent = u.transform;
			// Two vertices but only one uv2 entry; the output counts 2 and lists vertex 0 with its
			// UV.
			l_part.mesh.vertices = new[] { new Vector3(1f, 2f, 3f), Vector3.zero };
			l_part.mesh.uv2 = new[] { new Vector2(0.5f, 0.25f) };
		});
		l_uvs.export = true;
		Run(0.01f);
		// After one frame the save component has switched itself off and the export flag is
		// cleared.
		Assert.False(l_save.enabled);
		Assert.False(l_uvs.export);
		string l_out = File.ReadAllText(Path.Combine(l_res, "UVOutput.txt"));
		Assert.StartsWith("Count:\t2\n\tVert\tindex:\t0\tP\tx:\t1\t y:\t2\t z:\t3\n\tUV\tx:\t0.5\t y:\t0.25\n", l_out);
	}

	#endregion
}
