// Stand-in for UnityEngine.Input, Touch, Screen and the input enums (Unity 3.5/4.x API). The host sets the
// state each frame (EngineHost.Input.cs); nothing reads a real device.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Plus = 43,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266,
		KeypadDivide = 267,
		KeypadMultiply = 268,
		KeypadMinus = 269,
		KeypadPlus = 270,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		LeftShift = 304,
		Menu = 319
	}

	public struct Touch
	{
		public Touch(int p_fingerId, Vector2 p_position, Vector2 p_deltaPosition, TouchPhase p_phase)
		{
			fingerId = p_fingerId;
			position = p_position;
			deltaPosition = p_deltaPosition;
			phase = p_phase;
		}

		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly List<Touch> s_touches = new List<Touch>();
		internal static Vector3 s_mousePosition;
		internal static bool s_mouseHeld, s_mouseDown, s_mouseUp;
		internal static readonly HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
		internal static Vector3 s_acceleration;

		public static int touchCount { get { return s_touches.Count; } }
		public static Touch[] touches { get { return s_touches.ToArray(); } }

		public static Touch GetTouch(int p_index)
		{
			return s_touches[p_index];
		}

		public static Vector3 mousePosition { get { return s_mousePosition; } }

		// button 0 only: the left button
		public static bool GetMouseButton(int p_button) { return p_button == 0 && s_mouseHeld; }
		public static bool GetMouseButtonDown(int p_button) { return p_button == 0 && s_mouseDown; }
		public static bool GetMouseButtonUp(int p_button) { return p_button == 0 && s_mouseUp; }

		public static bool GetKey(KeyCode p_key) { return s_keysHeld.Contains(p_key); }
		public static bool GetKeyDown(KeyCode p_key) { return s_keysDown.Contains(p_key); }
		public static bool GetKeyUp(KeyCode p_key) { return s_keysUp.Contains(p_key); }

		// no axis is fed: 0
		public static float GetAxis(string p_axisName)
		{
			return 0f;
		}

		public static Vector3 acceleration { get { return s_acceleration; } }
		/// <summary>
		/// Always Unknown in this stub; Unity reports the orientation its sensors give for the
		/// device.
		/// </summary>
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
	}

	public static class Screen
	{
		/// <summary>
		/// These fixed sizes hold until EngineHost.SetScreen changes them; Unity reports the real
		/// display.
		/// </summary>
		internal static int s_width = 960;
		internal static int s_height = 640;
		internal static float s_dpi = 326f;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static float dpi { get { return s_dpi; } }
		/// <summary>
		/// Setting this only stores the value in this stub; in Unity it rotates the screen on a
		/// device.
		/// </summary>
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}
}
