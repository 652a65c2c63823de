/*
 * Stretches this object into a beam along the particle system's forward axis. The beam's length is
 * m_baseScale times the start lifetime plus offsets, it is placed at the beam's start, end or
 * middle, and its texture tiles to match that length. The beam's depth then shrinks to zero over
 * m_scaleDownTime, and the component disables itself.
 */
using UnityEngine;

// temp testing for proper length hit test
public class HarpoonEffect : MonoBehaviour
{
    public ParticleSystem m_particleSystem;

    private Vector3 m_startScale;

    public float m_baseScale = 1f;
    public float m_scaleDownTime = 1f;

    public bool m_centerStart = true;
    public bool m_centerEnd = true;

    public Vector3 m_offsetStart = Vector3.zero;
    public Vector3 m_offsetEnd = Vector3.zero;

    /// <summary>
    /// -1 marks that the beam has not been built yet, so the first Update with a particle system
    /// calls Create.
    /// </summary>
    private float m_startTime = -1f;

    void Create()
    {
        m_startTime = Time.time;
        Vector3 startPos = m_particleSystem.transform.position + m_offsetStart;
        // With m_baseScale 2, a start lifetime of 3 and no offsets, the end point lies 6 units
        // ahead of the start.
        Vector3 endPos = startPos + (m_particleSystem.transform.forward * m_baseScale * m_particleSystem.startLifetime) + m_offsetEnd;

        Vector3 dist = endPos - startPos;
        Vector3 midPos = startPos + (dist / 2);

        // When both flags match, whether both true or both false, the midpoint is kept.
        if (m_centerStart && !m_centerEnd)
        {
            midPos = startPos;
        }
        else if (!m_centerStart && m_centerEnd)
        {
            midPos = endPos;
        }

        transform.position = midPos;
        transform.rotation = Quaternion.LookRotation(dist);
        Vector3 scale = transform.localScale;

        // The z scale is set to the length, 6 in the example above, and the texture tiling along x
        // is set to match it, so the texture repeats rather than stretches.
        scale.z = 1f * dist.magnitude;

        transform.localScale = scale;

        if (renderer != null)
        {
            Vector2 textureScale = renderer.material.mainTextureScale;
            textureScale.x = scale.z;

            renderer.material.mainTextureScale = textureScale;
        }

        m_startScale = scale;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_particleSystem == null)
            return;

        if (m_startTime < 0f)
            Create();

        // move the scale down
        if (m_scaleDownTime > 0f)
        {
            Vector3 endScale = m_startScale;
            endScale.z = 0f;

            // Measured from Create: with m_scaleDownTime 1, after 0.25 s a z scale of 6 has shrunk
            // to 4.5.
            float factor = (Time.time - m_startTime) / m_scaleDownTime;

            // Snaps exactly to zero depth and stops updating once the time has run out.
            if (factor >= 1f)
            {
                transform.localScale = endScale;
                enabled = false;
            }
            else
            {
                Vector3 scale = Vector3.Lerp(m_startScale, endScale, factor);
                transform.localScale = scale;

                if (renderer != null)
                {
                    Vector2 textureScale = renderer.material.mainTextureScale;
                    textureScale.x = scale.z;

                    renderer.material.mainTextureScale = textureScale;
                }
            }
        }
        else
        {
            enabled = false;
        }
    }
}
