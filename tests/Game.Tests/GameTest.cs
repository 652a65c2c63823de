using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the tests that run frames: a clean engine, the shipped Resources, and a fresh save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_dataPath;

	protected GameTest()
	{
		EngineHost.Reset();
		EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_dataPath);
		EngineHost.SetPersistentDataPath(m_dataPath);
	}

	/// <summary>
	/// Runs frames of 1/30 s for the given seconds.
	/// </summary>
	protected static void Run(float p_seconds)
	{
		for (float l_time = 0; l_time < p_seconds; l_time += Player.c_step)
		{
			EngineHost.Step(Player.c_step);
		}
	}

	/// <summary>
	/// Runs frames until p_done, bounded in real time: bundles and requests complete in the background.
	/// </summary>
	protected static void Until(Func<bool> p_done, float p_realSeconds = 10f)
	{
		Stopwatch l_clock = Stopwatch.StartNew();
		while (!p_done() && l_clock.Elapsed.TotalSeconds < p_realSeconds)
		{
			EngineHost.Step(Player.c_step);
			Thread.Sleep(1);
		}
		Assert.True(p_done(), Player.ScreenText());
	}

	/// <summary>
	/// A start as the player makes it: the download on a first start, the splash, the main menu with its buttons live.
	/// </summary>
	protected void Boot()
	{
		// a new run starts with the expansion file unchecked
		foreach (string l_name in new[] { "s_cacheMode", "downloadStarted" })
		{
			FieldInfo l_field = typeof(BrainsssOBBLoader).GetField(l_name, BindingFlags.Static | BindingFlags.NonPublic);
			l_field.SetValue(null, Activator.CreateInstance(l_field.FieldType));
		}
		BrainsssGlobals.GameState = BrainsssGameState.NONE;
		Player.Start(m_dataPath);
		Run(0.5f);
		if (Player.ScreenText().Contains("button DownloadButton\n"))
		{
			Player.Tap("DownloadButton");
		}
		Until(() => BrainsssGlobals.GameState == BrainsssGameState.MAIN_MENU);
		Run(0.5f);
	}

	/// <summary>
	/// Starts a level by its UID as the level menu's play button does, in casual mode if asked.
	/// </summary>
	protected void Play(string p_level, bool p_casual = false)
	{
		Boot();
		if (p_casual)
		{
			BrainsssGlobals.CasualMode = true;
		}
		BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.LEVEL, p_level, string.Empty);
		Until(() => !BrainsssLevel.IsNullInstance && ObjectRegister.GetObject<GameObject>("GameGUIPauseButton") != null);
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		try
		{
			Directory.Delete(m_dataPath, true);
		}
		catch (IOException)
		{
		}
	}
}
