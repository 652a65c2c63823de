/*
 * Drives the menus the way a player would, through named taps, presses at a button's centre and
 * drags, each followed by a short run of the engine. Each test boots to the main menu on a fresh
 * save and then asserts on the game state, the saved user stats and the screen dump that Screen
 * returns. Reflection resets the hero manager's statics and reaches private volume helpers, and
 * Dispose puts back the save directory, the handedness, the screen size and the phase list for the
 * next test. A few tests check the star and price rules directly, without any menus.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The menu screens as a player taps through them, and the rules they rest on.
/// </summary>
public class MenuTests : GameTest
{
	/// <summary>
	/// Static members of any visibility, for the reflection on HeroManager's fields and
	/// BrainsssApplication's volume methods.
	/// </summary>
	const BindingFlags c_static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	// The save store and the menu statics that outlive a boot start clean.
	static void FreshStatics()
	{
		SaveGameData.LoadData();
		BrainsssGlobals.CurrentLevel = null;
		// s_active goes back to false and the two other fields to null.
		foreach (string l_name in new[] { "s_active", "s_clonedHeroes", "s_clonedElements" })
		{
			// The (object) cast is needed so that the conditional can mix a bool with null.
			typeof(HeroManager).GetField(l_name, c_static).SetValue(null, l_name == "s_active" ? (object)false : null);
		}
	}

	// Other tests find the save store and the left-handed GUI as a fresh install has them.
	public override void Dispose()
	{
		EngineHost.Reset();
		// Emptying the data directory means the next LoadData finds no save.
		System.IO.Directory.Delete(m_dataPath, true);
		System.IO.Directory.CreateDirectory(m_dataPath);
		FreshStatics();
		GUIResManager.s_leftHanded = false;
		// One test switches to 1024x768, so every test ends back at 960x640.
		EngineHost.SetScreen(960, 640, 326f);
		// the empty phases a test added
		PhaseDef.s_phaseDefs.RemoveAll(p => p.m_levels.Count == 0);
		base.Dispose();
	}

	// Boots to the main menu on a fresh save.
	new void Boot()
	{
		// The statics are reset before the base boot, so that nothing left over from an earlier
		// test reaches the new main menu.
		FreshStatics();
		base.Boot();
	}

	static string Screen()
	{
		// The tests look for lines in this dump such as "text Name: value" and "button Name
		// (off)".
		return Player.ScreenText();
	}

	static void Tap(string p_name)
	{
		// The button's name is the failure message, so a missed tap says which one.
		Assert.True(Player.Tap(p_name), p_name);
		Run(0.5f);
	}

	static void Press(Component p_button)
	{
		// Presses the centre of the button's screen rect. It is used for components found by
		// something other than their name.
		Rect l_r = p_button.guiTexture.GetScreenRect();
		Player.Press(new Vector2(l_r.x + l_r.width * 0.5f, l_r.y + l_r.height * 0.5f));
		Run(0.5f);
	}

	static T[] All<T>() where T : Object
	{
		return (T[])Object.FindObjectsOfType(typeof(T));
	}

	static T Named<T>(string p_name) where T : Component
	{
		// Array.Find gives null when no object has that name.
		return Array.Find(All<T>(), c => c.gameObject.name == p_name);
	}

	// Main menu > Play > strategy > phase tile n (1-based).
	void ToLevelMenu(int p_phase)
	{
		Tap("PlayButton");
		Tap("StrategyButton");
		// The phase tile is picked by the number it shows, not by the name of its object.
		Press(Array.Find(All<BrainsssPhaseMenuGroup>(), g => g.number.text == "" + p_phase).button);
		Assert.Equal(BrainsssGameState.LEVEL_MENU, BrainsssGlobals.GameState);
	}

	[Fact]
	public void SplashLeadsToTheTimeOfDayBackdropAndCountsTheLaunch()
	{
		// the clock set to the first hour of the night (nightStart 20) in a fixed-offset zone
		string l_tz = Environment.GetEnvironmentVariable("TZ");
		// The offset turns the current UTC hour into local hour 20. For UTC 3: (20 - 3 + 24) % 24
		// = 17, which folds to -7 and gives Etc/GMT+7, that is UTC-7, and 3 - 7 = -4 is hour 20.
		int l_offset = (20 - DateTime.UtcNow.Hour + 24) % 24;
		l_offset = l_offset > 12 ? l_offset - 24 : l_offset;
		// The Etc zone names carry the opposite sign to the offset.
		Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (l_offset > 0 ? "-" : "+") + Math.Abs(l_offset));
		// Clears the cached local zone, so DateTime.Now reads the new TZ.
		TimeZoneInfo.ClearCachedData();
		try
		{
			Boot();
			DateTime l_now = DateTime.Now;
			// Hour 21 is allowed in case the clock moves into the next hour during the boot.
			Assert.InRange(l_now.Hour, 20, 21);
			// The expected backdrop is worked out from today's date, so the test passes on any
			// day.
			bool l_halloween = l_now > new DateTime(l_now.Year, 10, 1) && l_now < new DateTime(l_now.Year, 11, 8);
			string l_backdrop = "MainMenuBackdrop" + (l_halloween ? "Halloween" : "Night") + "(Clone)";
			Assert.Equal(l_backdrop, Array.Find(All<Transform>(), t => t.name.StartsWith("MainMenuBackdrop"))?.name);
			// Only one backdrop is built.
			Assert.DoesNotContain(All<Transform>(), t => t.name.StartsWith("MainMenuBackdrop") && t.name != l_backdrop);
			Assert.Contains(All<Transform>(), t => t.name == "Actors");
			Assert.Equal(1, BrainsssUserStats.TotalLaunches);
			Assert.Equal(1, BrainsssUserStats.TotalEveningSessions);
			// The single launch counts as an evening session and as no other.
			Assert.Equal(0, BrainsssUserStats.TotalMorningSessions + BrainsssUserStats.TotalMidDaySessions + BrainsssUserStats.TotalEarlyMorningSessions);
			Assert.Empty(EngineHost.Exceptions);
		}
		finally
		{
			// The zone is restored even when an assertion fails.
			Environment.SetEnvironmentVariable("TZ", l_tz);
			TimeZoneInfo.ClearCachedData();
		}
	}

	[Fact]
	public void OptionsSlidersSetTheVolumesAndTogglesFlipTheirSettings()
	{
		Boot();
		Tap("OptionsButton");
		Assert.Equal(BrainsssGameState.OPTIONS_MENU, BrainsssGlobals.GameState);
		Assert.Equal(1, BrainsssUserStats.TotalOptions);
		// the music slider's track runs 280-680 px; half way is a volume of (0.7 * 0.5 + 0.3)^4
		Player.Drag(new Vector2(280f, 499f), new Vector2(480f, 499f));
		Run(0.5f);
		// 200 px of a 400 px track is 0.5, and (0.35 + 0.3)^4 = 0.65^4 ≈ 0.1785.
		Assert.Equal(Mathf.Pow(0.65f, 4f), BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.musicVolume, 1f), 4);
		// The drag ends left of the track, so the volume clamps to 0.
		Player.Drag(new Vector2(480f, 435f), new Vector2(200f, 435f));
		Run(0.1f);
		// The fallback of 1 shows that the 0 was stored, not defaulted.
		Assert.Equal(0f, BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.soundVolume, 1f));
		AudioSource l_sound = BrainsssApplication.Instance.m_globalSoundPlayer;
		Assert.Equal("ding", l_sound.clip.name);
		// The fallback of 0 shows that the dialog volume, which was never touched, is stored as 1.
		Assert.Equal(1f, BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.dialogVolume, 0f));

		foreach (string l_toggle in new[] { "LeftHanded", "GroupingToolbar", "CloudAuto", "CasualMode" })
		{
			// A toggle's X label is missing until the toggle is turned on.
			Assert.DoesNotContain("text " + l_toggle + "X", Screen());
			Tap(l_toggle + "Button");
			Assert.Contains("text " + l_toggle + "X: X", Screen());
		}
		Assert.True(GUIResManager.s_leftHanded);
		Assert.True(BrainsssGlobals.CasualMode);
		foreach (BrainsssUserStats.GlobalKeys l_key in new[] { BrainsssUserStats.GlobalKeys.leftHanded, BrainsssUserStats.GlobalKeys.groupingToolbar, BrainsssUserStats.GlobalKeys.cloudAuto })
		{
			Assert.True(BrainsssUserStats.GetValue(l_key, false));
		}
		Tap("SpeedFastButton");
		Tap("SpeedFastButton");
		Assert.Contains("text SpeedText: FAST", Screen());
		Tap("SpeedSlowButton");
		Tap("SpeedSlowButton");
		Tap("SpeedSlowButton");
		Assert.Contains("text SpeedText: SLOW", Screen());
		// The fallback of 0 shows that the -1 is a stored speed.
		Assert.Equal(-1, BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.gameSpeed, 0));
		Tap("BackButton");
		Assert.Equal(BrainsssGameState.MAIN_MENU, BrainsssGlobals.GameState);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CreditsShowTheUserID()
	{
		Boot();
		Tap("CreditsButton");
		Assert.Equal(BrainsssGameState.CREDITS, BrainsssGlobals.GameState);
		Assert.False(string.IsNullOrEmpty(BrainsssUserStats.ID));
		// The trailing newline makes the ID match the whole line.
		Assert.Contains("text IDText: " + BrainsssUserStats.ID + "\n", Screen());
		Tap("BackButton");
		Assert.Equal(BrainsssGameState.MAIN_MENU, BrainsssGlobals.GameState);
	}

	[Fact]
	public void ChooseGameModeShowsHelpThenOpensThePhaseMenuInTheMode()
	{
		Boot();
		Tap("PlayButton");
		// While the mode dialog is up, the main menu's Play button is listed as off.
		Assert.Contains("button PlayButton (off)", Screen());
		// shown again while up, it still closes back to a live main menu
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.SHOW_CHOOSE_GAMEMODE, string.Empty, string.Empty);
		Tap("CloseButton");
		// After closing, Play is listed without "(off)", so it takes taps again.
		Assert.Contains("button PlayButton\n", Screen());
		Tap("PlayButton");
		Tap("CasualHelpButton");
		string l_help = Screen();
		Assert.Contains("text Title: CASUAL", l_help);
		// nothing under the help dialog answers a tap
		Assert.Contains("button PlayButton (off)", l_help);
		Assert.DoesNotContain("button CasualButton", l_help);
		Tap("ButtonCenter");
		Tap("StrategyButton");
		Assert.Equal(BrainsssGameState.PHASE_MENU, BrainsssGlobals.GameState);
		// The fallback of true shows that strategy mode was stored as false.
		Assert.False(BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.casualMode, true));
		Assert.Contains("text GameModeTitle: Strategy Mode", Screen());
		Tap("BackButton");
		Tap("PlayButton");
		Tap("CasualButton");
		Assert.True(BrainsssGlobals.CasualMode);
		Assert.Contains("text GameModeTitle: Casual Mode", Screen());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PhaseMenuShowsTilesPopupsAndUnlocksAllPhasesForBucks()
	{
		Boot();
		// 1999 is one buck short of the price of unlocking all phases.
		BrainsssUserStats.TotalBrainsssBucks = 1999;
		Tap("PlayButton");
		Tap("StrategyButton");
		string l_screen = Screen();
		// The star total is shown with two digits.
		Assert.Contains("text StarsTotalText: 00\n", l_screen);
		Assert.Contains("text BrainsssBucksTotalText: 1999\n", l_screen);
		Assert.Contains("text HeroTuxGUI(Clone): Tux\n", l_screen);
		Assert.Contains("button PhaseButton\n", l_screen);
		Assert.Contains("button ComingSoonButton\n", l_screen);
		Tap("ComingSoonButton");
		Tap("OkButton");
		Assert.DoesNotContain("button OkButton", Screen());
		Tap("LockedPhaseButton");
		// The locked phase's popup shows the 2 stars it needs.
		Assert.Contains("text StarsText: 2\n", Screen());
		Assert.Contains("button PhaseButton (off)", Screen());
		Tap("UnlockAllButton");
		// Being one short, the first unlock attempt changes nothing.
		Assert.False(BrainsssUserStats.UnlockAllPhases);
		BrainsssUserStats.TotalBrainsssBucks += 1;
		Tap("UnlockAllButton");
		Assert.True(BrainsssUserStats.UnlockAllPhases);
		// The unlock spends the exact 2000 and leaves 0.
		Assert.Equal(0, BrainsssUserStats.TotalBrainsssBucks);
		Assert.Equal(BrainsssGameState.PHASE_MENU, BrainsssGlobals.GameState);
		// Both phase tiles have an active button once all phases are unlocked.
		Assert.Equal(2, Array.FindAll(All<BrainsssPhaseMenuGroup>(), g => g.button != null && g.button.gameObject.active).Length);
		Assert.DoesNotContain("LockedPhaseButton", Screen());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LevelMenuShowsATilePerLevelWithStarsTypeAndIcon()
	{
		Boot();
		// Stars are set before the menu is built, so the 1-1 tile shows two of them.
		BrainsssUserStats.SetLevelStarsCollected("Level_1_1", 2);
		ToLevelMenu(1);
		// A tile's object name is its number followed by its level UID.
		LevelMenuGroup l_first = Named<LevelMenuGroup>("1-1_Level_1_1");
		LevelMenuGroup l_second = Named<LevelMenuGroup>("1-2_Level_1_2");
		Assert.Equal("1-1", l_first.number.text);
		Assert.Equal("Convert the town\nand keep your zombies alive.", l_second.description.text);
		Assert.True(l_first.twoStars.active && !l_first.zeroStars.active && !l_first.threeStars.active);
		Assert.True(l_second.zeroStars.active && !l_second.twoStars.active);
		FillLevelMenu l_fill = All<FillLevelMenu>()[0];
		// The tile's type icon follows the level: time trial for 1-1 and survival for 1-2.
		Assert.Same(l_fill.m_levelTypeTimeTrialIcon, l_first.m_levelType.texture);
		Assert.Same(l_fill.m_levelTypeSurvivalIcon, l_second.m_levelType.texture);
		Assert.Equal("Level_1_2", l_second.m_upgradesButton.parameters);
		// Each tile's buttons carry their level's UID as parameters.
		Assert.Equal("Level_1_1", l_first.m_buttons[0].parameters);
		// the icons load a moment later, each from its level's picture
		Assert.NotEqual("blank", l_first.icon.texture.name);
		Assert.Contains("text Number: 1-1\n", Screen());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LevelAndPhaseMenusRebuildCleanlyAndPageByTheirScaledSpacing()
	{
		Boot();
		// The larger screen scales the tile spacing, and the drag checks below have to hold at
		// that scale.
		EngineHost.SetScreen(1024, 768, 326f);
		ToLevelMenu(1);
		Tap("BackButton");
		Press(Array.Find(All<BrainsssPhaseMenuGroup>(), g => g.number.text == "1").button);
		// the second visit holds only this visit's tiles
		FillLevelMenu l_fill = All<FillLevelMenu>()[0];
		// Two tiles, not four, shows that the first visit's tiles were removed.
		Assert.Equal(2, l_fill.created.Count);
		Assert.Equal(2, l_fill.slideCanvas.m_attachedGUIs.Count);
		// a drag to the end brings the second tile where the first one was
		float l_firstX = l_fill.created[0].transform.position.x;
		// A drag across the whole width pushes the canvas to its last page.
		Player.Drag(new Vector2(1000, 320), new Vector2(100, 320));
		Run(1f);
		Assert.Equal(l_firstX, l_fill.created[1].transform.position.x, 3);

		// more phases than a page holds, the menu rebuilt twice by its reset flag
		Tap("BackButton");
		BrainsssFillPhaseMenu l_phases = All<BrainsssFillPhaseMenu>()[0];
		// Empty phases are added until there are six, which is more than one page holds.
		while (PhaseDef.s_phaseDefs.Count < 6)
		{
			PhaseDef.s_phaseDefs.Add(new PhaseDef(PhaseDef.s_phaseDefs.Count));
		}
		l_phases.reset = true;
		Run(0.1f);
		l_phases.reset = true;
		Run(0.1f);
		// Still six after the second rebuild, so each rebuild replaces the tiles instead of adding
		// to them.
		Assert.Equal(6, l_phases.created.Count);
		Assert.Equal(6, l_phases.slideCanvas.m_attachedGUIs.Count);
		// the second page's top right tile (phase 6) comes where phase 2's was
		l_firstX = l_phases.created[1].transform.position.x;
		Player.Drag(new Vector2(1000, 320), new Vector2(100, 320));
		Run(1f);
		Assert.Equal(l_firstX, l_phases.created[5].transform.position.x, 3);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HeroMenuPopsUpWhenLockedUnlocksAllForBucksAndChoosesAHero()
	{
		Boot();
		// 5000 is the exact price of unlocking all heroes.
		BrainsssUserStats.TotalBrainsssBucks = 5000;
		Tap("PlayButton");
		Tap("CasualButton");
		Tap("HeroButton");
		Assert.Equal(BrainsssGameState.HERO_MENU, BrainsssGlobals.GameState);
		Assert.Contains("text Name_1: Granny", Screen());
		Tap("HeroButton_1");
		// The locked hero's popup shows the 3 stars it needs.
		Assert.Contains("text StarsText: 3\n", Screen());
		Tap("UnlockAllButton");
		Assert.True(BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.unlockAllHeroes, false));
		Assert.Equal(0, BrainsssUserStats.TotalBrainsssBucks);
		Tap("HeroButton_1");
		// Casual mode was chosen on the way in, so the choice is saved under heroCasual.
		Assert.Equal("h_granny", BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.heroCasual, ""));
		Assert.Equal("h_granny", BrainsssGlobals.Hero.UID);
		// the chosen hero's page has no choose button left; the other one has
		Assert.DoesNotContain("button HeroButton_1", Screen());
		Assert.Contains("button HeroButton_0", Screen());
		Tap("BackButton");
		Assert.Equal(BrainsssGameState.PHASE_MENU, BrainsssGlobals.GameState);
		Assert.Contains("text HeroGrannyGUI(Clone): Granny", Screen());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LevelUpgradesBuyAPowerupWithBucksAndToggleIt()
	{
		Boot();
		// 100 bucks pays for slot 1 (50), but then leaves too little for slot 2 (75).
		BrainsssUserStats.TotalBrainsssBucks = 100;
		ToLevelMenu(1);
		Tap("UpgradesButton");
		Assert.Equal(BrainsssGameState.LEVEL_UPGRAGES, BrainsssGlobals.GameState);
		string l_screen = Screen();
		Assert.Contains("text Title: UPGRADES 1-1\n", l_screen);
		Assert.Contains("text Balance: 100 BB\n", l_screen);
		Assert.Contains("text Slot1Cost: 50 BB\n", l_screen);
		Assert.Contains("text Slot2Cost: 75 BB\n", l_screen);
		// This level offers only two upgrade slots.
		Assert.DoesNotContain("button Slot3Button", l_screen);
		LevelDef l_level = LevelDef.Get("Level_1_1");
		LevelPowerupDef l_health = LevelPowerupDef.Get("p_health");
		Tap("Slot1Button");
		Assert.Equal(50, BrainsssUserStats.TotalBrainsssBucks);
		Assert.True(LevelUpgradeManager.GetLevelUpgradeUnlocked(l_level, l_health));
		Assert.True(LevelUpgradeManager.GetLevelUpgradeStatus(l_level, l_health));
		Assert.Equal(1, BrainsssUserStats.TotalBoughtLevelPowerups);
		Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_1", 0, BrainsssUserStats.LevelKeys.levelPowerupBought));
		Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_1", 0, BrainsssUserStats.LevelKeys.powerupMenus));
		Assert.Contains("text Balance: 50 BB\n", Screen());
		// A slot's cost goes blank once it is bought.
		Assert.Contains("text Slot1Cost: \n", Screen());
		// A second tap on a bought slot switches it off instead of buying it again.
		Tap("Slot1Button");
		Assert.False(LevelUpgradeManager.GetLevelUpgradeStatus(l_level, l_health));
		LevelUpgradesMenu l_menu = All<LevelUpgradesMenu>()[0];
		// The slot's image switches to the menu's inactive texture.
		Assert.Same(l_menu.m_inactive, l_menu.m_slot1.m_active_slot.texture);
		Tap("Slot2Button");
		Assert.Equal(50, BrainsssUserStats.TotalBrainsssBucks);
		// Slot 2 at 75 is more than the 50 left, so it stays locked and the balance is unchanged.
		Assert.False(LevelUpgradeManager.GetLevelUpgradeUnlocked(l_level, LevelPowerupDef.Get("p_speed")));
		Tap("BackButton");
		Assert.Equal(BrainsssGameState.LEVEL_MENU, BrainsssGlobals.GameState);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ComicOfAFinishedPhaseOpensFromTheOptionsGallery()
	{
		Boot();
		// Stars on both levels of phase 1 mark it finished, which makes its comic available in the
		// gallery.
		BrainsssUserStats.SetLevelStarsCollected("Level_1_1", 1);
		BrainsssUserStats.SetLevelStarsCollected("Level_1_2", 1);
		Tap("OptionsButton");
		Tap("ComicButton");
		Assert.Equal(BrainsssGameState.COMIC, BrainsssGlobals.GameState);
		for (int i = 1; i <= 4; i++)
		{
			// A texture width above 0 shows that each of the four pages loaded.
			Assert.True(Named<GUITexture>("Page0" + i).texture.width > 0);
		}
		Tap("QuitButton");
		Assert.Equal(BrainsssGameState.OPTIONS_MENU, BrainsssGlobals.GameState);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Level 1-2, the last of phase 1 (1-1 already has a star), won through the game's own test hook.
	void WinTheLastLevelOfPhase1()
	{
		BrainsssUserStats.SetLevelStarsCollected("Level_1_1", 1);
		ToLevelMenu(1);
		// The drag pages the level menu over to 1-2, so the next tap starts that level.
		Player.Drag(new Vector2(760f, 320f), new Vector2(160f, 320f));
		Run(1f);
		Tap("PlayButton");
		Stopwatch l_clock = Stopwatch.StartNew();
		// Steps until the in-game pause button shows that the level is running, and gives up after
		// 10 s of real time.
		while (!Screen().Contains("button GamePauseButton\n") && l_clock.Elapsed.TotalSeconds < 10)
		{
			EngineHost.Step(Player.c_step);
		}
		Assert.Equal("Level_1_2", BrainsssGlobals.CurrentLevel.UID);
		GUIHitCheck.AutomateInput(TouchPhase.Began, Vector3.zero, true, false, "");
		Run(0.5f);
		// The Yes button is the offer to show the phase's comic.
		Assert.Contains("button YesButton\n", Screen());
	}

	[Fact]
	public void FinishingAPhaseOffersItsComicWhosePagesLeadToTheNextPhase()
	{
		Boot();
		WinTheLastLevelOfPhase1();
		Tap("YesButton");
		Assert.Equal(BrainsssGameState.COMIC, BrainsssGlobals.GameState);
		for (int i = 1; i <= 4; i++)
		{
			Assert.True(Named<GUITexture>("Page0" + i).texture.width > 0);
		}
		Tap("QuitButton");
		Assert.Equal(BrainsssGameState.LEVEL_MENU, BrainsssGlobals.GameState);
		// Leaving the comic opens the next phase's level menu.
		Assert.Contains("text Number: 2-1\n", Screen());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DecliningTheComicShowsTheSuccessScreenScoredOnce()
	{
		Boot();
		WinTheLastLevelOfPhase1();
		// The bucks are read after the win, so the check below covers only the No path.
		int l_bucks = BrainsssUserStats.TotalBrainsssBucks;
		Tap("NoButton");
		Assert.Equal(BrainsssGameState.LEVEL_SUCCESS, BrainsssGlobals.GameState);
		Assert.Equal(1, BrainsssUserStats.GetLevelCounter("Level_1_2", 0, BrainsssUserStats.LevelKeys.success));
		// The unchanged balance and a success count of 1 show that the win was scored once, not
		// again by the success screen.
		Assert.Equal(l_bucks, BrainsssUserStats.TotalBrainsssBucks);
		Assert.True(BrainsssGlobals.NewStarsAdded > 0);
		Assert.DoesNotContain("YesButton", Screen());
		Assert.Contains("1-2 COMPLETE!", Screen());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void VolumeFollowsTheSliderOnACurveWithSnappedEnds()
	{
		MethodInfo l_toVolume = typeof(BrainsssApplication).GetMethod("GetLinearToVolume", c_static);
		MethodInfo l_toLinear = typeof(BrainsssApplication).GetMethod("GetVolumeToLinear", c_static);
		// Both helpers are private statics and take the slider or volume value plus two fixed
		// arguments.
		Func<MethodInfo, float, float> l_call = (m, x) => (float)m.Invoke(null, new object[] { x, 0.95f, 0.01f });
		Assert.Equal(0f, l_call(l_toVolume, 0f));
		// The midpoint follows the same curve the options slider uses: 0.65^4.
		Assert.Equal(Mathf.Pow(0.65f, 4f), l_call(l_toVolume, 0.5f), 5);
		Assert.Equal(1f, l_call(l_toVolume, 1f));
		// The inverse maps 0.65^4 back to 0.5.
		Assert.Equal(0.5f, l_call(l_toLinear, Mathf.Pow(0.65f, 4f)), 4);
	}

	[Fact]
	public void PhasesAndHeroesUnlockAtTheirStarsOrForTheirExactPrice()
	{
		// No boot here: the rules are called directly on a fresh save.
		FreshStatics();
		BrainsssUserStats.TotalStarsCollected = 1;
		BrainsssGlobals.UpdatePhaseLocks();
		// With 1 star only phase 1 is open; phase 2 opens at 2 stars.
		Assert.Equal(new[] { false, true, true }, BrainsssGlobals.PhaseLocks);
		BrainsssUserStats.TotalStarsCollected = 2;
		BrainsssGlobals.UpdatePhaseLocks();
		Assert.Equal(new[] { false, false, true }, BrainsssGlobals.PhaseLocks);

		// At 2 stars Granny, who needs 3, is refused and Tux stays the hero.
		HeroManager.ToggleHero("h_granny");
		Assert.Equal("h_tux", BrainsssGlobals.Hero.UID);
		BrainsssUserStats.TotalStarsCollected = 3;
		HeroManager.ToggleHero("h_granny");
		Assert.Equal("h_granny", BrainsssGlobals.Hero.UID);

		// One buck under the price is refused; the exact price succeeds and spends everything.
		BrainsssUserStats.TotalBrainsssBucks = 4999;
		HeroManager.UnlockAllHeroes();
		Assert.False(BrainsssUserStats.UnlockAllHeroes);
		BrainsssUserStats.TotalBrainsssBucks = 5000;
		HeroManager.UnlockAllHeroes();
		Assert.True(BrainsssUserStats.UnlockAllHeroes);
		Assert.Equal(0, BrainsssUserStats.TotalBrainsssBucks);
		HeroManager.EnableHeroMenu(false);
	}
}
