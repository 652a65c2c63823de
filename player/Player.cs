// The console player: does the Unity player's part for the game's scripts (the engine set up, the
// scenes, the frames at a fixed step) and feeds typed commands in as a phone's input.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Player
{
	public const float c_step = 1f / 30f;

	// frames keep to the wall clock, as on a phone, so file and network requests have their real time
	static readonly System.Diagnostics.Stopwatch s_clock = new System.Diagnostics.Stopwatch();
	static double s_due;

	public static int Main(string[] p_args)
	{
		string l_data = "save";
		for (int i = 0; i + 1 < p_args.Length; i++)
		{
			if (p_args[i] == "--data") { l_data = p_args[i + 1]; }
		}
		Start(l_data);
		string l_line;
		while (!EngineHost.QuitRequested && (l_line = Console.ReadLine()) != null && Command(l_line))
		{
		}
		End();
		return 0;
	}

	/// <summary>Sets the stand-in up as a 960x640 phone, builds the scenes and loads scene 0.</summary>
	public static void Start(string p_dataPath)
	{
		EngineHost.Reset();
		EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		Directory.CreateDirectory(p_dataPath);
		EngineHost.SetPersistentDataPath(Path.GetFullPath(p_dataPath));
		EngineHost.SetScreen(960, 640, 326f);
		EngineHost.SetAcceleration(new Vector3(0f, 0f, -1f));
		Scenes.Register();
		Application.LoadLevel(0);
		s_clock.Restart();
		s_due = 0;
		Step();
	}

	static void Step()
	{
		EngineHost.Step(c_step);
		double l_now = s_clock.Elapsed.TotalSeconds;
		s_due = Math.Max(s_due + c_step, l_now - c_step);
		if (s_due > l_now) { Thread.Sleep(TimeSpan.FromSeconds(s_due - l_now)); }
	}

	/// <summary>The app goes to the background, as a phone's app does before it ends.</summary>
	public static void End()
	{
		EngineHost.Pause(true);
		Console.WriteLine("[player] quit");
	}

	public static void Run(float p_seconds)
	{
		for (float l_t = c_step * 0.5f; l_t < p_seconds && !EngineHost.QuitRequested; l_t += c_step)
		{
			Step();
		}
	}

	/// <summary>Runs one typed command; false when the input should end.</summary>
	public static bool Command(string p_line)
	{
		string[] l_w = p_line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (l_w.Length == 0 || l_w[0].StartsWith("#")) { return true; }
		switch (l_w[0])
		{
		case "wait": Run(Number(l_w, 1)); break;
		case "tap": Tap(string.Join(" ", l_w, 1, l_w.Length - 1)); break;
		case "touch": Press(new Vector2(Number(l_w, 1), Number(l_w, 2))); break;
		case "drag": Drag(new Vector2(Number(l_w, 1), Number(l_w, 2)), new Vector2(Number(l_w, 3), Number(l_w, 4))); break;
		case "key": Key(l_w.Length > 1 ? l_w[1] : ""); break;
		case "shake": Shake(); break;
		case "pause": EngineHost.Pause(true); break;
		case "resume": EngineHost.Pause(false); break;
		case "screen": Console.Write(ScreenText()); break;
		case "quit": return false;
		default: Console.WriteLine("[player] unknown command: " + p_line.Trim()); break;
		}
		return !EngineHost.QuitRequested;
	}

	static float Number(string[] p_words, int p_index)
	{
		float l_value = 0f;
		if (p_index >= p_words.Length || !float.TryParse(p_words[p_index], NumberStyles.Float, CultureInfo.InvariantCulture, out l_value))
		{
			Console.WriteLine("[player] number expected: " + string.Join(" ", p_words));
		}
		return l_value;
	}

	/// <summary>Presses and releases at the centre of the enabled GUITexture on screen of the active object so named.</summary>
	public static bool Tap(string p_name)
	{
		foreach (GUITexture l_texture in (GUITexture[])UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)))
		{
			string l_name = l_texture.gameObject.name;
			if (!l_texture.enabled || (l_name != p_name && l_name != p_name + "(Clone)")) { continue; }
			Rect l_r = l_texture.GetScreenRect();
			// a copy slid off screen (another page of a menu) is not there for a finger
			if (!new Rect(0f, 0f, Screen.width, Screen.height).Contains(new Vector2(l_r.x + l_r.width * 0.5f, l_r.y + l_r.height * 0.5f))) { continue; }
			Press(new Vector2(l_r.x + l_r.width * 0.5f, l_r.y + l_r.height * 0.5f));
			return true;
		}
		Console.WriteLine("[player] nothing on screen named " + p_name);
		return false;
	}

	// one frame with finger 0 in the phase; the mouse follows the finger, as on a phone
	static void Finger(Vector2 p_position, TouchPhase p_phase, Vector2 p_delta)
	{
		EngineHost.SetTouches(new Touch(0, p_position, p_delta, p_phase));
		EngineHost.SetMouse(p_position, p_phase != TouchPhase.Ended);
		Step();
	}

	public static void Press(Vector2 p_position)
	{
		Finger(p_position, TouchPhase.Began, Vector2.zero);
		Finger(p_position, TouchPhase.Ended, Vector2.zero);
		Step();
	}

	public static void Drag(Vector2 p_from, Vector2 p_to)
	{
		const int c_frames = 10;
		Finger(p_from, TouchPhase.Began, Vector2.zero);
		for (int i = 1; i <= c_frames; i++)
		{
			Finger(Vector2.Lerp(p_from, p_to, (float)i / c_frames), TouchPhase.Moved, (p_to - p_from) / c_frames);
		}
		Finger(p_to, TouchPhase.Ended, Vector2.zero);
		Step();
	}

	public static void Key(string p_key)
	{
		KeyCode l_key;
		if (!Enum.TryParse(p_key, true, out l_key))
		{
			Console.WriteLine("[player] no key " + p_key);
			return;
		}
		EngineHost.SetKey(l_key, true);
		Step();
		EngineHost.SetKey(l_key, false);
		Step();
	}

	// one frame of a hard jolt on top of gravity, well over ShakeCheck's threshold
	public static void Shake()
	{
		Vector3 l_rest = Input.acceleration;
		EngineHost.SetAcceleration(l_rest + new Vector3(3f, 3f, 0f));
		Step();
		EngineHost.SetAcceleration(l_rest);
		Step();
	}

	/// <summary>The game state, the menu's actors with their materials, the enabled GUITexts with their text and the enabled buttons (off: hit check disabled).</summary>
	public static string ScreenText()
	{
		StringBuilder l_out = new StringBuilder("[screen] state " + BrainsssGlobals.GameState + "\n");
		int l_zombies = UnityEngine.Object.FindObjectsOfType(typeof(Zombie)).Length;
		int l_humans = UnityEngine.Object.FindObjectsOfType(typeof(Human)).Length;
		if (l_zombies + l_humans > 0) { l_out.Append("[screen] zombies " + l_zombies + ", humans " + l_humans + "\n"); }
		foreach (OutlineMesh l_actor in (OutlineMesh[])UnityEngine.Object.FindObjectsOfType(typeof(OutlineMesh)))
		{
			Renderer l_body = l_actor.GetComponent<CharacterVariations>().spawnedVariation.renderer;
			l_out.Append("[screen] actor " + l_actor.gameObject.name + ": " + l_body.sharedMaterial.name + ", outline " + l_actor.outlineMaterial.name + "\n");
		}
		foreach (GUIText l_text in (GUIText[])UnityEngine.Object.FindObjectsOfType(typeof(GUIText)))
		{
			if (!l_text.enabled) { continue; }
			l_out.Append("[screen] text " + l_text.gameObject.name + ": " + l_text.text.Replace("\n", " | ") + "\n");
		}
		foreach (GUITexture l_texture in (GUITexture[])UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)))
		{
			GUIHitCheck l_hitCheck = l_texture.GetComponent<GUIHitCheck>();
			if (!l_texture.enabled || (l_hitCheck == null && l_texture.GetComponent<BrainsssMenu>() == null)) { continue; }
			l_out.Append("[screen] button " + l_texture.gameObject.name + (l_hitCheck != null && l_hitCheck.enabled ? "" : " (off)") + "\n");
		}
		return l_out.ToString();
	}
}
