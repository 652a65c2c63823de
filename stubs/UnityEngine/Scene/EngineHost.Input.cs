// The host's side of Input and Screen (no Unity API): the console player and tests set what the device reports.
namespace UnityEngine
{
	public static partial class EngineHost
	{
		public static void SetScreen(int p_width, int p_height, float p_dpi)
		{
			Screen.s_width = p_width;
			Screen.s_height = p_height;
			Screen.s_dpi = p_dpi;
		}

		/// <summary>The touches of the coming frame; after it, Ended/Canceled ones go and the rest stay as Stationary.</summary>
		public static void SetTouches(params Touch[] p_touches)
		{
			Input.s_touches.Clear();
			Input.s_touches.AddRange(p_touches);
		}

		/// <summary>Moves the mouse; a change of p_down makes GetMouseButtonDown/Up(0) true for the coming frame.</summary>
		public static void SetMouse(Vector3 p_position, bool p_down)
		{
			Input.s_mousePosition = p_position;
			if (p_down && !Input.s_mouseHeld) Input.s_mouseDown = true;
			if (!p_down && Input.s_mouseHeld) Input.s_mouseUp = true;
			Input.s_mouseHeld = p_down;
		}

		/// <summary>Presses or releases a key; a change makes GetKeyDown/Up true for the coming frame.</summary>
		public static void SetKey(KeyCode p_key, bool p_down)
		{
			if (p_down && Input.s_keysHeld.Add(p_key)) Input.s_keysDown.Add(p_key);
			if (!p_down && Input.s_keysHeld.Remove(p_key)) Input.s_keysUp.Add(p_key);
		}

		public static void SetAcceleration(Vector3 p_acceleration)
		{
			Input.s_acceleration = p_acceleration;
		}

		// end of a frame: one-frame flags clear, ended touches go, the others hold still
		internal static void EndInputFrame()
		{
			Input.s_mouseDown = false;
			Input.s_mouseUp = false;
			Input.s_keysDown.Clear();
			Input.s_keysUp.Clear();
			for (int i = Input.s_touches.Count - 1; i >= 0; i--)
			{
				Touch l_t = Input.s_touches[i];
				if (l_t.phase == TouchPhase.Ended || l_t.phase == TouchPhase.Canceled)
				{
					Input.s_touches.RemoveAt(i);
					continue;
				}
				l_t.phase = TouchPhase.Stationary;
				l_t.deltaPosition = Vector2.zero;
				Input.s_touches[i] = l_t;
			}
		}
	}
}
