/*
 * Waits a fixed delay plus a random extra in real time since startup. It then optionally shows the
 * GUITexture, plays this object's Animation or the override, and disables itself so it fires only
 * once.
 */
using UnityEngine;

public class DelayAnimation : MonoBehaviour
{
    public float m_delay;
    public float m_randomDelay;
    public bool m_enableGUITexture;
    public Animation m_animationOverride;

    private float m_startTime;

    // Use this for initialization
    void Start()
    {
        // The random extra is added to the start time, so it only pushes the trigger later.
        m_startTime = Time.realtimeSinceStartup + UnityEngine.Random.Range(0.0f, m_randomDelay);
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.realtimeSinceStartup - m_startTime < m_delay)
            return;

        Animation anim = animation;

        if (m_enableGUITexture)
        {
            guiTexture.enabled = true;
        }

        if (m_animationOverride != null)
        {
            anim = m_animationOverride;
        }

        anim.enabled = true;
        anim.Play();
        enabled = false;
    }
}
