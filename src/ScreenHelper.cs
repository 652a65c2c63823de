/*
 * ScreenRes holds a screen size as whole pixels and compares by value, ScreenHelper reads the
 * current size and saves screenshots as PNG files, and ScreenResScaleKey picks a scale for the
 * current resolution. Deferred captures run on a hidden host object made on first use and wait for
 * the end of the frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ScreenRes
{
	public int m_width;
	public int m_height;
	
	public ScreenRes(float p_width, float p_height)
	{
		// Casts truncate, so 1023.9 becomes 1023.
		m_width = (int) p_width;
		m_height = (int) p_height;
	}
	
	public Vector2 GetVec2()
	{
		return new Vector2(m_width, m_height);
	}
	
	public bool Equals(ScreenRes p_SR)
	{
		if (p_SR.m_width != m_width)
		{
			return false;
		}
		if (p_SR.m_height != m_height)
		{
			return false;
		}
		return true;
	}
	
	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		// Exact type match, so an instance of a derived type never equals a ScreenRes.
		if (obj.GetType() != typeof(ScreenRes))
		{
			return false;
		}

		ScreenRes sr = obj as ScreenRes;
		return Equals(sr);
	}

	public override int GetHashCode()
	{
		int hash = 2;
		// Overflow wraps in the default unchecked context.
		hash = (hash * 314159) + m_width;
		hash = (hash * 314159) + m_height;
		return hash;
	}
}

public static class ScreenHelper
{
	private static BlankMono s_mono;

	public static ScreenRes Get()
	{
		return new ScreenRes(Screen.width, Screen.height);
	}

	public static void CaptureScreen(string p_path)
	{
		if (s_mono == null)
		{
			GameObject go = new GameObject("_screenCapture_");
			s_mono = go.AddComponent<BlankMono>();
		}

		// Each call starts its own coroutine, so several captures can be pending at once.
		s_mono.StartCoroutine(CaptureScreenWorker(p_path));
	}

	public static void CaptureScreenNow(string p_path)
	{
		int width = Screen.width;
		int height = Screen.height;
		// grab screen into texture
		Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
		// Reads the whole screen, from (0,0) to the width and height.
		screenShot.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
		screenShot.Apply();
		
		
		// encode texture into PNG
		byte[] bytes = screenShot.EncodeToPNG();
		// Frees the texture's native memory once the PNG bytes are held.
		UnityEngine.Object.DestroyImmediate(screenShot);
		
		System.IO.File.WriteAllBytes(p_path, bytes);
	}

	private static IEnumerator CaptureScreenWorker(string p_path)
	{
		// ReadPixels needs the frame finished, so the capture waits for the end of rendering.
		yield return new WaitForEndOfFrame ();
		
		CaptureScreenNow(p_path);
	}
}
[Serializable]
public class ScreenResScaleKey
{
    public ScreenRes m_resolution;
    public float m_scale;

	public ScreenResScaleKey()
	{
	}

    public static float GetScale(List<ScreenResScaleKey> p_keys, float p_default)
    {
        if (p_keys == null || p_keys.Count == 0)
        {
            return p_default;
        }

        ScreenRes curRes = ScreenHelper.Get();
        foreach (ScreenResScaleKey key in p_keys)
        {
            // Width and height must both match exactly; the first matching key wins.
            if (!key.m_resolution.Equals(curRes))
            {
                continue;
            }

            // found the res in the list so lets return that!
            return key.m_scale;
        }

        // Current screen met no criteria and so we return as default.
        return p_default;
    }
}
