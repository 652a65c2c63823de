/*
 * Runs scene components inside the engine host. Each test builds GameObjects in EngineHost.Build,
 * advances simulated time with Frames or Touch, then asserts on the position, text, texture,
 * material or active state the component changed. Every test starts from the same 960 x 640
 * screen, a fixed random seed, and the device input and statics reset by Clean. Dispose resets
 * them again, so no test sees another's touches, tilt, platform or handedness. The helpers build
 * centred GUITexture panels, buttons and wireframes, read private fields by reflection and compare
 * vectors within a tolerance.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene components: each is placed on a GameObject in a running scene and the value it changes is read.
/// </summary>
public class SceneComponentsTests : GameTest
{
	/// <summary>
	/// The screen size fixes the pixel to viewport mapping every Touch relies on: pixel (480, 320)
	/// is viewport (0.5, 0.5) and (96, 64) is (0.1, 0.1).
	/// </summary>
	public SceneComponentsTests()
	{
		EngineHost.SetScreen(960, 640, 160f);
		// A fixed seed keeps random picks, such as the variation CharacterVariations chooses, the
		// same on each run.
		UnityEngine.Random.seed = 7;
		Clean();
	}

	public override void Dispose()
	{
		// Clean runs again here so that state set by a test, such as left-handed mode, an iPhone
		// platform or a held tilt, does not outlast it.
		Clean();
		base.Dispose();
	}

	// the device input and the statics these components read
	static void Clean()
	{
		// Called with no touch, so no finger is down when the next test starts.
		EngineHost.SetTouches();
		EngineHost.SetAcceleration(Vector3.zero);
		GlobalGameManager.Clear();
		GUIResManager.s_leftHanded = false;
		// Android is the default platform, so GUIResManager's Android flags apply unless a test
		// switches platform.
		EngineHost.SetPlatform(RuntimePlatform.Android);
	}

	static void Frames(int p_count)
	{
		// Each call moves simulated time by one Player.c_step. The spinner check below (90 degrees
		// per second reaching 45 after 15 frames) implies a step of 1/30 s, which is how the frame
		// counts in these tests map to seconds.
		for (int i = 0; i < p_count; i++) EngineHost.Step(Player.c_step);
	}

	static void Touch(float p_x, float p_y, TouchPhase p_phase)
	{
		// One touch, id 0, at a pixel position with no delta. The frame step that follows lets
		// components read it, so assertions right after a Touch see its effect.
		EngineHost.SetTouches(new Touch(0, new Vector2(p_x, p_y), Vector2.zero, p_phase));
		Frames(1);
	}

	// a GUITexture of p_w x p_h pixels centred on the viewport point
	static GameObject Panel(string p_name, float p_x, float p_y, float p_w, float p_h)
	{
		GameObject l_go = new GameObject(p_name);
		l_go.transform.position = new Vector3(p_x, p_y, 0f);
		// A zero scale leaves the on-screen size to pixelInset alone. The inset starts half the
		// size left of and below the point, so a 100 x 100 panel spans 50 pixels each way from the
		// point.
		l_go.transform.localScale = Vector3.zero;
		l_go.AddComponent<GUITexture>().pixelInset = new Rect(-p_w / 2, -p_h / 2, p_w, p_h);
		return l_go;
	}

	// a panel with a GUIHitCheck that takes presses at once
	static GUIHitCheck Button(string p_name, float p_x, float p_y, float p_w, float p_h)
	{
		GUIHitCheck l_hit = Panel(p_name, p_x, p_y, p_w, p_h).AddComponent<GUIHitCheck>();
		// A zero delay lets the button accept a press on the first frame after it is built;
		// HitChecksTakeScriptedInputAfterTheirDelay sets a non-zero value to test the wait.
		l_hit.m_enableDelay = 0f;
		return l_hit;
	}

	static GUIWireframe Wire(float p_x, float p_y, GameObject p_activate)
	{
		GUIWireframe l_w = Panel("Wire", p_x, p_y, 100, 100).AddComponent<GUIWireframe>();
		// Pressing this wireframe switches the one object on; tests add deactivate targets and
		// flags afterwards.
		l_w.activate = new[] { p_activate };
		return l_w;
	}

	static GameObject Rendered(string p_name)
	{
		GameObject l_go = new GameObject(p_name);
		// The material gives components that read renderer.material (fades, scaling, tints)
		// something to change.
		l_go.AddComponent<MeshRenderer>().material = new Material("");
		return l_go;
	}

	static T Private<T>(object p_target, string p_field)
	{
		// GetField returns null when no private instance field has that name, so a misspelt name
		// fails with a NullReferenceException rather than an assertion; a field of another type
		// fails the cast.
		return (T)p_target.GetType().GetField(p_field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_target);
	}

	static void Near(Vector3 p_expected, Vector3 p_actual, float p_tolerance = 0.01f)
	{
		// Compares the distance between the vectors against the tolerance, not each axis
		// separately, and puts both vectors in the failure message.
		Assert.True((p_expected - p_actual).magnitude <= p_tolerance, "expected " + p_expected + " got " + p_actual);
	}

	[Fact]
	public void ComponentsMissingTheirInputSwitchThemselvesOff()
	{
		// Each component here gets none of what it reads, apart from a colour list on the tint and
		// a rollover set with a target but no textures, and must disable itself.
		List<Behaviour> l_parts = new List<Behaviour>();
		GameObject l_noTexture = null;
		EngineHost.Build(() =>
		{
			l_parts.Add(new GameObject().AddComponent<GUITextMirror>());
			l_parts.Add(new GameObject().AddComponent<GUIAnimationReader>());
			l_parts.Add(new GameObject().AddComponent<FadeOut>());
			TintCharacter l_tint = new GameObject().AddComponent<TintCharacter>();
			l_tint.colorTints = new List<Color> { Color.red };
			l_parts.Add(l_tint);
			l_parts.Add(new GameObject().AddComponent<LookAtConstraint>());
			l_parts.Add(new GameObject().AddComponent<GUITextSequencer>());
			l_parts.Add(new GameObject().AddComponent<PauseAnimationWithGame>());
			GUIRollover l_roll = Button("Roll", 0.5f, 0.5f, 10, 10).gameObject.AddComponent<GUIRollover>();
			l_roll.m_sets = new List<GUIRolloverSet> { new GUIRolloverSet { m_rolloverTarget = l_roll.guiTexture } };
			l_parts.Add(l_roll);
			l_noTexture = new GameObject("NoTexture");
			l_noTexture.AddComponent<GUIHitCheck>();
		});
		// Two frames let every component run before the check.
		Frames(2);
		foreach (Behaviour l_part in l_parts) Assert.False(l_part.enabled, l_part.GetType().Name);
		// A GUIHitCheck on a GameObject with no GUITexture deactivates the whole GameObject, not
		// just itself.
		Assert.False(l_noTexture.active);
		// Disabling alone does not pass: the host's list of caught exceptions must also be empty.
		Assert.Empty(EngineHost.Exceptions);
	}

	#region GUI text helpers

	[Fact]
	public void TextHelpersMirrorRevealAndLookUp()
	{
		// The string table is cleared first so the lookups below do not depend on entries left by
		// another test.
		StringDef.Clear();
		GUIText l_source = null, l_mirror = null, l_follower = null, l_sequence = null, l_lookup = null, l_unknown = null;
		EngineHost.Build(() =>
		{
			l_source = new GameObject("Source").AddComponent<GUIText>();
			l_source.transform.localPosition = new Vector3(0.5f, 0.5f, 1f);
			l_source.text = "Hi";
			l_mirror = new GameObject("Mirror").AddComponent<GUIText>();
			// This mirror has no m_source; as a child of Source it still copies "Hi", so the
			// parent's GUIText serves as its source.
			l_mirror.transform.parent = l_source.transform;
			GUITextMirror l_m = l_mirror.gameObject.AddComponent<GUITextMirror>();
			// Locking holds the mirror at (0.01, -0.01) under its parent; the check below expects
			// a local z of 0.9 for it.
			l_m.m_lockLocalPos = true;
			l_m.m_localPos = new Vector2(0.01f, -0.01f);
			l_follower = new GameObject("Follower").AddComponent<GUIText>();
			// The follower names its source directly and is not parented to it.
			l_follower.gameObject.AddComponent<GUITextMirror>().m_source = l_source;

			l_sequence = new GameObject("Sequence").AddComponent<GUIText>();
			l_sequence.text = "abcde";
			l_sequence.gameObject.AddComponent<GUITextSequencer>().m_speed = 0.5f;

			l_lookup = new GameObject("Lookup").AddComponent<GUIText>();
			// The key resolves to "COMPLETE!" in the string table, replacing the GUIText's text.
			l_lookup.gameObject.AddComponent<GUITextStringLookup>().m_stringLookup = "levelSuccess_heading";
			l_unknown = new GameObject("Unknown").AddComponent<GUIText>();
			l_unknown.text = "authored";
			// An unknown key leaves the authored text in place rather than blanking it.
			l_unknown.gameObject.AddComponent<GUITextStringLookup>().m_stringLookup = "no_such_key";
		});
		// 36 frames, about 1.2 s, leave the sequencer part way: it shows three of the five
		// characters.
		Frames(36);

		Assert.Equal("Hi", l_mirror.text);
		Near(new Vector3(0.01f, -0.01f, 0.9f), l_mirror.transform.localPosition);
		Assert.Equal("abc", l_sequence.text);
		Assert.Equal("COMPLETE!", l_lookup.text);
		Assert.Equal("authored", l_unknown.text);

		// One frame is enough for the follower to copy a changed source text.
		l_source.text = "Bye";
		Frames(1);
		Assert.Equal("Bye", l_follower.text);
		Assert.True(l_follower.enabled);
		// Deactivating the source's GameObject disables the follower's GUIText by the next frame.
		l_source.gameObject.active = false;
		Frames(1);
		Assert.False(l_follower.enabled);
	}

	#endregion

	#region GUITexture animation

	[Fact]
	public void TextureAnimationsWobbleCyclePlaySwapAndDelay()
	{
		GUITexture l_wobble = null, l_cycle = null, l_swap = null, l_delayed = null;
		GUITextureParticleLinker l_linker = null;
		GUIAnimationReader l_reader = null;
		List<Texture> l_frames = new List<Texture>();
		// Four 1 x 1 textures serve as the cycle's frames, checked by reference.
		for (int i = 0; i < 4; i++) l_frames.Add(new Texture2D(1, 1));
		EngineHost.Build(() =>
		{
			l_wobble = new GameObject("Wobble").AddComponent<GUITexture>();
			l_wobble.pixelInset = new Rect(-10, -10, 20, 20);
			GUIWobble l_w = l_wobble.gameObject.AddComponent<GUIWobble>();
			// The wobble hides its texture until m_delay (0.1 s) passes and hides it again by 0.6
			// s, past delay plus lifetime, as the checks after 1, 4 and 18 frames show.
			l_w.m_activateGUITexture = l_w.m_deactivateGUITexture = true;
			l_w.m_delay = 0.1f;
			l_w.m_lifetime = 0.3f;
			l_w.m_xFactor = 0.5f;

			l_cycle = new GameObject("Cycle").AddComponent<GUITexture>();
			l_cycle.gameObject.AddComponent<GUITextureCycle>().m_frames = l_frames;

			l_swap = new GameObject("Swap").AddComponent<GUITexture>();
			GUITextureUpdate l_u = l_swap.gameObject.AddComponent<GUITextureUpdate>();
			l_u.m_target = l_swap;
			l_u.m_texture = "Images/Loading/Loading_Medic";
			// After 0.2 s the texture is loaded from this resource path, which takes the last
			// segment as its name, and the GUITextureUpdate removes itself.
			l_u.delay = 0.2f;

			l_delayed = new GameObject("Delayed").AddComponent<GUITexture>();
			// The texture starts hidden; DelayAnimation enables it and starts the clip only after
			// m_delay, 0.3 s, then disables itself.
			l_delayed.enabled = false;
			l_delayed.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "pop" };
			DelayAnimation l_d = l_delayed.gameObject.AddComponent<DelayAnimation>();
			l_d.m_delay = 0.3f;
			l_d.m_enableGUITexture = true;

			l_linker = new GameObject("Linker").AddComponent<GUITextureParticleLinker>();
			l_linker.m_particleSystem = l_linker.gameObject.AddComponent<ParticleSystem>();
			l_linker.m_texureSource = new GameObject("Source").AddComponent<GUITexture>();
			// An inactive source keeps the emission off and m_playing false until the source is
			// switched on below.
			l_linker.m_texureSource.gameObject.active = false;

			l_reader = new GameObject("Reader").AddComponent<GUIAnimationReader>();
			l_reader.frameRate = 10f;
			l_reader.frames = 3;
			// At 10 frames per second the reader walks these three positions 0.1 s apart,
			// interpolating between them; deactivateDelay then switches its GameObject off after
			// the last one.
			l_reader.posData = new List<Vector3> { Vector3.zero, new Vector3(1, 0, 0), new Vector3(1, 2, 0) };
			l_reader.deactiveOnComplete = true;
			l_reader.deactivateDelay = 0.1f;
		});
		// Build alone already places the reader at posData[0].
		Assert.Equal(Vector3.zero, l_reader.transform.localPosition);
		Frames(1);
		Assert.False(l_wobble.enabled);
		Assert.False(l_linker.m_particleSystem.enableEmission);
		Assert.False(l_linker.m_playing);
		Frames(3);
		Assert.True(l_wobble.enabled);
		// A width strictly between 1 and 19 shows the 20-pixel inset scaled by the wobble.
		Assert.InRange(l_wobble.pixelInset.width, 1f, 19f);
		Assert.False(l_delayed.enabled);
		// Four frames are 4/30 s, which at 10 fps is 1.33 animation frames: a third of the way
		// from (1, 0, 0) to (1, 2, 0), so (1, 2/3, 0).
		Near(new Vector3(1f, 2f / 3f, 0f), l_reader.transform.localPosition);
		l_linker.m_texureSource.gameObject.active = true;
		// Fourteen more frames bring the total to 18, 0.6 s, past every delay and lifetime set
		// above.
		Frames(14);
		Assert.False(l_wobble.enabled);
		Assert.Equal(l_frames[2], l_cycle.texture);
		Assert.Equal("Loading_Medic", l_swap.texture.name);
		Assert.Null(l_swap.GetComponent<GUITextureUpdate>());
		Assert.True(l_delayed.enabled);
		Assert.True(l_delayed.animation.isPlaying);
		Assert.False(l_delayed.GetComponent<DelayAnimation>().enabled);
		Assert.True(l_linker.m_playing);
		Assert.Equal(new Vector3(1, 2, 0), l_reader.transform.localPosition);
		Assert.False(l_reader.gameObject.active);
	}

	#endregion

	#region GUI widgets

	[Fact]
	public void WidgetsToggleRollOverAndDrag()
	{
		GameObject l_shown = null, l_hidden = null, l_hiddenChild = null, l_flag = null, l_knob = null, l_setKnob = null;
		GUITexture l_rollTarget = null;
		Texture l_up = new Texture2D(1, 1), l_down = new Texture2D(1, 1);
		ScreenDraggable l_slider = null, l_setSlider = null;
		EngineHost.Build(() =>
		{
			l_shown = new GameObject("Shown");
			l_shown.active = false;
			l_hidden = new GameObject("Hidden");
			l_hiddenChild = new GameObject("HiddenChild");
			l_hiddenChild.transform.parent = l_hidden.transform;
			// Pressing this wireframe switches Shown on and Hidden off; as a toggle, a second
			// press reverses both.
			GUIWireframe l_w = Wire(0.5f, 0.5f, l_shown);
			l_w.deactivate = new[] { l_hidden };
			l_w.isToggle = true;
			l_flag = new GameObject("Flag");
			l_flag.active = false;
			l_w = Wire(0.9f, 0.1f, l_flag);
			// onDown makes this wireframe act on the press instead of the release; with isToggle,
			// each press flips Flag.
			l_w.onDown = l_w.skipChildren = l_w.isToggle = true;

			GUIRollover l_r = Button("Roll", 0.1f, 0.1f, 40, 40).gameObject.AddComponent<GUIRollover>();
			l_rollTarget = l_r.guiTexture;
			// One set, switching the button's own GUITexture between the up and down textures.
			l_r.m_sets = new List<GUIRolloverSet> { new GUIRolloverSet { m_rolloverTarget = l_rollTarget, m_rolloverTexture = l_down, m_defaultTexture = l_up } };

			GUIHitCheck l_hit = Button("Slider", 0.25f, 0.9f, 200, 20);
			// The inset starts at the panel's point instead of being centred, so the track runs
			// from pixel 240 to 440 across; viewport y 0.9 is pixel 576.
			l_hit.guiTexture.pixelInset = new Rect(0, -10, 200, 20);
			l_hit.m_useViewpointCoords = false;
			// m_maintainDown keeps the slider pressed while a drag leaves its track, so the move
			// to x 700 still drives it.
			l_hit.m_maintainDown = true;
			l_slider = l_hit.gameObject.AddComponent<ScreenDraggable>();
			// With this base resolution a canvas position p puts the knob at p × 200/960, as the
			// checks for 1 and 0.25 below show.
			l_slider.m_baseRes = new Vector2(960, 640);
			l_knob = new GameObject("Knob");
			l_slider.m_attachedObjects = new List<GameObject> { l_knob };

			// a slider left half way in the inspector, its knob where that puts it
			l_hit = Button("SetSlider", 0.25f, 0.8f, 200, 20);
			l_hit.guiTexture.pixelInset = new Rect(0, -10, 200, 20);
			l_hit.m_useViewpointCoords = false;
			l_hit.m_maintainDown = true;
			l_setSlider = l_hit.gameObject.AddComponent<ScreenDraggable>();
			l_setSlider.m_baseRes = new Vector2(960, 640);
			l_setSlider.m_canvasPos = 0.5f;
			l_setKnob = new GameObject("SetKnob");
			// 100/960 is where a canvas position of 0.5 puts the knob on a 200-pixel track at this
			// base resolution.
			l_setKnob.transform.position = new Vector3(100f / 960f, 0f, 0f);
			l_setSlider.m_attachedObjects = new List<GameObject> { l_setKnob };
		});
		// One frame first so the widgets start before the first touch arrives.
		Frames(1);
		Touch(480, 320, TouchPhase.Began);
		Touch(480, 320, TouchPhase.Ended);
		Assert.True(l_shown.active);
		// The child reads inactive too, so deactivating Hidden reaches its children.
		Assert.False(l_hiddenChild.active);
		Touch(480, 320, TouchPhase.Began);
		Touch(480, 320, TouchPhase.Ended);
		Assert.False(l_shown.active);
		Assert.True(l_hiddenChild.active);

		Assert.Equal(l_up, l_rollTarget.texture);
		// (96, 64) is viewport (0.1, 0.1), the rollover's centre.
		Touch(96, 64, TouchPhase.Began);
		Assert.Equal(l_down, l_rollTarget.texture);
		Touch(96, 64, TouchPhase.Ended);
		Assert.Equal(l_up, l_rollTarget.texture);

		// track from x 240 to 440: a press at 340 is half way, a drag past the end stops at 1
		Touch(340, 576, TouchPhase.Began);
		// (340 - 240) / 200 = 0.5.
		Assert.Equal(0.5f, l_slider.m_canvasPos, 3);
		// 700 is past the track end, so the canvas position clamps to 1 and the knob stops at
		// 200/960.
		Touch(700, 576, TouchPhase.Moved);
		Touch(700, 576, TouchPhase.Ended);
		Assert.Equal(1f, l_slider.GetXScaled(true), 3);
		Assert.Equal(200f / 960f, l_knob.transform.position.x, 3);
		// Setting the value directly moves the knob as a drag would: 0.25 × 200/960 = 50/960.
		l_slider.SetCanvasValue(0.25f);
		Assert.Equal(50f / 960f, l_knob.transform.position.x, 3);

		// a drag from the inspector's position moves the knob by the change only
		Assert.Equal(0.5f, l_setSlider.GetXScaled(true), 3);
		// A press at 340 matches the inspector's 0.5, so the knob does not jump.
		Touch(340, 512, TouchPhase.Began);
		Assert.Equal(100f / 960f, l_setKnob.transform.position.x, 3);
		// A 50-pixel drag is a change of 0.25, adding 50/960 to the knob's x: 100/960 + 50/960 =
		// 150/960.
		Touch(390, 512, TouchPhase.Moved);
		Touch(390, 512, TouchPhase.Ended);
		Assert.Equal(150f / 960f, l_setKnob.transform.position.x, 3);

		// an on-down wireframe ignores the presses elsewhere, and acts once on a press and its release
		Assert.False(l_flag.active);
		Touch(864, 64, TouchPhase.Began);
		Assert.True(l_flag.active);
		// The release does nothing; only the press toggles.
		Touch(864, 64, TouchPhase.Ended);
		Assert.True(l_flag.active);
		Touch(864, 64, TouchPhase.Began);
		Touch(864, 64, TouchPhase.Ended);
		Assert.False(l_flag.active);
	}

	[Fact]
	public void ResManagerMirrorsForLeftHandAndAppliesPlatformFlags()
	{
		// Left-handed mode is a static, so it is set before Build, and Clean resets it after the
		// test.
		GUIResManager.s_leftHanded = true;
		GameObject l_mirrored = null, l_plain = null, l_disabled = null, l_child = null, l_destroyed = null, l_iphoneOnly = null;
		GUIHitCheck l_back = null;
		EngineHost.Build(() =>
		{
			l_mirrored = new GameObject("Mirrored");
			l_mirrored.AddComponent<GUITexture>();
			GUIResManager l_m = l_mirrored.AddComponent<GUIResManager>();
			l_m.m_applyLeftHanded = true;
			// The GUITexture object is mirrored in viewport space: x 0.1 becomes 1 - 0.1 = 0.9,
			// and y is unchanged.
			l_m.m_guiResStates = new List<GUIResState> { new GUIResState { m_resolution = new Vector2(960, 640), m_position = new Vector3(0.1f, 0.8f, 0f) } };
			l_plain = new GameObject("Plain");
			l_m = l_plain.AddComponent<GUIResManager>();
			l_m.m_applyLeftHanded = true;
			// Without a GUITexture the x is negated instead, so (2, 1, 0) becomes (-2, 1, 0). This
			// single state applies even though its 800 x 480 resolution differs from the 960 x 640
			// screen.
			l_m.m_guiResStates = new List<GUIResState> { new GUIResState { m_resolution = new Vector2(800, 480), m_position = new Vector3(2f, 1f, 0f) } };

			l_disabled = new GameObject("Disabled");
			l_child = new GameObject("Child");
			l_child.transform.parent = l_disabled.transform;
			// On Android this flag deactivates the object; the child is checked to show the whole
			// branch goes.
			l_disabled.AddComponent<GUIResManager>().m_disable_android = true;
			l_destroyed = new GameObject("Destroyed");
			l_destroyed.AddComponent<GUIResManager>().m_destroy_android = true;
			l_back = Button("Back", 0.5f, 0.5f, 10, 10);
			// An Android back-button marker hides the button's texture and maps the Escape key to
			// its press and release.
			l_back.gameObject.AddComponent<GUIResManager>().m_android_backButton = true;
			l_iphoneOnly = new GameObject("IPhoneOnly");
			l_iphoneOnly.AddComponent<GUIResManager>().m_destroy_iphone = true;
		});
		Frames(1);
		// Uses Unity's null comparison, which a destroyed object fails: an iPhone-only destroy
		// flag leaves the object alive on Android.
		Assert.True(l_iphoneOnly != null && l_iphoneOnly.active);
		Near(new Vector3(0.9f, 0.8f, 0f), l_mirrored.transform.localPosition);
		Near(new Vector3(-2f, 1f, 0f), l_plain.transform.localPosition);
		Assert.False(l_child.active);
		Assert.True(l_destroyed == null);
		Assert.False(l_back.guiTexture.enabled);
		// Holding Escape marks the button down on the next frame, and releasing it gives a hit, as
		// a touch would.
		EngineHost.SetKey(KeyCode.Escape, true);
		Frames(1);
		Assert.True(l_back.m_wasDown);
		EngineHost.SetKey(KeyCode.Escape, false);
		Frames(1);
		Assert.True(l_back.m_wasHit);

		// on an iPhone the iPhone flags apply and the Android ones do not
		EngineHost.SetPlatform(RuntimePlatform.IPhonePlayer);
		EngineHost.Build(() =>
		{
			l_disabled = new GameObject("IPhoneDisabled");
			l_disabled.AddComponent<GUIResManager>().m_disable_iphone = true;
			l_iphoneOnly = new GameObject("IPhoneDestroyed");
			l_iphoneOnly.AddComponent<GUIResManager>().m_destroy_iphone = true;
			l_destroyed = new GameObject("AndroidOnly");
			GUIResManager l_m = l_destroyed.AddComponent<GUIResManager>();
			l_m.m_destroy_android = l_m.m_disable_android = true;
			l_back = Button("IPhoneBack", 0.5f, 0.5f, 10, 10);
			l_back.gameObject.AddComponent<GUIResManager>().m_android_backButton = true;
		});
		Frames(1);
		Assert.False(l_disabled.active);
		Assert.True(l_iphoneOnly == null);
		// Both Android flags are ignored here, and the back button keeps its texture.
		Assert.True(l_destroyed != null && l_destroyed.active);
		Assert.True(l_back.guiTexture.enabled);
	}

	[Fact]
	public void HitChecksTakeScriptedInputAfterTheirDelay()
	{
		GUIHitCheck l_hit = null, l_other = null;
		EngineHost.Build(() =>
		{
			l_hit = Button("Play", 0.5f, 0.5f, 100, 100);
			// 0.3 s must pass after the button starts before it takes a press.
			l_hit.m_enableDelay = 0.3f;
			l_other = Button("Other", 0.1f, 0.1f, 20, 20);
		});
		Frames(1);
		// AutomateInput acts on the hit checks at once, with no frame step, and takes viewport
		// coordinates. After one frame, 1/30 s, the delay has not passed and the press is ignored.
		GUIHitCheck.AutomateInput(TouchPhase.Began, new Vector3(0.5f, 0.5f, 0f), false, false, "");
		Assert.False(l_hit.m_wasDown);
		// Eleven frames in all, about 0.37 s, are past the 0.3 s delay.
		Frames(10);
		GUIHitCheck.AutomateInput(TouchPhase.Began, new Vector3(0.5f, 0.5f, 0f), false, false, "");
		Assert.True(l_hit.m_wasDown);
		// The other button, 20 pixels wide at (0.1, 0.1), is outside the press and stays up.
		Assert.False(l_other.m_wasDown);
		Near(new Vector3(0.5f, 0.5f, 0f), l_hit.m_inputPosition);

		// sliding off releases without a hit; sliding back on presses again
		GUIHitCheck.AutomateInput(TouchPhase.Moved, new Vector3(0.9f, 0.9f, 0f), false, false, "");
		Assert.False(l_hit.m_wasDown);
		Assert.True(l_hit.m_released);
		Assert.False(l_hit.m_wasHit);
		GUIHitCheck.AutomateInput(TouchPhase.Moved, new Vector3(0.5f, 0.5f, 0f), false, false, "");
		Assert.True(l_hit.m_wasDown);
		GUIHitCheck.AutomateInput(TouchPhase.Ended, new Vector3(0.5f, 0.5f, 0f), false, false, "");
		Assert.True(l_hit.m_wasHit);
		Assert.True(l_hit.m_released);
	}

	#endregion

	#region Motion

	[Fact]
	public void MotionComponentsMoveSpinScaleBounceAndLook()
	{
		GameObject l_mover = null, l_spinner = null, l_bounced = null, l_looker = null, l_harpoon = null, l_grow = null;
		EngineHost.Build(() =>
		{
			l_mover = new GameObject("Mover");
			l_mover.transform.localPosition = new Vector3(5f, 0f, 0f);
			Animation3D l_a = l_mover.AddComponent<Animation3D>();
			// The limits are relative to the start: moving +1 per second from x 5, the mover is at
			// 5 + 0.5 = 5.5 after 1.1 s, not 6.1.
			l_a.translate = l_a.translateMaxLimit = l_a.translateMinLimit = true;
			l_a.translateValue = new Vector3(1f, 0f, 0f);
			l_a.translateMaxLimitValue = new Vector3(0.5f, 1f, 1f);
			l_a.translateMinLimitValue = new Vector3(-1f, -1f, -1f);
			l_spinner = new GameObject("Spinner");
			l_a = l_spinner.AddComponent<Animation3D>();
			l_a.rotation = true;
			// 90 degrees per second for 15 frames, 0.5 s, gives the 45 degrees checked below.
			l_a.rotationValue = new Vector3(0f, 90f, 0f);

			l_bounced = new GameObject("Bounced");
			l_bounced.transform.localPosition = new Vector3(0f, 2f, 0f);
			new GameObject("Bouncer").AddComponent<Bouncer>().m_targets = new List<GameObject> { l_bounced };

			GameObject l_target = new GameObject("Target");
			l_target.transform.position = new Vector3(10f, 0f, 0f);
			l_looker = new GameObject("Looker");
			// The target lies along +x from the looker at the origin, so the looker's forward
			// should become Vector3.right.
			l_looker.AddComponent<LookAtConstraint>().target = l_target;

			l_harpoon = Rendered("Harpoon");
			l_harpoon.AddComponent<HarpoonEffect>().m_particleSystem = new GameObject("Emitter").AddComponent<ParticleSystem>();

			l_grow = Rendered("Grow");
			ScaleOverTime l_s = l_grow.AddComponent<ScaleOverTime>();
			l_s.m_doIt = true;
			l_s.m_scale = new Vector3(2f, 3f, 1f);
			// Scaling to (2, 3, 1) over 0.5 s: at 15 frames x is close to but below 2; at 33
			// frames the scale is exact and the texture scale follows x and y.
			l_s.m_time = 0.5f;
		});
		Frames(15);
		Assert.Equal(45f, l_spinner.transform.localRotation.eulerAngles.y, 2);
		Near(new Vector3(0f, 3f, 0f), l_bounced.transform.localPosition, 0.05f);
		Near(Vector3.right, l_looker.transform.forward);
		// a particle travel of 5 (startLifetime) centred on the emitter's path, shrinking over 1 s
		Near(new Vector3(0f, 0f, 2.5f), l_harpoon.transform.position);
		Assert.Equal(5f * (1f - 14f / 30f), l_harpoon.transform.localScale.z, 3);
		Assert.InRange(l_grow.transform.localScale.x, 1.5f, 1.99f);
		Frames(18);
		Near(new Vector3(5.5f, 0f, 0f), l_mover.transform.localPosition);
		// By 33 frames the shrinking harpoon has reached zero length and disabled itself.
		Assert.False(l_harpoon.GetComponent<HarpoonEffect>().enabled);
		Assert.Equal(0f, l_harpoon.transform.localScale.z);
		Assert.Equal(new Vector3(2f, 3f, 1f), l_grow.transform.localScale);
		Assert.Equal(new Vector2(2f, 3f), l_grow.renderer.material.mainTextureScale);
	}

	[Fact]
	public void CoinDropArcsByThrowLengthAndLands()
	{
		// GlobalGameManager is initialised before the coins start; Clean clears it again
		// afterwards.
		GlobalGameManager.Initialize();
		CoinDropAnim l_near = null, l_far = null;
		EngineHost.Build(() =>
		{
			l_near = new GameObject("Near").AddComponent<CoinDropAnim>();
			l_near.m_target = new Vector2(1f, 0f);
			l_far = new GameObject("Far").AddComponent<CoinDropAnim>();
			l_far.transform.localPosition = new Vector3(100f, 0f, 100f);
			// Both throws have length 1. The target's y is the landing z, so Far lands at (101, 0,
			// 100).
			l_far.m_target = new Vector2(101f, 100f);
		});
		Frames(15);
		// Halfway through, each coin is 0.5 along and 4 up from its own start, so the arc is
		// relative to where the coin began.
		Near(new Vector3(0.5f, 4f, 0f), l_near.transform.localPosition);
		Near(new Vector3(100.5f, 4f, 100f), l_far.transform.localPosition);
		Frames(20);
		// Once landed, the component disables itself, exactly on the target and at unit scale.
		Assert.False(l_far.enabled);
		Assert.Equal(new Vector3(101f, 0f, 100f), l_far.transform.localPosition);
		Assert.Equal(Vector3.one, l_far.transform.localScale);
	}

	[Fact]
	public void TiltReadersClampAndCapTheDeviceTilt()
	{
		// a tilt past 1 g moves as far as 1 g does
		float[] l_slid = new float[2], l_rolled = new float[2];
		for (int i = 0; i < 2; i++)
		{
			// Reset before each Build so both readers start at rest; the tilt is applied one frame
			// after they start.
			EngineHost.SetAcceleration(Vector3.zero);
			GameObject l_slide = null, l_roll = null;
			EngineHost.Build(() =>
			{
				l_slide = new GameObject("Slide");
				l_slide.AddComponent<TiltSlide>();
				l_roll = new GameObject("Roll");
				TiltRotateTest l_t = l_roll.AddComponent<TiltRotateTest>();
				// Limits of ±100 are wide enough that only the cap on tilt, not the limits, can
				// stop the rotation reader.
				l_t.xMax = l_t.yMax = 100f;
				l_t.xMin = l_t.yMin = -100f;
				l_t.speed = 1f;
			});
			Frames(1);
			EngineHost.SetAcceleration(new Vector3(0f, i == 0 ? -1f : -3f, 0f));
			Frames(15);
			l_slid[i] = l_slide.transform.localPosition.x;
			l_rolled[i] = l_roll.transform.localPosition.x;
			// DestroyImmediate removes both objects before the second pass builds its own, so each
			// pass reads only its own readers.
			Object.DestroyImmediate(l_slide);
			Object.DestroyImmediate(l_roll);
		}
		Assert.InRange(l_slid[0], 0.01f, 1f);
		Assert.Equal(l_slid[0], l_slid[1], 4);
		// At speed 1 and a 1 g tilt for 15 frames, 0.5 s, x reaches 0.5; the 3 g pass reaches the
		// same, so the tilt is capped at 1 g.
		Assert.Equal(0.5f, l_rolled[0], 3);
		Assert.Equal(0.5f, l_rolled[1], 3);
	}

	[Fact]
	public void ShakeAndPauseFollowDeviceAndGame()
	{
		ShakeCheck l_shake = null;
		Animation l_anim = null;
		// The device rests at 1 g along -z, giving the shake check a steady reading first.
		EngineHost.SetAcceleration(new Vector3(0f, 0f, -1f));
		EngineHost.Build(() =>
		{
			l_shake = new GameObject("Shake").AddComponent<ShakeCheck>();
			l_anim = new GameObject("Anim").AddComponent<Animation>();
			l_anim.AddClip(new AnimationClip(), "walk");
			l_anim["walk"].speed = 2f;
			l_anim.gameObject.AddComponent<PauseAnimationWithGame>();
		});
		Frames(3);
		EngineHost.SetAcceleration(new Vector3(0.5f, 0f, -1f));
		// Three frames at rest, then a change of 0.5 on x, which is too small to count as a shake.
		Frames(2);
		Assert.False(l_shake.ProcessShakeDetected());
		EngineHost.SetAcceleration(new Vector3(3f, 0f, -1f));
		Frames(1);
		Assert.True(l_shake.ProcessShakeDetected());
		// The detection is consumed by the first call; asking again with no new motion gives
		// false.
		Assert.False(l_shake.ProcessShakeDetected());

		BrainsssLevel.Paused = true;
		Frames(1);
		// Pausing sets the clip's speed to 0, and unpausing restores the speed it had before, 2.
		Assert.Equal(0f, l_anim["walk"].speed);
		BrainsssLevel.Paused = false;
		Frames(1);
		Assert.Equal(2f, l_anim["walk"].speed);
	}

	#endregion

	#region Fades and materials

	[Fact]
	public void FadesChangeMaterialAlpha()
	{
		GameObject l_fading = null, l_fader = null;
		EngineHost.Build(() =>
		{
			l_fading = Rendered("Fading");
			FadeOut l_f = l_fading.AddComponent<FadeOut>();
			l_f.scale = 10f;
			l_f.delay = 0.1f;
			l_fader = Rendered("Fader");
			// Fading in, the alpha is part way below 0.5 after 9 frames and settles at 0.5.
			l_fader.AddComponent<MaterialFader>().m_doFadeIn = true;
		});
		Frames(9);
		Assert.InRange(l_fading.renderer.material.GetColor("_Tint").a, 0.01f, 0.9f);
		Assert.InRange(l_fader.renderer.material.color.a, 0.01f, 0.49f);
		Frames(60);
		Assert.False(l_fading.active);
		// After its 0.1 s delay the "_Tint" alpha drops. When the fade is done, the object is
		// deactivated and the alpha is set back to 1.
		Assert.Equal(1f, l_fading.renderer.material.GetColor("_Tint").a);
		Assert.Equal(0.5f, l_fader.renderer.material.color.a, 3);
	}

	[Fact]
	public void VariationsSpawnSwapAndTint()
	{
		GameObject l_character = null;
		CharacterVariations l_var = null;
		EngineHost.Build(() =>
		{
			GameObject l_zombie = Rendered("ZombieBody");
			l_zombie.AddComponent<EntityPart>().partType = "zombieBody";
			// Every part starts inactive. CharacterVariations spawns copies under the character,
			// named by partType, as the checks below show.
			l_zombie.active = false;
			GameObject l_zombieEyes = Rendered("ZombieEyes");
			l_zombieEyes.AddComponent<EntityPart>().partType = "zombieEyes";
			l_zombieEyes.active = false;
			GameObject l_eyes = Rendered("HumanEyes");
			EntityPart l_eyesPart = l_eyes.AddComponent<EntityPart>();
			l_eyesPart.partType = "eyes";
			// The eyes have a zombie version of their own, so they swap along with the body.
			l_eyesPart.AddLODDef("zombieVersion", l_zombieEyes);
			l_eyes.active = false;
			// a hat of a variation set is a plain object, with no EntityPart
			GameObject l_hat = Rendered("Hat");
			l_hat.active = false;
			GameObject l_body = Rendered("HumanBody");
			EntityPart l_part = l_body.AddComponent<EntityPart>();
			l_part.partType = "body";
			l_part.subObjects = new List<GameObject> { l_eyes };
			// The hat is spawned through the "hats" set; it has no "zombieVersion" and is dropped
			// when the zombie is shown.
			l_part.AddSubVariationSet("hats", new List<GameObject> { l_hat });
			l_part.AddLODDef("zombieVersion", l_zombie);
			l_body.active = false;
			l_character = new GameObject("Character");
			l_var = l_character.AddComponent<CharacterVariations>();
			l_var.bodyLinks = new List<GameObject> { l_body };
			l_var.variationIndex = 0;
			TintCharacter l_tint = l_character.AddComponent<TintCharacter>();
			l_tint.colorTints = new List<Color> { Color.red, new Color(0f, 0f, 1f, 1f) };
			l_tint.speed = 1f;
			// Tints between red and blue at speed 1 for 0.6 s, after which the TintCharacter
			// removes itself and the shared material returns.
			l_tint.lifeTime = 0.6f;
		});
		Frames(3);
		Assert.Equal("body", l_var.spawnedVariation.name);
		Assert.Equal(l_character.transform, l_var.spawnedVariation.transform.parent);
		// the body's own sub-object is one of its parts, under it
		Assert.Equal(3, l_var.m_spawnedParts.Count);
		Assert.Equal("eyes", l_var.m_spawnedParts[1].name);
		Assert.Equal(l_var.spawnedVariation.transform, l_var.m_spawnedParts[1].transform.parent);
		// While tinting, the spawned body uses the per-instance material, so the tint is applied
		// there rather than to the shared material.
		Assert.Same(l_var.instanceMaterial, l_var.spawnedVariation.renderer.sharedMaterial);
		// 15 frames, 0.5 s: the colour has moved off pure red toward blue.
		Frames(12);
		Color l_c = l_var.instanceMaterial.color;
		Assert.True(l_c.r < 1f && l_c.b > 0f, l_c.ToString());
		// 24 frames, 0.8 s, are past lifeTime 0.6.
		Frames(9);
		Assert.Null(l_character.GetComponent<TintCharacter>());
		Assert.Same(l_var.sharedMaterial, l_var.spawnedVariation.renderer.sharedMaterial);
		GameObject l_human = l_var.spawnedVariation;
		l_var.showZombie = true;
		Frames(1);
		// The human copy is destroyed, so Unity's null comparison is true.
		Assert.True(l_human == null);
		Assert.Equal("zombieBody", l_var.spawnedVariation.name);
		// the eyes swap with the body; the hat has no zombie version and goes
		Assert.Equal(new[] { "zombieBody", "zombieEyes" }, l_var.m_spawnedParts.ConvertAll(p => p.name));
		Assert.Equal(l_var.spawnedVariation.transform, l_var.m_spawnedParts[1].transform.parent);

		// a new random pick (here the only variation) is shown as a zombie again
		l_var.randomize = true;
		Frames(1);
		Assert.Equal(new[] { "zombieBody", "zombieEyes" }, l_var.m_spawnedParts.ConvertAll(p => p.name));

		// no part has a high-res version: the parts shown stay
		GameObject l_shown = l_var.spawnedVariation;
		l_var.showHighRes = true;
		Frames(1);
		Assert.Same(l_shown, l_var.spawnedVariation);
		Assert.Equal(new[] { "zombieBody", "zombieEyes" }, l_var.m_spawnedParts.ConvertAll(p => p.name));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ShaderComponentsSetAndResetTheCameraReplacement()
	{
		// A material built from shader source supplies a Shader named "Occlusion" to pass to both
		// cameras.
		Shader l_shader = new Material("Shader \"Occlusion\" {}").shader;
		Camera l_camA = null, l_camB = null;
		RenderWithShader l_render = null;
		EngineHost.Build(() =>
		{
			l_camA = new GameObject("CamA").AddComponent<Camera>();
			l_camA.gameObject.AddComponent<SetShader>().overrideShader = l_shader;
			l_camB = new GameObject("CamB").AddComponent<Camera>();
			l_render = l_camB.gameObject.AddComponent<RenderWithShader>();
			l_render.inShader = l_shader;
			l_render.assign = true;
		});
		Frames(1);
		// The replacement shader is read from the camera's private m_replacementShader field by
		// reflection.
		Assert.Same(l_shader, Private<Shader>(l_camA, "m_replacementShader"));
		Assert.Same(l_shader, Private<Shader>(l_camB, "m_replacementShader"));
		l_render.assign = false;
		// Clearing assign and setting reset removes the replacement on the next frame, and the
		// component clears reset so it acts once.
		l_render.reset = true;
		Frames(1);
		Assert.Null(Private<Shader>(l_camB, "m_replacementShader"));
		Assert.False(l_render.reset);
	}

	#endregion

	#region Procedural meshes and curves

	[Fact]
	public void StreakAndPlotBuildMeshes()
	{
		StreakRenderer l_streak = null;
		PlotObjects l_plot = null, l_straight = null;
		List<GameObject> l_points = new List<GameObject>();
		EngineHost.Build(() =>
		{
			l_streak = new GameObject("Streak").AddComponent<StreakRenderer>();
			GameObject l_cam = new GameObject("Camera");
			l_cam.tag = "MainCamera";
			l_cam.AddComponent<Camera>();
			l_plot = new GameObject("Plot").AddComponent<PlotObjects>();
			l_plot.gameObject.AddComponent<MeshFilter>();
			foreach (Vector2 l_c in new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) })
			{
				GameObject l_p = new GameObject("Point");
				l_p.transform.position = l_c;
				l_points.Add(l_p);
			}
			l_plot.m_points = l_points;
			l_plot.m_thickness = 0.1f;
			l_plot.m_doIt = true;
			// the same square with a point halfway along its bottom edge: two edges in line
			l_straight = new GameObject("Straight").AddComponent<PlotObjects>();
			l_straight.gameObject.AddComponent<MeshFilter>();
			l_straight.m_points = new List<GameObject>();
			foreach (Vector2 l_c in new[] { new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) })
			{
				GameObject l_p = new GameObject("Point");
				l_p.transform.position = l_c;
				l_straight.m_points.Add(l_p);
			}
			l_straight.m_thickness = 0.1f;
			l_straight.m_doIt = true;
		});
		// Three steps: forward 2 along z, then a quarter turn about y with no further distance.
		l_streak.AddStep(Vector3.zero, 0f, Quaternion.identity, 1f);
		l_streak.AddStep(Vector3.zero, 2f, Quaternion.identity, 1f);
		l_streak.AddStep(Vector3.zero, 2f, Quaternion.Euler(0f, 90f, 0f), 1f);
		l_streak.Draw();
		Frames(1);

		Mesh l_mesh = l_streak.GetComponent<MeshFilter>().sharedMesh;
		Vector3[] l_verts = l_mesh.vertices;
		// Three steps give 8 vertices and 24 triangle indices, 8 triangles.
		Assert.Equal(8, l_verts.Length);
		Assert.Equal(24, l_mesh.triangles.Length);
		Near(new Vector3(0f, 0f, 1f), l_verts[2]);
		Near(new Vector3(-0.5f, 0f, 2f), l_verts[4]);
		Near(new Vector3(2f, 0f, 1.5f), l_verts[6]);
		// drawn again as it grows: the new mesh replaces the old one, which is destroyed
		l_streak.AddStep(Vector3.zero, 1f, Quaternion.identity, 1f);
		l_streak.Draw();
		Frames(1);
		// One more step adds 3 vertices, making 11.
		Assert.Equal(11, l_streak.GetComponent<MeshFilter>().sharedMesh.vertexCount);
		// Unity's bool conversion is false for a destroyed object, so this checks that the old
		// mesh was destroyed and not just detached.
		Assert.False(l_mesh);

		// a closed ribbon 0.2 wide around the square, mitred at the corners
		Mesh l_plotMesh = l_plot.GetComponent<MeshFilter>().sharedMesh;
		// Four points give 16 vertices, four per corner, and 24 indices.
		Assert.Equal(16, l_plotMesh.vertexCount);
		Assert.Equal(24, l_plotMesh.triangles.Length);
		// The point objects are deactivated once the mesh is built.
		Assert.False(l_points[0].active);
		foreach (Vector3 l_v in l_plotMesh.vertices)
		{
			// |x| = |y| puts every vertex on a corner diagonal, where the mitre lies. |x| within
			// 0.101 of 1 means 0.9 inside or 1.1 outside, 0.1 either side of the square.
			Assert.Equal(Mathf.Abs(l_v.x), Mathf.Abs(l_v.y), 3);
			Assert.Equal(1f, Mathf.Abs(l_v.x), 0.101f);
		}
		// the in-line edges meet unmitred on the ribbon, not at the origin
		Vector3[] l_straightVerts = l_straight.GetComponent<MeshFilter>().sharedMesh.vertices;
		// Five points give 20 vertices, each 0.1 in or out from the square, measured as the larger
		// of |x| and |y|.
		Assert.Equal(20, l_straightVerts.Length);
		foreach (Vector3 l_v in l_straightVerts)
		{
			Assert.Equal(1f, Mathf.Max(Mathf.Abs(l_v.x), Mathf.Abs(l_v.y)), 0.101f);
		}
		// At the in-line point the ribbon's edges sit straight below and above it, at y -1.1 and
		// -0.9.
		Near(new Vector3(0f, -1.1f, 0f), l_straightVerts[2]);
		Near(new Vector3(0f, -0.9f, 0f), l_straightVerts[3]);
	}

	[Fact]
	public void PaintersCollectPressedStrokes()
	{
		GUIHitCheck l_hit = null;
		MeshFilter l_colored = null;
		EngineHost.Build(() =>
		{
			// Both painters sit on full-screen 960 x 640 buttons, so every touch lands on them.
			l_hit = Button("Paint", 0.5f, 0.5f, 960, 640);
			l_hit.gameObject.AddComponent<MeshFilter>();
			// Points closer than minDist are skipped; the vertex totals below show that the 50-
			// and 8-pixel steps all count.
			l_hit.gameObject.AddComponent<ScreenPaintTest>().minDist = 0.01f;
			GUIHitCheck l_vc = Button("VertColor", 0.5f, 0.5f, 960, 640);
			l_colored = l_vc.gameObject.AddComponent<MeshFilter>();
			// Three vertices for the vertex colourer to work on.
			l_colored.mesh.vertices = new Vector3[3];
			l_vc.gameObject.AddComponent<VertColorRandom>().minDist = 0.01f;
		});
		Frames(1);
		Touch(100, 300, TouchPhase.Began);
		// A press at x 100 and four moves 50 pixels apart make five points.
		for (int i = 1; i <= 4; i++) Touch(100 + i * 50, 300, TouchPhase.Moved);

		// five points: the newest is held back, so four pairs of strip vertices, one per point
		Vector3[] l_v = l_hit.GetComponent<MeshFilter>().sharedMesh.vertices;
		Assert.Equal(8, l_v.Length);
		// Each pair's midpoint x is the touch x × 1.5/960, so the first, at 100, is 0.15625.
		for (int i = 0; i < 4; i++) Assert.Equal((100 + i * 50) * 1.5f / 960f, (l_v[i * 2].x + l_v[i * 2 + 1].x) / 2f, 4);
		// a stroke past the 300-point cap keeps adding a pair per point
		for (int i = 0; i < 305; i++) Touch(100 + (i % 100) * 8, 320 + (i / 100) * 20, TouchPhase.Moved);
		Assert.Equal(2 * 309, l_hit.GetComponent<MeshFilter>().sharedMesh.vertexCount);
		// The three-vertex mesh's colours are all Color.clear after the strokes.
		Assert.Equal(new[] { Color.clear, Color.clear, Color.clear }, l_colored.sharedMesh.colors);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BezierRebuildsWhenEitherHandleMoves()
	{
		BezierRender l_bezier = null;
		GameObject l_bh = null;
		EngineHost.Build(() =>
		{
			l_bezier = new GameObject("Bezier").AddComponent<BezierRender>();
			l_bezier.m_targetA = new GameObject("A");
			l_bezier.m_targetAh = new GameObject("Ah");
			l_bezier.m_targetAh.transform.position = new Vector3(0f, 1f, 0f);
			l_bezier.m_targetB = new GameObject("B");
			l_bezier.m_targetB.transform.position = new Vector3(4f, 0f, 0f);
			l_bh = l_bezier.m_targetBh = new GameObject("Bh");
			l_bh.transform.position = new Vector3(4f, -1f, 0f);
		});
		// the editor draws gizmos; nothing calls it in play
		MethodInfo l_draw = typeof(BezierRender).GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.NonPublic);
		l_draw.Invoke(l_bezier, null);
		// A cubic curve's midpoint is (A + 3Ah + 3Bh + B) / 8: x = (0 + 0 + 12 + 4) / 8 = 2 and y
		// = (0 + 3 - 3 + 0) / 8 = 0.
		Near(new Vector3(2f, 0f, 0f), Private<Bezier>(l_bezier, "myBezier").GetPointAtTime(0.5f));
		// Moving only B's handle must still rebuild the curve: y becomes (0 + 3 + 3 + 0) / 8 =
		// 0.75.
		l_bh.transform.position = new Vector3(4f, 1f, 0f);
		l_draw.Invoke(l_bezier, null);
		Near(new Vector3(2f, 0.75f, 0f), Private<Bezier>(l_bezier, "myBezier").GetPointAtTime(0.5f));
	}

	#endregion
}
