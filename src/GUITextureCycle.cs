/*
 * Plays a flip-book on the GUITexture, cycling through m_frames at m_speed full passes per second
 * of real time.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(GUITexture))]
public class GUITextureCycle : MonoBehaviour
{
    public float m_speed = 1.0f;
    public List<Texture> m_frames;

    private GUITexture m_GUITexture;

    private int m_index;

    private float m_startTime;

    private void Awake()
    {
        m_GUITexture = guiTexture;
        m_startTime = Time.realtimeSinceStartup;

        if (m_frames == null)
            m_frames = new List<Texture>();
    }
    private void FixedUpdate()
    {
        // Elapsed time times speed counts passes, and scaling by the frame count and wrapping
        // picks the frame: 4 frames, speed 1 and 0.6 s give 2.4, so frame 2.
        m_index = (int)((m_frames.Count * ((Time.realtimeSinceStartup - m_startTime) * m_speed)) % m_frames.Count);
        m_GUITexture.texture = m_frames[m_index];
    }
}
