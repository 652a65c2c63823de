/*
 * Bobs each target up and down on its local y axis along a half sine wave, starting after
 * startDelay seconds counted from the first Update. The base heights are recorded once, when the
 * delay has passed, and every frame sets y to that base plus a value between yMin and yMax.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bouncer : MonoBehaviour
{
    public List<GameObject> m_targets;
    public float yMin;
    public float yMax = 1;
    public float targetOffset; 
    public float cycleLength = 1;
    public float startDelay;

    private int index;
    private List<float> startingPositions;
    private List<bool> downDirection;
    private List<float> startTimes;
    private float m_firstStart = -1;

    private bool m_initialized;

    private void Initialize()
    {
        if (m_initialized)
        {
            return;
        }

        m_initialized = true;

        if (m_targets == null)
        {
            m_targets = new List<GameObject>();
        }

        startingPositions = new List<float>();
        downDirection = new List<bool>();
        startTimes = new List<float>();

        for (int index = 0; index < m_targets.Count; index++)
        {
            startingPositions.Add(m_targets[index].transform.localPosition.y);
            downDirection.Add(false);
            startTimes.Add(Time.time);
        }
    }

    // Update is called once per frame
    void Update() 
    {
        if (m_firstStart < 0)
        {
            m_firstStart = Time.time;
        }

        if (startDelay > 0)
        {
            if ((Time.time - m_firstStart) < startDelay)
            {
                return;
            }
        }

        Initialize();

        float curTime = Time.time; 

        if (cycleLength <= 0)
        {
            return;
        }

        for (int targetIndex = 0; targetIndex < m_targets.Count; targetIndex++)
        {
            // Each target is shifted in time by targetOffset cycles per index: cycleLength 2 and
            // targetOffset 0.25 move target 1 half a second ahead. The remainder over cycleLength
            // gives the fraction of the current cycle.
            float cycleFraction = ((curTime + (targetOffset * targetIndex * cycleLength) - startTimes[targetIndex]) % cycleLength) / cycleLength;
            // sin(πf) rises from 0 to 1 at mid-cycle and falls back, so y moves from base + yMin
            // up to base + yMax and back.
            float unitMove = Mathf.Sin(Mathf.PI * cycleFraction);
            Vector3 showPosition = m_targets[targetIndex].transform.localPosition;
            float relativeMove = unitMove * (yMax - yMin) + yMin;
            float yPos = startingPositions[targetIndex] + relativeMove;
            showPosition.y = yPos;
            m_targets[targetIndex].transform.localPosition = showPosition;
        }

        index++;

        if (index > m_targets.Count)
        {
            index = 0;
        }
    }
}
