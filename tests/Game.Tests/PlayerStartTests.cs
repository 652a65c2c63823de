using System.Diagnostics;
using UnityEngine;
using Xunit;

public class PlayerStartTests : GameTest
{
	[Fact]
	public void BootFetchesExpansionFileThenSplashLeadsToMainMenu()
	{
		Player.Start(m_dataPath);
		Run(0.5f);
		Assert.Contains("[screen] text Title: DOWNLOAD NOW?", Player.ScreenText());

		Assert.True(Player.Tap("DownloadButton"));
		// the bundle loads in the background, so frames run until the menu is up or 10 s of real time pass
		Stopwatch l_clock = Stopwatch.StartNew();
		while (!Player.ScreenText().Contains("[screen] button PlayButton\n") && l_clock.Elapsed.TotalSeconds < 10)
		{
			EngineHost.Step(Player.c_step);
		}

		Assert.Equal(BrainsssGameState.MAIN_MENU, BrainsssGlobals.GameState);
		Assert.Contains("[screen] button OptionsButton\n", Player.ScreenText());
		// the main menu's actors take the materials of the hour
		string l_hour = TimeOfDayManager.Get().ToString();
		l_hour = l_hour.Substring(0, 1) + l_hour.Substring(1).ToLowerInvariant();
		Assert.Contains("[screen] actor Actor02: " + l_hour + "Character, outline " + l_hour + "Outline\n", Player.ScreenText());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BootWithoutExternalStorageSaysSoAndHidesTheButton()
	{
		GooglePlayDownloader.s_externalStorage = false;
		try
		{
			Player.Start(m_dataPath);
			Run(0.5f);
		}
		finally
		{
			GooglePlayDownloader.s_externalStorage = true;
		}

		string l_screen = Player.ScreenText();
		Assert.Contains("No External Storage!", l_screen);
		Assert.DoesNotContain("button DownloadButton", l_screen);
	}
}
