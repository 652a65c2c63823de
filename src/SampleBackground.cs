/*
 * When the capture flag is set, Update clears it and DoCapture replaces the GUI texture's image
 * with a render of the main camera cropped to that texture's screen rectangle. Capture renders
 * into a temporary screen-sized render texture, reads the rectangle's pixels, detaches and
 * releases the target, then copies the old texture's alpha onto the result.
 */
using UnityEngine;

public class SampleBackground : MonoBehaviour {

	public LayerMask m_layerMask;
	public GUITexture m_GUITexture;
	public Camera m_camera;

	public bool capture = false;

	private Texture2D Capture(Rect rect, Texture2D alphaMask)
	{
		RenderTexture renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height);
		Camera.mainCamera.targetTexture = renderTexture;
		RenderTexture.active = renderTexture;
		Camera.mainCamera.Render();
		
		Texture2D captureTexture = new Texture2D( (int)rect.width, (int)rect.height, TextureFormat.ARGB32, false );
		captureTexture.ReadPixels( new Rect( (int)rect.xMin, (int)rect.yMin, (int)rect.width, (int)rect.height ), 0, 0 );
		
		Camera.mainCamera.targetTexture = null;
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary( renderTexture );

		if (alphaMask != null)
		{
			Color[] colors = captureTexture.GetPixels();
			Color[] alphas = alphaMask.GetPixels();
			// The mask only applies when its pixel count equals the crop's, e.g. a 128x64 mask on
			// a 128x64 rectangle; otherwise the capture keeps its own alpha.
			if (colors.Length == alphas.Length)
			{
				for (int i = 0; i < colors.Length; ++i)
				{
					colors[i].a = alphas[i].a;
				}
				captureTexture.SetPixels(colors);
			}
		}
		captureTexture.Apply();
		return captureTexture;
	}

	private void DoCapture()
	{
		if (m_GUITexture == null)
		{
			m_GUITexture = guiTexture;
		}
		
		if (m_GUITexture == null)
		{
			return;
		}
		// The current texture serves as the alpha mask of the capture that replaces it.
		m_GUITexture.texture = Capture(m_GUITexture.GetScreenRect(), m_GUITexture.texture as Texture2D);
	}

	void Update()
	{
		if (capture)
		{
			capture = false;
			DoCapture();
		}
	}

}
