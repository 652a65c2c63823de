/*
 * These tests play levels through the game's own menus, taps and drags, as a player would. Each
 * test starts through GameTest's Boot or Play. The local helpers turn screen points, GUI texture
 * names and world positions into touch and mouse frames. EngineHost advances each frame by
 * Player.c_step. Finger is the one primitive that writes input and steps a frame; Press, Drag and
 * Tap build on it, and PaintZombies, Send and ConvertAll build on those. Assertions read the
 * game's static state, the user stats and the line-based text that Player.ScreenText returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level from the player: the levels of the scene map as the player builds them,
/// driven through the game's own menus, taps and drags, and the rules they rest on.
/// </summary>
public class LevelPlayTests : GameTest
{
	/// <summary>
	/// This runs after GameTest's constructor, so the engine has already been reset and pointed at
	/// the fresh temporary data folder when the save store loads.
	/// </summary>
	public LevelPlayTests()
	{
		// a fresh install's save store; the game's statics that outlive a level start clean
		SaveGameData.LoadData();
		BrainsssGlobals.GameState = BrainsssGameState.NONE;
		BrainsssGlobals.CurrentLevel = null;
		BrainsssFastForward.Reset();
		// A fixed seed for UnityEngine.Random makes the game's random draws repeat from run to
		// run. Some assertions still allow a range where one draw can go either way.
		UnityEngine.Random.seed = 7;
	}

	/// <summary>
	/// This is the same wait condition that GameTest.Play uses. A level counts as in only once the
	/// level instance exists and the pause button has been registered, not merely when the level
	/// object appears.
	/// </summary>
	static bool LevelIn()
	{
		return !BrainsssLevel.IsNullInstance && ObjectRegister.GetObject<GameObject>("GameGUIPauseButton") != null;
	}

	/// <summary>
	/// This builds a new list on each call, so callers may keep it while frames run. Characters
	/// that are Killed but not yet destroyed are left out. Entries can later become Unity-null once
	/// destroyed, which is why several tests check for null.
	/// </summary>
	static List<T> Alive<T>() where T : Character
	{
		List<T> l_found = new List<T>();
		foreach (T l_c in (T[])UnityEngine.Object.FindObjectsOfType(typeof(T)))
		{
			if (!l_c.Killed) l_found.Add(l_c);
		}
		return l_found;
	}

	/// <summary>
	/// This is a linear scan over every Transform in the scene that returns the first name match,
	/// or null when there is none. With duplicate names, which one comes back depends on the order
	/// FindObjectsOfType returns.
	/// </summary>
	static GameObject Named(string p_name)
	{
		foreach (Transform l_t in (Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
		{
			if (l_t.name == p_name) return l_t.gameObject;
		}
		return null;
	}

	// a finger as the player's commands move it (touch, drag, tap), frames at the player's step without its wall clock
	static void Finger(Vector2 p_at, TouchPhase p_phase, Vector2 p_delta)
	{
		// Each call is exactly one frame with a single touch, id 0.
		EngineHost.SetTouches(new Touch(0, p_at, p_delta, p_phase));
		// The mouse follows the same point, with its button held for Began and Moved and released
		// on Ended. Code that reads either touches or the mouse therefore sees the same press and
		// release.
		EngineHost.SetMouse(p_at, p_phase != TouchPhase.Ended);
		EngineHost.Step(Player.c_step);
	}

	/// <summary>
	/// A tap takes three frames: touch down, touch up at the same point with no delta, then one
	/// more frame before the caller reads state. Two Press calls in a row put the second touch
	/// three frames, 0.1 s, after the first, which the game takes as a double tap.
	/// </summary>
	static void Press(Vector2 p_at)
	{
		Finger(p_at, TouchPhase.Began, Vector2.zero);
		Finger(p_at, TouchPhase.Ended, Vector2.zero);
		EngineHost.Step(Player.c_step);
	}

	/// <summary>
	/// The drag has twelve finger frames plus one trailing frame. The ten Moved frames walk the
	/// straight line in tenths, each reporting a tenth of the span as its delta. For example,
	/// (100,200) to (300,200) moves through 120, 140 and so on up to 300, each with delta (20,0).
	/// The last Moved frame already sits at p_to.
	/// </summary>
	static void Drag(Vector2 p_from, Vector2 p_to)
	{
		Finger(p_from, TouchPhase.Began, Vector2.zero);
		for (int i = 1; i <= 10; i++)
		{
			Finger(Vector2.Lerp(p_from, p_to, i / 10f), TouchPhase.Moved, (p_to - p_from) / 10f);
		}
		Finger(p_to, TouchPhase.Ended, Vector2.zero);
		EngineHost.Step(Player.c_step);
	}

	/// <summary>
	/// This presses the centre of the first enabled GUITexture with this name whose centre x lies
	/// strictly between 0 and 960, so textures placed outside that range are skipped. It returns
	/// false without running any frame when none qualifies. Callers that wrap it in Assert.True
	/// fail on a missing button; others ignore the result.
	/// </summary>
	static bool Tap(string p_name)
	{
		foreach (GUITexture l_texture in (GUITexture[])UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)))
		{
			Rect l_r = l_texture.GetScreenRect();
			Vector2 l_at = new Vector2(l_r.x + l_r.width * 0.5f, l_r.y + l_r.height * 0.5f);
			if (l_texture.enabled && l_texture.name == p_name && l_at.x > 0f && l_at.x < 960f)
			{
				Press(l_at);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// WorldToScreenPoint gives pixel coordinates with the origin at the bottom left and depth in
	/// z. The implicit Vector3-to-Vector2 conversion drops the depth.
	/// </summary>
	static Vector2 OnScreen(Vector3 p_world)
	{
		return Camera.main.WorldToScreenPoint(p_world);
	}

	// a finger painted across every zombie
	static void PaintZombies()
	{
		// The box starts at +MaxValue for the minimum and -MaxValue for the maximum, so the first
		// zombie sets both corners. The drag runs from the box's top left to its bottom right
		// (screen y grows upward) with 30 px margins sideways and 10 px vertically. For example,
		// zombies at (400,300) and (500,260) give a drag from (370,310) to (530,250).
		Vector2 l_min = new Vector2(float.MaxValue, float.MaxValue), l_max = -l_min;
		foreach (Zombie l_z in Alive<Zombie>())
		{
			l_min = Vector2.Min(l_min, OnScreen(l_z.Position));
			l_max = Vector2.Max(l_max, OnScreen(l_z.Position));
		}
		Drag(new Vector2(l_min.x - 30f, l_max.y + 10f), new Vector2(l_max.x + 30f, l_min.y - 10f));
	}

	/// <summary>
	/// The tap gives the current selection its target. The 0.3 s of frames after it let the order
	/// take effect before the caller asserts anything.
	/// </summary>
	static void Send(Vector3 p_world)
	{
		Press(OnScreen(p_world));
		Run(0.3f);
	}

	// every zombie sent at the humans, until they are all converted (or p_seconds pass)
	static void ConvertAll(float p_seconds = 40f)
	{
		// ConvertAll paints whatever zombies are alive now and sends them north of the block. It
		// then checks every 0.5 s and stops as soon as no human is alive, or after p_seconds (80
		// checks at the default). It asserts nothing itself; callers check the outcome.
		PaintZombies();
		Send(new Vector3(0f, 0f, 4f));
		for (float t = 0; t < p_seconds && Alive<Human>().Count > 0; t += 0.5f)
		{
			Run(0.5f);
		}
	}

	static string Screen()
	{
		return Player.ScreenText();
	}

	/// <summary>
	/// Three menu taps lead to the level menu, and a second PlayButton tap there starts Level_1_1.
	/// </summary>
	[Fact]
	public void PlayOnTheLevelMenuLoadsTheLevelBehindItsLoadingScreen()
	{
		Boot();
		foreach (string l_button in new[] { "PlayButton", "StrategyButton", "PhaseButton" })
		{
			Assert.True(Tap(l_button));
			Run(0.5f);
		}
		Assert.True(Tap("PlayButton"));
		bool l_loading = false;
		// The loading screen only shows for a while before the level is in, so it is tested on
		// every frame and latched with |=.
		Until(() => { l_loading |= Screen().Contains("text LevelTitle: LEVEL 1-1") && Screen().Contains("Tip: TIP:"); return LevelIn(); });

		Assert.True(l_loading);
		Assert.Equal(BrainsssGameState.LEVEL, BrainsssGlobals.GameState);
		Assert.Equal("Level_1_1", BrainsssGlobals.CurrentLevel.UID);
		Assert.Contains("button GamePauseButton", Screen());
		Assert.Equal(4, Alive<Zombie>().Count);
		Assert.Equal(8, Alive<Human>().Count);
		// On the fresh save store this is the first play, so the play counter reads 1.
		Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_1", 0, BrainsssUserStats.LevelKeys.playCount));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void APaintedSelectionWalksRoundTheBlockToATapAndADoubleTapAddsAWaypoint()
	{
		Play("Level_1_1");
		List<Zombie> l_zombies = Alive<Zombie>();
		PaintZombies();
		// Each painted zombie shows its selection ring, and the interface holds all four.
		Assert.All(l_zombies, z => Assert.True(z.ShowSelection));
		Assert.Equal(4, BrainsssLevel.InterfaceManager.selectedZombies.Count);

		Send(new Vector3(0f, 0f, 2f));
		Assert.True(BrainsssLevel.ZombieTarget.active);
		Assert.All(l_zombies, z => Assert.Equal("followingPath", z.StateMachine.CurrentState.Name));
		Assert.False(BrainsssLevel.Paused);
		// This gives 40 checks of 0.2 s, 8 s in all. Every check requires that no zombie sits
		// inside the block shrunk by a 0.2 margin on each side.
		for (int i = 0; i < 40; i++)
		{
			Run(0.2f);
			// the block at x -2..2, z -6..0 has no nav nodes: the path goes round it
			Assert.DoesNotContain(l_zombies, z => z != null && Mathf.Abs(z.Position.x) < 1.8f && z.Position.z > -5.8f && z.Position.z < -0.2f);
		}
		// Walking round the block, at least one zombie ends up north of it.
		Assert.Contains(l_zombies, z => z != null && z.Position.z > 0f);

		PaintZombies();
		Vector2 l_at = OnScreen(new Vector3(-6f, 0f, -3f));
		// Two presses at the same screen point, three frames apart, make the double tap.
		Press(l_at);
		Press(l_at);
		Run(0.3f);
		// "(Clone)" is the suffix Unity gives to an instantiated copy of a prefab, so this finds
		// the waypoint marker the double tap placed.
		Assert.NotNull(Named("targetWaypoint(Clone)"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SelectAllSplitAndGroupButtonsOnTheLeftHandedSide()
	{
		Boot();
		// Both options are set from the main menu, before the level is started.
		BrainsssUserStats.SetValue(BrainsssUserStats.GlobalKeys.groupingToolbar, true);
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.TOGGLE_LEFT_HANDED, string.Empty, string.Empty);
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.LEVEL, "Level_1_1", string.Empty);
		Until(LevelIn);
		Run(0.5f);
		// the left-handed option mirrors the side buttons
		Assert.Equal(0.94f, Named("SelectAllButton").transform.position.x, 3);
		Assert.Equal(0.95f, Named("GroupText1").transform.position.x, 3);
		InterfaceManager l_im = BrainsssLevel.InterfaceManager;

		// Select all takes the four zombies. GroupSet1 stores them as group 1, whose label reads
		// 04. Split halves the selection to 2, and Group1 brings back the stored four.
		Tap("SelectAllButton");
		Assert.Equal(4, l_im.selectedZombies.Count);
		Tap("GroupSet1");
		Assert.Contains("GroupText1: 04", Screen());
		Tap("SplitButton");
		Assert.Equal(2, l_im.selectedZombies.Count);
		Tap("Group1");
		Assert.Equal(4, l_im.selectedZombies.Count);
		foreach (BrainsssUserStats.LevelKeys l_key in new[] { BrainsssUserStats.LevelKeys.selectAllUsed, BrainsssUserStats.LevelKeys.splitUsed,
			BrainsssUserStats.LevelKeys.groupSetUsed, BrainsssUserStats.LevelKeys.groupSelectUsed })
		{
			// Each of the four toolbar actions was used once, so each counter reads 1.
			Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_1", 0, l_key));
		}
	}

	[Fact]
	public void TwoFingersPanTheCameraWithinItsLimitsAndKeysZoom()
	{
		Play("Level_1_1");
		Transform l_pan = BrainsssLevel.CameraPanTransform;
		Vector3 l_start = l_pan.position;
		// two fingers dragged right to left across the screen: the camera follows, then the limits hold it
		for (int i = 0; i <= 60; i++)
		{
			TouchPhase l_phase = i == 0 ? TouchPhase.Began : i == 60 ? TouchPhase.Ended : TouchPhase.Moved;
			Vector2 l_move = new Vector2(-15f, 0f);
			EngineHost.SetTouches(new Touch(0, new Vector2(900f - 15f * i, 300f), l_move, l_phase), new Touch(1, new Vector2(930f - 15f * i, 340f), l_move, l_phase));
			EngineHost.Step(Player.c_step);
		}
		Run(0.2f);
		// the limit east (inner edge at x 60) holds the camera box's right side
		Assert.InRange(l_pan.position.x, l_start.x + 20f, 60f - InterfaceManager.s_curCameraOBB2D.Width / 2f + 0.5f);

		Player.Key("Minus");
		Run(1f);
		// The minus key zooms out to a local z of -24. Two plus presses then bring it to -11.
		Assert.Equal(-24f, BrainsssLevel.CameraZoomTransform.localPosition.z, 2);
		Player.Key("Plus");
		Run(1f);
		Player.Key("Plus");
		Run(1f);
		Assert.Equal(-11f, BrainsssLevel.CameraZoomTransform.localPosition.z, 2);
		// the camera box that the limits hold is as wide as the view's near edge on the ground
		RaycastHit l_left, l_right;
		// These are rays through the viewport's bottom-left (0,0) and bottom-right (1,0) corners
		// against layer 31 only (mask bit 31). The distance between the two hits is the ground
		// width of the view's near edge.
		Assert.True(Physics.Raycast(Camera.main.ViewportPointToRay(Vector3.zero), out l_left, 1000, 1 << 31));
		Assert.True(Physics.Raycast(Camera.main.ViewportPointToRay(Vector3.right), out l_right, 1000, 1 << 31));
		Assert.Equal((l_right.point - l_left.point).magnitude, InterfaceManager.s_curCameraOBB2D.Width, 2);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PauseFreezesTheLevelAndShowsItsGoalAndStarTargetsThenResumes()
	{
		Play("Level_1_1");
		PaintZombies();
		Send(new Vector3(0f, 0f, -10f));
		Run(1f);
		Assert.True(Tap("GamePauseButton"));
		float l_time = BrainsssLevel.GameTime;
		bool l_flash = false;
		// Run(Player.c_step) runs exactly one frame, so this is 60 frames, 2 s. The blinking timer
		// is caught on whichever frames show --:--.
		for (int i = 0; i < 60; i++)
		{
			Run(Player.c_step);
			l_flash |= Screen().Contains("LevelTimer: --:--");
		}
		Assert.Equal(BrainsssGameState.PAUSE_MENU, BrainsssGlobals.GameState);
		// The game time is unchanged, compared exactly, after 2 s in the pause menu.
		Assert.Equal(l_time, BrainsssLevel.GameTime);
		Assert.True(l_flash);
		string l_screen = Screen();
		// Screen text writes a line break as " | ".
		Assert.Contains("LevelGoal: Convert every human | before the time runs out.", l_screen);
		Assert.Contains("ScoreNeeded3: 01:00 OR FASTER TIME", l_screen);
		Assert.DoesNotContain("button GamePauseButton", l_screen);

		// in a level, the pause menu opens the level's upgrades, and their back button returns to it
		Assert.True(Tap("PauseUpgradesButton"));
		Run(0.5f);
		Assert.Equal(BrainsssGameState.GAME_LEVEL_UPGRAGES, BrainsssGlobals.GameState);
		Assert.Contains("Slot1Cost: 50 BB", Screen());
		Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_1", 0, BrainsssUserStats.LevelKeys.levelPowerupMenus));
		Assert.True(Tap("BackButton"));
		Run(0.5f);
		Assert.Equal(BrainsssGameState.PAUSE_MENU, BrainsssGlobals.GameState);

		// the back key resumes
		Player.Key("Escape");
		Run(1f);
		Assert.Equal(BrainsssGameState.LEVEL, BrainsssGlobals.GameState);
		// One second of frames after resuming must move game time on by more than 0.9.
		Assert.True(BrainsssLevel.GameTime > l_time + 0.9f);
		// the app sent to the background and back comes back paused
		EngineHost.Pause(true);
		EngineHost.Pause(false);
		Run(0.5f);
		Assert.Equal(BrainsssGameState.PAUSE_MENU, BrainsssGlobals.GameState);
		Assert.True(BrainsssLevel.Paused);
	}

	[Fact]
	public void InCasualModeThePauseMenuShowsTheCasualStarTargets()
	{
		Play("Level_1_1", true);
		Run(0.5f);
		Tap("GamePauseButton");
		Run(0.5f);
		string l_screen = Screen();
		// Casual mode is a static that outlives the test. It is turned off before the assertions,
		// so a failing assertion cannot leave it on for the next test.
		BrainsssGlobals.CasualMode = false;
		// These are the casual targets. The normal three-star target is 01:00, as the pause test
		// shows.
		Assert.Contains("ScoreNeeded2: 02:00 OR FASTER TIME", l_screen);
		Assert.Contains("ScoreNeeded3: 01:30 OR FASTER TIME", l_screen);
	}

	[Fact]
	public void RestartAndQuitAskFirstThenReloadOrLeave()
	{
		Play("Level_1_1");
		PaintZombies();
		Send(new Vector3(0f, 0f, 4f));
		// Six seconds of play make the restart and the quit count as mid-level ones.
		Run(6f);
		Tap("GamePauseButton");
		Run(0.5f);
		Tap("RestartButton");
		Run(0.5f);
		Assert.Contains("Title: RESTART THIS LEVEL?", Screen());
		// the back key answers "No"
		Player.Key("Escape");
		Run(0.5f);
		Assert.Contains("button ResumeButton", Screen());
		Tap("RestartButton");
		Run(0.5f);
		Tap("ConfirmRestartYesButton");
		// The reload is done when the level is back in with its clock at zero and all eight humans
		// alive.
		Until(() => LevelIn() && BrainsssLevel.GameTime == 0f && Alive<Human>().Count == 8);
		Assert.Equal(BrainsssGameState.LEVEL, BrainsssGlobals.GameState);

		Run(0.5f);
		// the back key pauses
		Player.Key("Escape");
		Run(0.5f);
		Tap("QuitLevelButton");
		Run(0.5f);
		Assert.Contains("Title: QUIT THIS LEVEL?", Screen());
		Tap("ConfirmQuitYesButton");
		Until(() => BrainsssGlobals.GameState == BrainsssGameState.LEVEL_MENU);
		Assert.True(BrainsssLevel.IsNullInstance);
		foreach (BrainsssUserStats.LevelKeys l_key in new[] { BrainsssUserStats.LevelKeys.retries, BrainsssUserStats.LevelKeys.midLevelRetries,
			BrainsssUserStats.LevelKeys.quits, BrainsssUserStats.LevelKeys.midLevelQuits })
		{
			Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_1", 0, l_key));
		}
		// The restart counts as a second play.
		Assert.Equal(2, BrainsssUserStats.GetLevelCounter("Level_1_1", 0, BrainsssUserStats.LevelKeys.playCount));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ZombiesConvertEveryHumanAndConversionsDropBucks()
	{
		Play("Level_1_1");
		PaintZombies();
		Send(new Vector3(0f, 0f, 4f));
		int l_coins = 0;
		bool l_tinted = false;
		// This allows up to 400 checks of 0.1 s. l_coins keeps the most coins present at any one
		// check, not the count at the end.
		for (float t = 0; t < 40f && Alive<Human>().Count > 0; t += 0.1f)
		{
			Run(0.1f);
			l_coins = Mathf.Max(l_coins, ((BrainsssBucksCoin[])UnityEngine.Object.FindObjectsOfType(typeof(BrainsssBucksCoin))).Length);
			// a bitten human flashes the damage tint on its own material
			l_tinted |= Alive<Human>().Exists(h => h.GetComponent<TintCharacter>() != null && h.GetComponent<TintCharacter>().enabled);
		}
		Assert.True(l_tinted);
		// The extra 1.5 s lets the last bites finish.
		Run(1.5f);
		// a bite that runs out just as the health does kills instead, rarely
		Assert.InRange(BrainsssUserStats.TotalHumansConverted, 7, 8);
		// Every one of the eight humans ends up either converted or killed.
		Assert.Equal(8, BrainsssUserStats.TotalHumansConverted + BrainsssUserStats.TotalHumansKilled);
		// Each converted human becomes a zombie, added to the four the level starts with.
		Assert.Equal(4 + BrainsssUserStats.TotalHumansConverted, Alive<Zombie>().Count);
		// Tux's zombie is named Hero_Tux…; every other zombie's name starts with Zombie.
		Assert.All(Alive<Zombie>(), z => Assert.StartsWith(z.character == "c_tux" ? "Hero_Tux" : "Zombie", z.name));
		Assert.InRange(l_coins, 5, 10);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HumansFleeAndPoliceShootWhileZombiesConvertThem()
	{
		Play("Level_1_2");
		PaintZombies();
		Send(new Vector3(0f, 0f, 4f));
		bool l_fled = false, l_shot = false;
		for (float t = 0; t < 40f && Alive<Human>().Count > 0; t += 0.1f)
		{
			Run(0.1f);
			l_fled |= Alive<Human>().Exists(h => h.StateMachine.CurrentState.Name == "fleeing");
			// Any zombie that is hurt but still alive marks a police hit.
			l_shot |= Alive<Zombie>().Exists(z => z.GetHealth() < z.Health.Max && z.GetHealth() > 0f);
		}
		Assert.True(l_fled);
		Assert.True(l_shot);
		// The two police officers in Level_1_2 are both converted.
		Assert.Equal(2, BrainsssUserStats.TotalPoliceConverted);
	}

	[Fact]
	public void AMedicsCureTurnsAWoundedZombieBackIntoAHuman()
	{
		// Select all followed by two splits leaves a single zombie selected.
		Play("Level_2_2");
		Run(0.5f);
		Tap("SelectAllButton");
		Tap("SplitButton");
		Tap("SplitButton");
		List<Zombie> l_sent = BrainsssLevel.InterfaceManager.selectedZombies;
		Assert.Single(l_sent);
		Zombie l_zombie = l_sent[0];
		// Health 10 makes it the wounded zombie that the medic cures.
		l_zombie.Health.Value = 10f;
		Send(new Vector3(3f, 0f, 1f));
		Until(() => BrainsssUserStats.TotalZombiesConverted > 0);
		Run(1.5f);
		// The cured zombie's object is destroyed, so it compares equal to null through Unity's
		// overloaded operator.
		Assert.True(l_zombie == null);
		// Of the level's four zombies, three remain.
		Assert.Equal(3, Alive<Zombie>().Count);
	}

	[Fact]
	public void ForcedToFleeHumansEscapeATowerDefenseLevelAndFailIt()
	{
		Play("Level_2_1");
		PaintZombies();
		Send(new Vector3(0f, 0f, -10f));
		// Up to 19 s, no human has fled and the escape counter still reads 00.
		Run(19f);
		Assert.DoesNotContain(Alive<Human>(), h => h.StateMachine.CurrentState.Name == "fleeing");
		Assert.Contains("LevelEscape: 00", Screen());
		Until(() => BrainsssGlobals.GameState == BrainsssGameState.LEVEL_FAILURE && Screen().Contains("Description: Too many humans escaped!"));
		// The level fails once three humans have escaped, with none killed.
		Assert.Equal(3, BrainsssLevel.EntityManger.m_escapedHumansCount);
		Assert.Equal(0, BrainsssUserStats.TotalHumansKilled);
		Assert.Contains("LevelEscape: 03", Screen());
		Assert.Equal(BrainsssLevelStateResult.FailureMaxHumansEscaped, BrainsssGlobals.LevelStateManager.Result);
	}

	[Fact]
	public void EveryZombieEscapingWithTheEscapeTargetMetWinsTheLevel()
	{
		Play("Level_1_1");
		BrainsssLevelStateManager l_rules = BrainsssGlobals.LevelStateManager;
		// These rule fields are changed after the level has started. Winning then needs four
		// zombie escapes instead of every human gone.
		l_rules.m_successKillAllHumans = false;
		l_rules.m_successMinZombiesEscaped = 4;
		PaintZombies();
		Send(new Vector3(0f, 0f, -10f));
		// The rules start evaluating from the first order.
		Assert.True(l_rules.IsEvaluating);
		foreach (Zombie l_zombie in Alive<Zombie>())
		{
			// Escape is called directly, without walking to an exit.
			l_zombie.Escape();
		}
		// Half a second lets the rules count the escapes and settle on the result.
		Run(0.5f);
		Assert.Equal(4, BrainsssLevel.EntityManger.m_escapedZombiesCount);
		Assert.True(l_rules.HasSucceeded);
		Assert.Equal(BrainsssLevelStateResult.SuccessMinZombiesEscaped, l_rules.Result);
	}

	[Fact]
	public void APatrolTheZonesAFearZoneAndATriggerEachDoWhatTheyAreMadeFor()
	{
		// Level_2_2 holds them: a user path into a scare zone, a fear zone, stun and pull zones, a trigger
		Play("Level_2_2");
		Run(0.5f);
		Human l_patroller = Named("Patroller").GetComponent<Human>();
		Entity l_source = Named("PullZone").GetComponent<EntityEffectZone>().m_source;
		TriggerZone l_trigger = Named("TriggerZone").GetComponent<TriggerZone>();
		List<Zombie> l_targets = l_trigger.GetComponent<ZombieTrigger>().m_targets;
		// The second trigger target is made unselectable, so painting selects three of the four
		// zombies.
		l_targets[1].m_unselectable = true;
		PaintZombies();
		List<Zombie> l_selected = BrainsssLevel.InterfaceManager.selectedZombies;
		Assert.Equal(3, l_selected.Count);
		Assert.False(l_targets[1].ShowSelection);
		// the level runs from the first order: the patrol walks its user path, which ends in the scare zone
		Send(new Vector3(0f, 0f, -10f));
		Assert.Equal("userPath", l_patroller.StateMachine.CurrentState.Name);
		// The patroller's z is recorded so that one second later it must be more than 0.5 further
		// south.
		float l_z = l_patroller.Position.z;
		Run(1f);
		Assert.True(l_patroller.Position.z < l_z - 0.5f);
		// the humans near the fear zone (north-west) flee, those far from it do not
		Assert.All(Alive<Human>().FindAll(h => h.Position.x < -5f && h.Position.z > 2f), h => Assert.Contains(h.StateMachine.CurrentState.Name, new[] { "scared", "fleeing" }));
		Assert.Equal("idle", Alive<Human>().Find(h => h.Position == new Vector3(6f, 0f, 5f)).StateMachine.CurrentState.Name);
		// C# 9's "is … or …" pattern matches either state name.
		Until(() => l_patroller.StateMachine.CurrentState.Name is "scared" or "fleeing");
		// The patrol stops between z -5.5 and -4.5.
		Assert.InRange(l_patroller.Position.z, -5.5f, -4.5f);

		// the first zombie in the west corridor fires the trigger once: the unselectable one becomes selected,
		// the one selected already stays in the selection once
		Send(new Vector3(-5f, 0f, -3f));
		Until(() => !l_trigger.enabled);
		Assert.False(l_targets[1].m_unselectable);
		Assert.True(l_targets[1].ShowSelection);
		Assert.Equal(4, l_selected.Count);
		// Distinct checks that the trigger added no duplicate entry for the zombie that was
		// already selected.
		Assert.Equal(4, l_selected.Distinct().Count());
		// the zombies that walk into the stun zone are stunned there
		Until(() => Alive<Zombie>().Count(z => z.StateMachine.CurrentState.Name == "stunned") == 3);
		Assert.All(Alive<Zombie>().FindAll(z => z.StateMachine.CurrentState.Name == "stunned"), z => Assert.InRange(Vector2.Distance(new Vector2(z.Position.x, z.Position.z), new Vector2(-5f, -3f)), 0f, 1.6f));

		// the zombie sent into the pull zone is pulled, within its second, across the block to (a unit from) the
		// police man that is its source
		Send(new Vector3(5f, 0f, -9f));
		// When the pull starts, the zombie is still more than 10 units from its source.
		Until(() => l_targets[1].StateMachine.CurrentState.Name == "moved");
		Assert.True(Vector3.Distance(l_targets[1].Position, l_source.Position) > 10f);
		// 0.95 s later, it is still in the moved state and lies 0.8 to 2 units from the source.
		Run(0.95f);
		Assert.Equal("moved", l_targets[1].StateMachine.CurrentState.Name);
		Assert.InRange(Vector3.Distance(l_targets[1].Position, l_source.Position), 0.8f, 2f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LosingEveryZombieShowsTheFailureScreenWithATip()
	{
		Play("Level_1_2");
		PaintZombies();
		// the pit at the south-west kills the zombies that walk in
		Send(new Vector3(-6f, 0f, -10f));
		// The heading shows the level number as 1-2.
		Until(() => BrainsssGlobals.GameState == BrainsssGameState.LEVEL_FAILURE && Screen().Contains("Heading: 1-2 FAILED!"));
		Run(0.5f);
		string l_screen = Screen();
		// The level lists several failure texts, and the screen must show one of them with its
		// line breaks written as " | ".
		Assert.Contains(BrainsssGlobals.CurrentLevel.FailureZombiesDead, d => l_screen.Contains("Description: " + d.Replace("\n", " | ")));
		Assert.Matches("text Tip: (Paint|Tap|Watch|Shake)", l_screen);
		Assert.Contains("button FailureRestartButton", l_screen);
		// All four zombies were killed in the pit.
		Assert.Equal(4, BrainsssUserStats.TotalZombiesKilled);
		Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_2", 0, BrainsssUserStats.LevelKeys.failure));

		Tap("FailureRestartButton");
		Until(() => LevelIn() && Alive<Zombie>().Count == 4);
		Assert.Equal(BrainsssGameState.LEVEL, BrainsssGlobals.GameState);
		// A restart from the failure screen does not count as a mid-level retry.
		Assert.Equal(0, BrainsssUserStats.GetLevelCounter("Level_1_2", 0, BrainsssUserStats.LevelKeys.midLevelRetries));
	}

	[Fact]
	public void ConvertingEveryHumanScoresStarsAndBucksThenLeadsToTheNextLevel()
	{
		Play("Level_1_1");
		ConvertAll();
		Until(() => Screen().Contains("Heading: 1-1 COMPLETE!"));
		// the star and bucks counts run up to the new totals
		Run(3f);
		string l_screen = Screen();
		// The time is floored to whole seconds. That floored value is the one shown, stored as the
		// best time, and scored.
		float l_time = Mathf.Floor(BrainsssLevel.GameTime);
		Assert.Contains("ScoreSlot: " + BrainsssLevelStateManager.TimeToString(l_time), l_screen);
		Assert.Equal(l_time, BrainsssUserStats.GetLevelCounter("Level_1_1", 0f, BrainsssUserStats.LevelKeys.bestTime));
		// the level's score for the time; new stars (at most three a level) bring 25 bucks each, the rest are dropped coins
		int l_score = BrainsssGlobals.CurrentLevel.GetScoreLevel(l_time, true);
		Assert.Equal(l_score, BrainsssUserStats.GetLevelStarsCollected("Level_1_1", 0));
		Assert.Equal(Mathf.Min(3, l_score), BrainsssUserStats.TotalStarsCollected);
		// The format "{0, 2:00}" pads to at least two digits, so 7 shows as 07.
		Assert.Contains("BucksCount: " + string.Format("{0, 2:00}", BrainsssUserStats.TotalBrainsssBucks), l_screen);
		// For example, three new stars bring 75 bucks. A total of 110 leaves 35 from coins, and 35
		// % 5 is 0.
		Assert.Equal(0, (BrainsssUserStats.TotalBrainsssBucks - 25 * Mathf.Min(3, l_score)) % 5);
		Assert.Contains("Stars" + Mathf.Min(3, l_score) + "Text: STARS: " + Mathf.Min(3, l_score), l_screen);

		Tap("NextLevelButton");
		Until(() => LevelIn() && BrainsssGlobals.CurrentLevel.UID == "Level_1_2" && Alive<Human>().Count == 8);
		Assert.Equal(BrainsssGameState.LEVEL, BrainsssGlobals.GameState);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void InCasualModeStarsAndTheNextStarTargetFollowTheCasualThresholds()
	{
		Play("Level_1_1", true);
		// casual mode selects every zombie itself; a slow finish, past the normal two-star time (with no time limit)
		BrainsssGlobals.LevelStateManager.m_failureTimer = 0f;
		Send(new Vector3(0f, 0f, -10f));
		Run(95f);
		Send(new Vector3(0f, 0f, 4f));
		Until(() => Screen().Contains("Heading: 1-1 COMPLETE!"));
		Run(3f);
		float l_time = Mathf.Floor(BrainsssLevel.GameTime);
		LevelDef l_level = BrainsssGlobals.CurrentLevel;
		// A finish within the casual three-star time scores 3, within the casual two-star time
		// scores 2, and anything slower scores 1.
		int l_score = l_time <= l_level.m_casualThreeStarScore ? 3 : l_time <= l_level.m_casualTwoStarScore ? 2 : 1;
		Assert.Contains("Stars" + l_score + "Text: STARS: " + l_score, Screen());
		// After one star the next target is the two-star time; otherwise it is the three-star
		// time.
		float l_next = l_score == 1 ? l_level.m_casualTwoStarScore : l_level.m_casualThreeStarScore;
		Assert.Contains("ScoreNeededLine01: Finish in " + BrainsssLevelStateManager.TimeToString(l_next) + " or less", Screen());
		// Casual mode is a static, so it is turned back off.
		BrainsssGlobals.CasualMode = false;
	}

	[Fact]
	public void RageFillsFromConversionsAndItsButtonBoostsTheZombiesForItsTime()
	{
		Play("Level_1_1");
		// the level kept going when its humans are gone, so the rage can run out
		BrainsssGlobals.LevelStateManager.m_successKillAllHumans = false;
		PaintZombies();
		Send(new Vector3(0f, 0f, 4f));
		// The rage button appears once the meter is full.
		Until(() => Screen().Contains("button RageButton"));
		// a conversion fills a fifth of the meter
		Assert.InRange(BrainsssUserStats.TotalHumansConverted, 5, 6);
		// The meter holds at most 5 (setting 50 reads back 5 in the rules test). Five or six
		// conversions therefore both read 5.
		Assert.Equal(5f, BrainsssApplication.RageValue);
		Zombie l_zombie = Alive<Zombie>().Find(z => z.character == "c_zombie");
		float l_health = l_zombie.Health.Max;
		Run(0.5f);
		Tap("RageButton");
		Run(0.1f);
		Assert.True(BrainsssGlobals.RageActive);
		Assert.Contains("RageActiveText: RAGE!", Screen());
		// While rage is on, the c_zombie's max health doubles.
		Assert.Equal(l_health * 2f, l_zombie.Health.Max, 3);
		Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_1", 0, BrainsssUserStats.LevelKeys.rageUsed));

		// Rage lasts about ten seconds: still on after 9.6 s, off by 10.2 s after the tap.
		Run(9.5f);
		Assert.True(BrainsssGlobals.RageActive);
		Run(0.6f);
		Assert.False(BrainsssGlobals.RageActive);
		// Ending drains the meter to zero and restores max health.
		Assert.Equal(0f, BrainsssApplication.RageValue);
		Assert.Equal(l_health, l_zombie.Health.Max, 3);
		Assert.DoesNotContain("RageActiveText", Screen());
	}

	[Fact]
	public void ZombiesWreckTheHumanStructureWhichCountsForTheTotalRageAndItsAchievement()
	{
		Play("Level_1_2");
		HumanStructure l_structure = (HumanStructure)UnityEngine.Object.FindObjectOfType(typeof(HumanStructure));
		PaintZombies();
		Send(l_structure.Position);
		Until(() => l_structure.Killed);
		Assert.Equal(1, BrainsssUserStats.TotalHumanStructuresDestroyed);
		// A wrecked structure adds one unit to the meter, the same as a conversion.
		Assert.Equal(1f, BrainsssApplication.RageValue);
		// One of 1000 objects is reported as 0.1, progress given in percent.
		Assert.Equal(0.1, Social.ReportedProgress["destroy_1000_random_objects"], 3);
	}

	[Fact]
	public void Rules_AShakeStartsRageWhichKeepsHealthAsAShareAndOnlyEverFalls()
	{
		Play("Level_1_1");
		PaintZombies();
		Send(new Vector3(0f, 0f, -10f));
		// A meter of 4 is below full, so triggering does nothing.
		BrainsssApplication.RageValue = 4f;
		BrainsssApplication.TriggerRage();
		Assert.False(BrainsssGlobals.RageActive);
		// Values above the cap are clamped, so 50 reads back 5.
		BrainsssApplication.RageValue = 50f;
		Assert.Equal(5f, BrainsssApplication.RageValue);
		Zombie l_zombie = Alive<Zombie>().Find(z => z.character == "c_zombie");
		// This is 50 out of a max of 110; Tux's powerup raises 100 to 110.
		l_zombie.Health.Value = 50f;

		Player.Shake();
		Run(0.1f);
		Assert.True(BrainsssGlobals.RageActive);
		// The shake starts rage. Max health doubles from 110 to 220, and health keeps its share:
		// 50/110 of 220 is 100.
		Assert.Equal(220f, l_zombie.Health.Max, 3);
		Assert.Equal(100f, l_zombie.GetHealth(), 3);
		// While rage is on, adding to the meter does not raise it past 5.
		BrainsssApplication.RageValue += 1f;
		Assert.Equal(5f, BrainsssApplication.RageValue);

		Run(10.5f);
		Assert.False(BrainsssGlobals.RageActive);
		// Back at a max of 110, health stays 100 rather than the 50 its share would give.
		Assert.Equal(110f, l_zombie.Health.Max, 3);
		Assert.Equal(100f, l_zombie.GetHealth(), 3);
	}

	[Fact]
	public void FastForwardComesAfterTheLevelsTimeAndDoublesTheGameSpeed()
	{
		Play("Level_1_1");
		PaintZombies();
		Send(new Vector3(0f, 0f, -10f));
		// The button is absent at 18.3 s of play and present by 20.8 s (Send adds 0.3 s).
		Run(18f);
		Assert.DoesNotContain("FastForwardButton", Screen());
		Run(2.5f);
		Assert.True(Tap("FastForwardButton"));
		// Tap runs its frames, and timeScale is already 2 when it returns.
		Assert.Equal(2f, Time.timeScale);
		Assert.Contains("button NormalSpeedButton", Screen());
		Run(0.5f);
		Tap("NormalSpeedButton");
		Assert.Equal(1f, Time.timeScale);
		// the fast game speed option makes both speeds 40% faster
		BrainsssUserStats.SetValue(BrainsssUserStats.GlobalKeys.gameSpeed, 1);
		Run(0.5f);
		Tap("FastForwardButton");
		// The fast option multiplies both speeds by 1.4: 2 × 1.4 = 2.8.
		Assert.Equal(2.8f, Time.timeScale, 3);
		// pausing drops it
		Tap("GamePauseButton");
		// Pausing sets timeScale to 1.
		Assert.Equal(1f, Time.timeScale);
		Run(0.5f);
		Tap("ResumeButton");
		// Resuming returns to the faster normal speed, 1.4, not to fast forward.
		Assert.Equal(1.4f, Time.timeScale, 3);
	}

	[Fact]
	public void FastForwardEndsWithTheLevelAndLeavesNoSpeedButtonBehind()
	{
		Play("Level_1_1");
		PaintZombies();
		Send(new Vector3(0f, 0f, -10f));
		Run(20.5f);
		Assert.True(Tap("FastForwardButton"));
		ConvertAll();
		Until(() => Screen().Contains("Heading: 1-1 COMPLETE!"));
		// Completing the level puts timeScale back to 1 and removes both speed buttons.
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("SpeedButton", Screen());
		Assert.DoesNotContain("FastForwardButton", Screen());
	}

	[Fact]
	public void OtherLevelTypesOfferFastForwardOnlyOnceTheyHaveThreeStars()
	{
		Play("Level_1_2");
		PaintZombies();
		Send(new Vector3(0f, 0f, -10f));
		Run(35f);
		// After 35 s, Level_1_2 still offers no fast forward.
		Assert.DoesNotContain("FastForwardButton", Screen());
		// Three stars on the level make the button appear within 0.1 s.
		BrainsssUserStats.SetLevelStarsCollected("Level_1_2", 3);
		Run(0.1f);
		Assert.Contains("button FastForwardButton", Screen());
	}

	[Fact]
	public void TheChosenHeroTakesItsSlotAndItsPowerupCounts()
	{
		Play("Level_1_1");
		Zombie l_hero = BrainsssEntityManager.m_hero;
		Assert.Equal("c_tux", l_hero.character);
		// Tux takes the hero slot's position, and no zombie is left marked as a hero slot.
		Assert.Equal(new Vector3(0f, 0f, -9f), l_hero.Position);
		Assert.DoesNotContain(Alive<Zombie>(), z => z.m_heroSlot);
		// Tux's powerup: zombie health +10%
		Assert.Equal(165f, l_hero.Health.Max, 3);
		Assert.All(Alive<Zombie>().FindAll(z => z != l_hero), z => Assert.Equal(110f, z.Health.Max, 3));
	}

	[Fact]
	public void TheRadarMarksCharactersOffScreen()
	{
		Play("Level_1_1");
		Run(0.5f);
		// At the start every character is on screen, so no radar icon shows.
		Assert.Equal(0, RadarIcons());
		// Shifting the camera pan 30 units in x puts some of the level's twelve characters off
		// screen.
		BrainsssLevel.CameraPanTransform.position += new Vector3(30f, 0f, 0f);
		Run(0.5f);
		Assert.InRange(RadarIcons(), 1, 12);
		Assert.Contains("GroupOff", Named("ArrowOff").transform.parent.name);
	}

	/// <summary>
	/// This counts the enabled GUITextures whose names start with the radar cache prefix.
	/// </summary>
	static int RadarIcons()
	{
		int l_count = 0;
		foreach (GUITexture l_t in (GUITexture[])UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)))
		{
			if (l_t.enabled && l_t.name.StartsWith("_radarBlitCache")) l_count++;
		}
		return l_count;
	}

	[Fact]
	public void CharactersSpeakTheirVoiceLinesUnderASpeechBubble()
	{
		// before the voice table is read no character has an expression
		System.Reflection.FieldInfo l_voices = typeof(VoiceBox).GetField("m_instances", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
		object l_read = l_voices.GetValue(null);
		l_voices.SetValue(null, null);
		Assert.False(VoiceBox.HasExpression("zombie", "idle"));
		l_voices.SetValue(null, l_read);

		Play("Level_1_1");
		PaintZombies();
		Send(new Vector3(0f, 0f, 4f));
		SpeechBubble l_bubble = null;
		// The assignment inside the predicate keeps the bubble that was found for the checks
		// below.
		Until(() => (l_bubble = (SpeechBubble)UnityEngine.Object.FindObjectOfType(typeof(SpeechBubble))) != null);
		Character l_speaker = l_bubble.m_target.GetComponent<Character>();
		Assert.NotNull(l_speaker.m_voiceBox.clip);
		Assert.True(VoiceBox.HasExpression(l_speaker.m_voiceBoxCharacter, "idle"));
		Run(0.1f);
		// One frame later, the bubble sits at the speaker's position plus its offset.
		Assert.Equal(l_speaker.Position + l_bubble.m_offset, l_bubble.transform.position);
	}

	[Fact]
	public void Rules_StarsFromTheLevelTableAndTheCasualThresholds()
	{
		// These checks need only the parsed level table, not a running level.
		LevelDef.ParseGameData();
		LevelDef l_timeTrial = LevelDef.Get("Level_1_1"), l_survival = LevelDef.Get("Level_1_2"), l_towerDefense = LevelDef.Get("Level_2_1");
		// In the time trial, 30 s scores 4, 60 s scores 3, 90 s scores 2 and 91 s scores 1.
		Assert.Equal(new[] { 4, 3, 2, 1 }, new[] { 30f, 60f, 90f, 91f }.Select(t => l_timeTrial.GetScoreLevel(t, true)));
		Assert.Equal(new[] { 4, 3, 2, 1 }, new[] { 8, 6, 4, 3 }.Select(n => l_survival.GetScoreLevel(n)));
		Assert.Equal(new[] { 4, 3, 2, 1 }, new[] { 0, 1, 3, 4 }.Select(n => l_towerDefense.GetScoreLevel(n, true)));
		BrainsssGlobals.CasualMode = true;
		// In casual mode the top score is 3: 90 s still scores 3, 120 s scores 2 and 121 s scores
		// 1.
		Assert.Equal(new[] { 3, 3, 2, 1 }, new[] { 30f, 90f, 120f, 121f }.Select(t => l_timeTrial.GetScoreLevel(t, true)));
		Assert.Equal(new[] { 3, 2, 1 }, new[] { 4, 2, 1 }.Select(n => l_survival.GetScoreLevel(n)));
		Assert.Equal(new[] { 3, 2, 1 }, new[] { 2, 4, 5 }.Select(n => l_towerDefense.GetScoreLevel(n, true)));
		BrainsssGlobals.CasualMode = false;
	}

	[Fact]
	public void Rules_ATimeTrialFailsAtItsTimerAndTheTimerCountsDown()
	{
		Play("Level_1_1");
		BrainsssLevelStateManager l_rules = BrainsssGlobals.LevelStateManager;
		PaintZombies();
		Send(new Vector3(0f, 0f, -10f));
		Run(2f);
		// By now 2.3 s of frames have passed since the order: 0.3 s in Send and 2 s here.
		Assert.Contains("LevelTimer: 02:27", Screen());
		Assert.True(l_rules.IsEvaluating);
		// With the timer set to 5 s, three more seconds bring the level to about 5.3 s, so the
		// time trial fails.
		l_rules.m_failureTimer = 5f;
		Run(3f);
		Assert.True(l_rules.HasFailed);
		Assert.Equal(BrainsssLevelStateResult.FailureTimer, l_rules.Result);
		// The failure text's line breaks are shown as " | ".
		Until(() => Screen().Contains("Description: " + BrainsssGlobals.CurrentLevel.Failure.Replace("\n", " | ")));
		Assert.Equal(BrainsssGameState.LEVEL_FAILURE, BrainsssGlobals.GameState);
	}
}
