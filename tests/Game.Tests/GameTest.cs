using System;
using System.IO;
using UnityEngine;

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
		for (float l_time = 0; l_time < p_seconds; l_time += 1.0f / 30.0f)
		{
			EngineHost.Step(1.0f / 30.0f);
		}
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
