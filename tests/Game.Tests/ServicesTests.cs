// The services around the menus: dialogs and splash, help, rating, buying, ads, cloud, server
// updates, achievements, the social and quit buttons and the saves, driven as the player drives the game.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
	const string c_dialogHead = "Label\tTitle\tContent\tLeftButton\tCenterButton\tRightButton\tModal\tLeftURL\tCenterURL\tRightURL\tLeftMO\tCenterMO\tRightMO\tLeftButtonParams\tCenterButtonParams\tRightButtonParams\n";

	static readonly string s_updates = Path.Combine(AppContext.BaseDirectory, "server-updates");
	static GameServer s_server;

	// One game server stand-in on loopback for the whole test process, reached through the proxy setting as the
	// README's http_proxy does; set before any test starts the game, so no start here calls the game's real host.
	[ModuleInitializer]
	internal static void StartServer()
	{
		Directory.CreateDirectory(s_updates);
		s_server = new GameServer();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + s_server.Start(0, s_updates));
	}

	readonly TextWriter m_stdout = Console.Out;
	readonly StringWriter m_log = new StringWriter();
	readonly TextWriter m_out;

	public ServicesTests()
	{
		m_out = TextWriter.Synchronized(m_log);
		Console.SetOut(m_out);
		// what the game keeps in statics from an earlier start: this folder's saves, no dialog up, nothing reported
		SaveGameData.LoadData();
		Clear(typeof(BrainsssModalDialog), "s_visible", "s_currentDialog", "s_dialogQueue");
		Clear(typeof(BrainsssModalSplash), "s_visible", "s_currentDialog", "s_dialogQueue");
		Clear(typeof(BrainsssApplication), "m_sessionUpdateTimer");
		Social.ReportedProgress.Clear();
		BrainsssGlobals.GameState = BrainsssGameState.NONE;
	}

	public override void Dispose()
	{
		Console.SetOut(m_stdout);
		base.Dispose();
	}

	static void Clear(Type p_type, params string[] p_fields)
	{
		foreach (string l_name in p_fields)
		{
			FieldInfo l_field = p_type.GetField(l_name, BindingFlags.Static | BindingFlags.NonPublic);
			l_field.SetValue(null, l_field.FieldType.IsValueType ? Activator.CreateInstance(l_field.FieldType) : null);
		}
	}

	string Log
	{
		get { lock (m_out) { return m_log.ToString(); } }
	}

	static int Count(string p_text, string p_part)
	{
		return p_text.Split(p_part).Length - 1;
	}

	// frames until the condition holds, for at most 10 s of real time (file and network requests run meanwhile)
	static void Resume()
	{
		EngineHost.Pause(true);
		EngineHost.Pause(false);
	}

	static string Shown()
	{
		return Player.ScreenText();
	}

	[Fact]
	public void PushedDialogAndSplashShowOnResumeOneAtATimeAndTheirFilesGo()
	{
		Boot();
		string l_dialog = Path.Combine(m_dataPath, "news.dlg");
		string l_splash = Path.Combine(m_dataPath, "sale.spl");
		string l_banner = "file://" + Path.Combine(AppContext.BaseDirectory, "Resources", "Images", "GUI", "blank.png");
		File.WriteAllText(l_dialog, c_dialogHead + "news\tNEWS\tNew levels;next week!\t\tOK\t\tTRUE\t\t\t\tNONE\tNONE\tNONE\t\t\t\n");
		// two splash rows: their downloads run together once the dialog closes
		File.WriteAllText(l_splash, "Label\tURL\tMO\tButtonParams\tSplashURL\nsale\thttp://www.game-host.example/sale\tBANNER_SPLASH_CLOSE\t\t" + l_banner + "\n"
			+ "promo\thttp://www.game-host.example/promo\tBANNER_SPLASH_CLOSE\t\t" + l_banner + "\n");
		Resume();
		Run(0.4f);

		Assert.Contains("text Content: New levels | next week!\n", Shown());
		Assert.Contains("button PlayButton (off)\n", Shown());
		Assert.DoesNotContain("SplashButton", Shown());
		Assert.False(File.Exists(l_dialog) || File.Exists(l_splash));

		Player.Tap("ButtonCenter");
		Until(() => Shown().Contains("button SplashButton\n"));
		Assert.DoesNotContain("NEWS", Shown());
		Assert.Contains("button PlayButton (off)\n", Shown());
		Run(0.4f);
		// one splash at a time, and the open one keeps its picture
		Assert.Equal(1, Count(Shown(), "button SplashButton"));
		Assert.True(Splash().texture != null);
		Player.Tap("SplashButton");
		Until(() => Log.Contains("OpenURL: http://www.game-host.example/sale\n") && Shown().Contains("button SplashButton\n"));
		Run(0.4f);
		Assert.True(Splash().texture != null);
		Player.Tap("SplashButton");
		Run(0.4f);
		Assert.Contains("OpenURL: http://www.game-host.example/promo\n", Log);
		Assert.DoesNotContain("SplashButton", Shown());
		Assert.Contains("button PlayButton\n", Shown());

		// a banner that fails to download shows nothing, and the next splash shows its own picture
		File.WriteAllText(l_splash, "Label\tURL\tMO\tButtonParams\tSplashURL\nlost\thttp://www.game-host.example/lost\tBANNER_SPLASH_CLOSE\t\t" + l_banner + ".missing\n");
		Resume();
		// the file read fails in the background
		Stopwatch l_failing = Stopwatch.StartNew();
		Until(() => l_failing.Elapsed.TotalSeconds > 1);
		Assert.DoesNotContain("SplashButton", Shown());
		File.WriteAllText(l_splash, "Label\tURL\tMO\tButtonParams\tSplashURL\nsale\thttp://www.game-host.example/sale2\tBANNER_SPLASH_CLOSE\t\t" + l_banner + "\n");
		Resume();
		Until(() => Shown().Contains("button SplashButton\n"));
		Assert.Equal(1, Splash().texture.width);
		Run(0.4f);
		Player.Tap("SplashButton");
		Run(0.4f);
		Assert.DoesNotContain("SplashButton", Shown());
	}

	static GUITexture Splash()
	{
		return ObjectRegister.GetComponent<GUITexture>("BannerSplashGUI.image");
	}

	// the rules: one dialog at a time, a repeat while waiting is dropped, only a modal one blocks the menu
	[Fact]
	public void DialogsWaitTheirTurnRepeatsAreDroppedAndOnlyModalOnesBlock()
	{
		Boot();
		BrainsssModalDialog.ShowDialog("ONE", "not modal", "OK", false);
		BrainsssModalDialog.ShowDialog("TWO", "modal", "OK", true);
		BrainsssModalDialog.ShowDialog("TWO", "modal", "OK", true);
		Run(0.4f);
		Assert.Contains("text Title: ONE\n", Shown());
		Assert.Contains("button PlayButton\n", Shown());

		Player.Tap("ButtonCenter");
		Run(0.9f);
		Assert.Contains("text Title: TWO\n", Shown());
		Assert.Contains("button PlayButton (off)\n", Shown());

		Player.Tap("ButtonCenter");
		Run(1.5f);
		Assert.DoesNotContain("text Title:", Shown());
		Assert.Contains("button PlayButton\n", Shown());

		// a dialog and a splash waiting behind a dialog whose button starts a level show in the level
		BrainsssModalDialog.ShowDialog("PLAY", "new level", string.Empty, "PLAY", string.Empty, true,
			BrainsssMenuItem.NONE, BrainsssMenuItem.LEVEL, BrainsssMenuItem.NONE, string.Empty, "Level_1_1", string.Empty);
		BrainsssModalDialog.ShowDialog("LATER", "welcome", "OK", true);
		BrainsssModalSplash.ShowDialog(BrainsssMenuItem.BANNER_SPLASH_CLOSE, string.Empty, "http://www.game-host.example/sale",
			"file://" + Path.Combine(AppContext.BaseDirectory, "Resources", "Images", "GUI", "blank.png"));
		Run(0.4f);
		Player.Tap("ButtonCenter");
		Until(() => !BrainsssLevel.IsNullInstance && Shown().Contains("text Title: LATER\n"));
		Run(0.4f);
		Player.Tap("ButtonCenter");
		Until(() => Shown().Contains("button SplashButton\n"));
		Run(0.4f);
		Player.Tap("SplashButton");
		Run(0.4f);
		Assert.DoesNotContain("SplashButton", Shown());
	}

	[Fact]
	public void HelpDialogBlocksTheMenuUntilItsCloseButton()
	{
		Boot();
		// what a help button sends: GENERAL_HELP with the id of its dialog in PrefabLinks' helpDialogs
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.GENERAL_HELP, "upgrades", "MenuForward");
		Run(0.4f);
		Assert.Contains("text HelpTitle: UPGRADES\n", Shown());
		Assert.Contains("button PlayButton (off)\n", Shown());
		// asked again while open: the open one is replaced
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.GENERAL_HELP, "upgrades", "MenuForward");
		Run(0.4f);
		Assert.Equal(1, Count(Shown(), "text HelpTitle"));

		Player.Tap("HelpCloseButton");
		Run(0.4f);
		Assert.DoesNotContain("HelpTitle", Shown());
		Assert.Contains("button PlayButton\n", Shown());
	}

	[Fact]
	public void RatePromptAfterFiveLaunchesAndADayYesGivesBucksAndOpensTheStore()
	{
		// five starts counted, the first two days ago
		SaveGameData.SetInt("uqc_rta", 5);
		SaveGameData.SetDateTime("uql_rta", DateTime.Now.AddDays(-2));
		Boot();
		Until(() => Shown().Contains("text ButtonRightText: Rate it\n"));
		Assert.Contains("button PlayButton (off)\n", Shown());
		Run(0.4f);

		Player.Tap("ButtonRight");
		Run(0.4f);
		Assert.Equal(250, BrainsssUserStats.TotalBrainsssBucks);
		Assert.Contains("OpenURL: market://details?id=com.mitara.brainsss\n", Log);
		Assert.DoesNotContain("Rate it", Shown());
		Assert.Contains("button PlayButton\n", Shown());
	}

	// the rule: five starts and a day; "Remind me" asks again after two more and a day; "No thanks" never
	[Fact]
	public void RatePromptCountsStartsWaitsADayRemindsAfterTwoAndNoEndsIt()
	{
		Player.Start(m_dataPath);
		for (int i = 0; i < 6; i++)
		{
			BrainsssRateApp.Query();
		}
		Assert.False(BrainsssModalDialog.IsVisible);
		SaveGameData.SetDateTime("uql_rta", DateTime.Now.AddHours(-25));
		BrainsssRateApp.Query();
		Assert.True(BrainsssModalDialog.IsVisible);

		Run(0.4f);
		Player.Tap("ButtonCenter");
		Assert.False(BrainsssModalDialog.IsVisible);
		for (int i = 0; i < 3; i++)
		{
			BrainsssRateApp.Query();
		}
		Assert.False(BrainsssModalDialog.IsVisible);
		SaveGameData.SetDateTime("uql_rta", DateTime.Now.AddHours(-25));
		BrainsssRateApp.Query();
		Assert.True(BrainsssModalDialog.IsVisible);

		Run(0.4f);
		Player.Tap("ButtonLeft");
		SaveGameData.SetDateTime("uql_rta", DateTime.Now.AddDays(-30));
		for (int i = 0; i < 6; i++)
		{
			BrainsssRateApp.Query();
		}
		Assert.False(BrainsssModalDialog.IsVisible);
		Assert.Equal(0, BrainsssUserStats.TotalBrainsssBucks);
	}

	// the anti-crack check says clean, so the buy prompt never shows, however due it is
	[Fact]
	public void BuyAppPromptStaysHiddenOnACleanInstall()
	{
		SaveGameData.SetInt("uqc_bta", 5);
		SaveGameData.SetDateTime("uql_bta", DateTime.Now.AddDays(-8));
		Boot();
		Resume();
		Run(1f);
		Assert.False(BrainsssUserStats.SuperStar);
		Assert.False(BrainsssModalDialog.IsVisible);
		Assert.DoesNotContain("full version", Shown());
	}

	// bought from the phase menu, whose bucks the processing screen's OK brings up to date
	[Fact]
	public void BucksPackIsRefusedByTheStoreUnlessItAnswersPaid()
	{
		Boot();
		Assert.True(Player.Tap("PlayButton"));
		Run(1f);
		Assert.True(Player.Tap("CasualButton"));
		Until(() => Shown().Contains("button PhaseButton"));
		Run(0.4f);
		// what a buy button for the 1000 bucks pack sends
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.BUY_BRAINSSS_BUCKS, ".plus1000BB", "MenuForward");
		Run(0.4f);
		Assert.Contains("text ResultGUIText: Purchase not completed\n", Shown());
		Assert.Contains("button PhaseButton (off)", Shown());
		Assert.Equal(0, BrainsssUserStats.TotalBrainsssBucks);

		Player.Tap("ToggleMenuItem");
		Run(0.4f);
		Assert.DoesNotContain("ResultGUIText", Shown());
		Assert.Contains("button PhaseButton\n", Shown());
		Assert.Equal(BrainsssGameState.PHASE_MENU, BrainsssGlobals.GameState);

		AppStore.AnswerPaid = true;
		try
		{
			BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.BUY_BRAINSSS_BUCKS, ".plus1000BB", "MenuForward");
		}
		finally
		{
			AppStore.AnswerPaid = false;
		}
		Run(0.4f);
		Assert.Contains("text ResultGUIText: 1000BB has been added\n", Shown());
		Assert.Equal(1000, BrainsssUserStats.TotalBrainsssBucks);
		Player.Tap("ToggleMenuItem");
		Run(0.4f);
		Assert.Contains("text BrainsssBucksTotalText: 1000\n", Shown());

		// this build is the paid one (BrainsssFree is false): the full game button buys nothing
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.BUY_FULL_GAME, string.Empty, "MenuForward");
		Assert.DoesNotContain("ResultGUIText", Shown());
		Assert.False(BrainsssUserStats.FullGameBought);
	}

	[Fact]
	public void BannersShowWhileTheGameAndALevelLoadAndGoOnceTheyAreUp()
	{
		AdMobAndroid.s_banner = null;
		Player.Start(m_dataPath);
		Run(0.5f);
		Assert.Null(AdMobAndroid.s_banner);
		Player.Tap("DownloadButton");
		Assert.Equal("SMART_BANNER BOTTOM_CENTER", AdMobAndroid.s_banner);
		Until(() => BrainsssGlobals.GameState == BrainsssGameState.MAIN_MENU);
		Assert.Null(AdMobAndroid.s_banner);

		// Play, casual, the first phase, its first level
		Run(0.5f);
		foreach (string l_button in new[] { "PlayButton", "CasualButton", "PhaseButton" })
		{
			Assert.True(Player.Tap(l_button));
			Run(1f);
		}
		Assert.True(Player.Tap("PlayButton"));
		Until(() => AdMobAndroid.s_banner == "SMART_BANNER BOTTOM_LEFT");
		Until(() => BrainsssGlobals.GameState == BrainsssGameState.LEVEL && AdMobAndroid.s_banner == null);
	}

	// the platform binding reports no cloud; the options' cloud buttons take its error path, saves untouched
	[Fact]
	public void CloudButtonsFindNoCloudAndLeaveTheSavesAlone()
	{
		Boot();
		BrainsssUserStats.TotalBrainsssBucks = 300;
		Assert.True(Player.Tap("OptionsButton"));
		Run(0.5f);
		Assert.True(Player.Tap("CloudSaveButton"));
		Assert.True(Player.Tap("CloudLoadButton"));
		Assert.False(Cloud.IsCloudAvailable());
		Assert.Equal(300, BrainsssUserStats.TotalBrainsssBucks);
		Assert.Equal(BrainsssGameState.OPTIONS_MENU, BrainsssGlobals.GameState);
		Assert.Empty(EngineHost.Exceptions);
	}

	static string[] LevelRows()
	{
		return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "data", "levels.txt"));
	}

	// the first level row with its description replaced, as an update of levels.csv
	static string LevelsUpdate(string p_description)
	{
		string[] l_rows = LevelRows();
		string[] l_cells = l_rows[1].Split('\t');
		l_cells[6] = p_description;
		return l_rows[0] + "\n" + string.Join("\t", l_cells) + "\n";
	}

	[Fact]
	public void SignedServerUpdateWritesItsFileAndReloadsTheTablesAndAResumeSendsTheSaves()
	{
		string l_update = Path.Combine(s_updates, "levels.csv");
		File.WriteAllText(l_update, LevelsUpdate("Hurry;the server says so"));
		try
		{
			Boot();
			string l_uid = LevelRows()[1].Split('\t')[1];
			Until(() => LevelDef.Get(l_uid).Description.Contains("the server says so"));
			Assert.Contains("the server says so", File.ReadAllText(Path.Combine(m_dataPath, "levels.csv")));

			int l_queries = Count(Log, "query.php -> ");
			Resume();
			// the saves sent, and updates asked for again
			Until(() => Count(Log, "query.php -> ") >= l_queries + 2);

			// a reply whose last file ends without its newline: "<size> <name>\n<data>", size counting the space, name and data
			typeof(BrainsssServerQuery).GetField("s_updateData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "8 a.txt\nxy");
			typeof(BrainsssServerQuery).GetMethod("ProcessData", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			Assert.Equal("xy", File.ReadAllText(Path.Combine(m_dataPath, "a.txt")));
		}
		finally
		{
			File.Delete(l_update);
			File.Delete(Path.Combine(m_dataPath, "levels.csv"));
			BrainsssApplication.ReprocessDefs();
		}
	}

	// the same update signed with another key is refused
	[Fact]
	public void ServerUpdateSignedWithAnotherKeyIsRefused()
	{
		string l_update = Path.Combine(s_updates, "levels.csv");
		string l_key = s_server.m_key;
		File.WriteAllText(l_update, LevelsUpdate("Hurry;the server says so"));
		s_server.m_key = "9WRONG_KEY";
		try
		{
			Boot();
			Until(() => Log.Contains("query.php -> "));
			Stopwatch l_clock = Stopwatch.StartNew();
			Until(() => l_clock.Elapsed.TotalSeconds > 0.5);
			Assert.Equal(string.Empty, File.ReadAllText(Path.Combine(m_dataPath, "levels.csv")));
			Assert.Equal(string.Empty, BrainsssUserStats.LastUpdateID);
			Assert.DoesNotContain(LevelDef.LevelDefs, l_level => l_level.Description.Contains("the server says so"));
		}
		finally
		{
			s_server.m_key = l_key;
			File.Delete(l_update);
		}
	}

	[Fact]
	public void AchievementsFollowTheStatsAndResumeAndGameCenterListsThem()
	{
		Boot();
		// a minute of play: 1 of the 1000 minutes
		float l_end = Time.realtimeSinceStartup + 61f;
		while (Time.realtimeSinceStartup < l_end)
		{
			EngineHost.Step(Player.c_step);
		}
		Assert.Equal(0.1, Social.ReportedProgress["play_brainsss_for_a_total_of_1000_minutes"], 3);

		Resume();
		Assert.Equal(1.0, Social.ReportedProgress["play_100_game_sessions"], 3);
		Assert.Equal(0.1, Social.ReportedProgress["play_brainsss_for_a_total_of_1000_minutes"], 3);
		Assert.Equal(0.0, Social.ReportedProgress["convert_1000_humans"], 3);

		Player.Tap("GameCenterButton");
		Assert.Contains("play_100_game_sessions=1", Log.Substring(Log.IndexOf("[Social] Achievements: ")));
		Assert.Equal(1, BrainsssUserStats.TotalAchievementsMenu);
	}

	[Fact]
	public void TwitterAndFacebookOpenTheirPagesAndCountAndQuitEndsTheApp()
	{
		Boot();
		Player.Tap("TwitterButton");
		Player.Tap("FacebookButton");
		Assert.Contains("OpenURL: http://www.twitter.com/example_studio\n", Log);
		Assert.Contains("OpenURL: http://www.facebook.com/example_studio\n", Log);
		Assert.Equal(1, BrainsssUserStats.TotalTwitterMenu);
		Assert.Equal(1, BrainsssUserStats.TotalFacebookMenu);

		Player.Tap("QuitButton");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void EverySettingStarBestAndCounterSurvivesARestart()
	{
		Boot();
		Player.Tap("TwitterButton");
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.TOGGLE_LEFT_HANDED, string.Empty, string.Empty);
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.TOGGLE_GROUPING_TOOLBAR, string.Empty, string.Empty);
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.TOGGLE_SPEED_FAST, string.Empty, string.Empty);
		BrainsssUserStats.MusicVolume = 0.25f;
		BrainsssUserStats.DialogVolume = 0.5f;
		string l_level = LevelDef.LevelDefs[0].UID;
		BrainsssUserStats.SetLevelStarsCollected(l_level, 3);
		BrainsssUserStats.TotalStarsCollected = 3;
		BrainsssUserStats.SetLevelCounter(l_level, 42.5f, BrainsssUserStats.LevelKeys.bestTime);
		BrainsssUserStats.IncLevelCounter(l_level, 2, BrainsssUserStats.LevelKeys.playCount);
		BrainsssUserStats.TotalBrainsssBucks = 75;

		// every stat after the session ones, every option, every counter of the level (a start changes the others)
		List<string> l_keys = new List<string>();
		foreach (BrainsssUserStats.GlobalKeys l_key in Enum.GetValues(typeof(BrainsssUserStats.GlobalKeys)))
		{
			if ((int)l_key > 107) { l_keys.Add("" + (int)l_key); }
		}
		foreach (BrainsssUserStats.LevelKeys l_key in Enum.GetValues(typeof(BrainsssUserStats.LevelKeys)))
		{
			l_keys.Add((int)l_key + "_" + l_level);
		}
		Dictionary<string, string> l_before = new Dictionary<string, string>();
		foreach (string l_key in l_keys)
		{
			l_before[l_key] = SaveGameData.GetString(l_key, null);
		}

		// the app goes to the background and ends; a new run reads its saves again
		EngineHost.Pause(true);
		SaveGameData.LoadData();
		Boot();
		foreach (string l_key in l_keys)
		{
			Assert.Equal(l_before[l_key], SaveGameData.GetString(l_key, null));
		}
		Assert.True(BrainsssUserStats.LeftHanded);
		Assert.Equal(42.5f, BrainsssUserStats.GetLevelCounter(l_level, 0f, BrainsssUserStats.LevelKeys.bestTime));
		Assert.Equal(1, BrainsssUserStats.TotalTwitterMenu);
	}

	// the rules: a broken save falls back to the backup that each save keeps; a patch file is taken once
	[Fact]
	public void ABrokenSaveFallsBackToTheBackupAndAPatchIsTakenOnce()
	{
		Boot();
		BrainsssUserStats.TotalBrainsssBucks = 300;
		EngineHost.Pause(true);
		EngineHost.Pause(true);
		File.WriteAllText(Path.Combine(m_dataPath, "brainsss.dat"), string.Empty);
		string l_patch = Path.Combine(m_dataPath, "brainsssUpdated.dat");
		// one pair as the save writes it: the key's length, '!', the key (121, the bucks), the value
		File.WriteAllText(l_patch, "3!121900");

		SaveGameData.LoadData();
		Assert.Equal(300, BrainsssUserStats.TotalBrainsssBucks);
		Boot();
		Assert.Equal(900, BrainsssUserStats.TotalBrainsssBucks);
		Assert.False(File.Exists(l_patch));
		BrainsssApplication.ReprocessDefs();
		Assert.Equal(900, BrainsssUserStats.TotalBrainsssBucks);
	}
}
