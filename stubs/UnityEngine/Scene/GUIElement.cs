// Stand-in for UnityEngine.GUIElement, GUITexture and GUIText (Unity 3.5/4.x API): screen rects and hit tests
// from the transform and the pixel values; values are kept, nothing is drawn.
using System;

namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		public bool HitTest(Vector3 p_screenPosition)
		{
			return HitTest(p_screenPosition, null);
		}

		public bool HitTest(Vector3 p_screenPosition, Camera p_camera)
		{
			return GetScreenRect(p_camera).Contains(new Vector2(p_screenPosition.x, p_screenPosition.y));
		}

		public Rect GetScreenRect()
		{
			return GetScreenRect(null);
		}

		// in the camera's pixel rect, or the whole screen without a camera
		public Rect GetScreenRect(Camera p_camera)
		{
			Rect l_area = p_camera != null ? p_camera.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
			Vector3 l_pos = transform.position;
			Rect l_r = LocalRect(l_area.width, l_area.height);
			return new Rect(l_area.x + l_pos.x * l_area.width + l_r.x, l_area.y + l_pos.y * l_area.height + l_r.y, l_r.width, l_r.height);
		}

		// the rect relative to the transform's point on the screen
		internal virtual Rect LocalRect(float p_width, float p_height)
		{
			return new Rect(0f, 0f, 0f, 0f);
		}
	}

	public sealed class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }

		// the scaled part (scale times the screen) is centred on the position, the inset is added in pixels
		internal override Rect LocalRect(float p_width, float p_height)
		{
			Vector3 l_s = transform.lossyScale;
			Rect l_in = pixelInset;
			return new Rect(l_in.x - l_s.x * p_width * 0.5f, l_in.y - l_s.y * p_height * 0.5f, l_in.width + l_s.x * p_width, l_in.height + l_s.y * p_height);
		}
	}

	public sealed class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public Material material { get; set; }
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public TextAlignment alignment { get; set; } = TextAlignment.Left;
		public float lineSpacing { get; set; } = 1f;
		public Vector2 pixelOffset { get; set; }

		// an estimate: 16-pixel lines, characters 0.6 of the line high, placed by the anchor
		internal override Rect LocalRect(float p_width, float p_height)
		{
			string[] l_lines = (text ?? "").Split('\n');
			int l_longest = 0;
			foreach (string l_line in l_lines) l_longest = Math.Max(l_longest, l_line.Length);
			float l_w = l_longest * 16f * 0.6f, l_h = l_lines.Length * 16f * lineSpacing;
			int l_col = (int)anchor % 3, l_row = (int)anchor / 3;
			return new Rect(pixelOffset.x - l_w * l_col * 0.5f, pixelOffset.y - l_h * (2 - l_row) * 0.5f, l_w, l_h);
		}
	}
}
