/*
 * Fades the alpha of this object's renderer material when the component is enabled: in, out, or in
 * and then out after a delay. Each request flag is cleared when it is used, so a later enable
 * repeats nothing unless a flag is set again.
 */
using UnityEngine;
using System.Collections;

public class MaterialFader : MonoBehaviour {
	public float m_fadeInTime = 1.0f;
	public float m_fadeOutTime = 1.0f;
	public bool m_doFadeIn = false;
	public bool m_doFadeOut = false;
	
	public bool m_doFadeInAndOut = false;
	public float m_inOutDelay = 0.0f;
	public float m_outAlpha = 0.0f;

	public float m_inAlpha = 0.5f;
	
	private Material m_material;
	
	private Material GetMaterial()
	{
		if (m_material == null && renderer != null)
		{
			// renderer.material gives this renderer its own material instance, so the fade leaves
			// other objects untouched.
			m_material = renderer.material;
		}
		
		return m_material;
	}
	
	private static IEnumerator FadeOverTime(Material p_material, Color p_targetColor, float p_time)
	{
		Color startColor = p_material.color;
		float startTime = Time.time;
		
		float timeDif = 0f;
		while (timeDif < p_time)
		{
			yield return new WaitForSeconds(0.0333f);
			timeDif = Time.time-startTime;
			
			// SmoothStep clamps the ratio, so the final step, where timeDif passes p_time, lands
			// exactly on the target. At a ratio of 0.5 the color is halfway between.
			p_material.color = Color.Lerp(startColor, p_targetColor, Mathf.SmoothStep(0f, 1f, timeDif/p_time));
		}
	}
	
	public void DoFade(float p_time, float p_start, float p_end)
	{
		Material material = GetMaterial();

		if (material == null)
		{
			return;
		}

		Color start = material.color;
		start.a = p_start;
		material.color = start;
		
		Color target = start;
		target.a = p_end;
		StartCoroutine(FadeOverTime(material, target, p_time));
	}
	
	private IEnumerator DelayFade(float p_time, float p_start, float p_end, float p_delay)
	{
		yield return new WaitForSeconds(p_delay);
		DoFade(p_time, p_start, p_end);
	}

	public void OnEnable()
	{
		if (m_doFadeIn)
		{
			m_doFadeIn = false;
			DoFade(m_fadeInTime, m_outAlpha, m_inAlpha);
		}

		if (m_doFadeOut)
		{
			m_doFadeOut = false;
			DoFade(m_fadeOutTime, m_inAlpha, m_outAlpha);
		}

		if (m_doFadeInAndOut)
		{
			m_doFadeInAndOut = false;
			DoFade(m_fadeInTime, m_outAlpha, m_inAlpha);
			// The delay counts from enable, not from the end of the fade-in.
			StartCoroutine(DelayFade(m_fadeOutTime, m_inAlpha, m_outAlpha, m_inOutDelay));
		}
	}
}
