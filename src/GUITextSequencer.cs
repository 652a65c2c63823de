/*
 * Reveals the GUIText's starting text one character at a time from m_start, looping.
 */
using UnityEngine;


[AddComponentMenu("GUI/Text Sequencer")]
public class GUITextSequencer : MonoBehaviour
{
	public float m_speed = 1f;
	public int m_start = 0;
	
	private string m_baseText;
	private GUIText m_guiText;
	
	void Awake()
	{
		if(guiText == null || guiText.text == string.Empty)
		{
			enabled = false;
			return;
		}
		
		m_guiText = guiText;
		
		m_baseText = m_guiText.text;
		
		startTime = Time.time;
	}
	
	private float startTime;
	
	public int stage = 0;
	void Update()
	{
		m_speed = Mathf.Max(m_speed, 0.00001f);
		
		// Example: m_start 0, five characters, speed 1, 2.5 s elapsed gives floor(2.5 % 5) = 2,
		// index 3, so three characters show.
		int index = 1 + m_start + Mathf.FloorToInt((Time.time - startTime) / m_speed % (m_baseText.Length - m_start));

		if(index == stage)
			return;
		
		stage = index;
		
		m_guiText.text = m_baseText.Substring(0, index);
	}
}
