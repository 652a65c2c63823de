/*
 * Throws the object in a sine arc from its local position at enable time to a target on the local
 * XZ plane, timed by BrainsssLevel.GameTime. Reset records the start point and clock and rolls the
 * extra random height and duration. Update turns elapsed time into a factor from 0 to 1 that
 * drives position, arc height and scale, then lets the object hop, repeat or stop.
 */
using UnityEngine;

public class CoinDropAnim : MonoBehaviour {
    public Vector2 m_target = new Vector2 (1.0f, 1.0f);
    public float m_time = 1.0f;
    public float m_timeRandom = 0.0f;
    public float m_timeFactor;
    public float m_height = 4.0f;
    public int m_afterBounce = 0;
    public float m_heightRandom = 0.0f;

    public Vector3 m_startScale = Vector3.zero;
    public Vector3 m_targetScale = Vector3.one;
    public float m_scaleTime = 0.5f;

    public bool m_repeat = false;

    Vector3 m_startPos = Vector3.zero;
    float m_startTime;
    private float m_realHeightRandom;
    private float m_realTimeRandom;

    void OnEnable () {
        Reset();
    }

    public void Reset () {
        m_startPos = transform.localPosition;
        m_startTime = BrainsssLevel.GameTime;
        m_realHeightRandom = Random.Range(0, m_heightRandom);
        m_realTimeRandom = Random.Range(0, m_timeRandom);
    }

    void Update () {
        // A zero or negative duration leaves the object where it is and keeps the division below
        // from hitting zero.
        if (m_time <= 0.0f)
            return;
        Vector3 basePos = transform.localPosition;

        float catchupHeight = m_height + m_realHeightRandom;

        // With m_time 1, a rolled extra of 0.5 and 0.75 s elapsed, the factor is 0.75 / 1.5 = 0.5,
        // the top of the arc.
        m_timeFactor = (BrainsssLevel.GameTime - m_startTime) / (m_time + m_realTimeRandom);

        // Longer throws arc higher, kept between one and two times the base height; for example, a
        // throw of length 8 with height 4 gives 8.
        float adjustedHeight = Mathf.Clamp (catchupHeight * ((m_target - new Vector2 (m_startPos.x, m_startPos.z)).magnitude / 4f), catchupHeight, catchupHeight * 2);

        // For m_afterBounce units of time past landing, the object sits on the target and hops.
        // Doubling the factor gives two hops per unit, each lowered by e to the factor: a factor
        // of 1.25 gives t 0.5, the top of a hop, at the height divided by about 3.5.
        if (m_timeFactor > 1.0f && m_afterBounce > 0 && m_timeFactor - 1.0f < m_afterBounce) {
            adjustedHeight /= Mathf.Exp (m_timeFactor);

            m_timeFactor *= 2.0f;
            float t = m_timeFactor - Mathf.Floor (m_timeFactor);

            basePos = new Vector3 (m_target.x, basePos.y, m_target.y);
            basePos.y = m_startPos.y + Mathf.Max (0.0f, Mathf.Sin (t * Mathf.PI) * adjustedHeight);
            transform.localPosition = basePos;
            return;
        }
        if (m_timeFactor > 1.0f) {
            // Repeating only restarts the clock, so the start point and the random rolls stay as
            // the last Reset left them.
            if (m_repeat) {
                m_timeFactor = 0.0f;
                m_startTime = BrainsssLevel.GameTime;
            } else {
                enabled = false;
                transform.localPosition = new Vector3 (m_target.x, m_startPos.y, m_target.y);
                transform.localScale = m_targetScale;
                return;
            }
        }

        // Scale reaches its target when the factor equals m_scaleTime, and Lerp holds it there
        // after that.
        transform.localScale = Vector3.Lerp (m_startScale, m_targetScale, m_timeFactor / m_scaleTime);

        basePos.y = m_startPos.y + Mathf.Max (0.0f, Mathf.Sin (m_timeFactor * Mathf.PI) * adjustedHeight);
        basePos.x = Mathf.Lerp (m_startPos.x, m_target.x, m_timeFactor);
        basePos.z = Mathf.Lerp (m_startPos.z, m_target.y, m_timeFactor);

        transform.localPosition = basePos;
    }
}
