/*
 * Each frame, copies the live particles into a fixed buffer and mirrors each buffer slot onto a
 * GUITexture object. These objects are created on demand under one shared parent. A slot is given
 * a random texture and inset pair when it is first created, then follows its particle's position,
 * with size and alpha read from keyframes over the particle's age. Slots past the live count are
 * hidden. m_textures, m_pixelInsets and m_colors are read with the same index, so the last two
 * need at least as many entries as m_textures.
 */
using UnityEngine;
using System.Collections.Generic;


// links a particle system with a list of gui textures, allowing the use of GuiTexture
// atlasing while retaining a particle system
// additionally scales flaoting point values between 0-1 for any sinlge keyed float.
// scale values are used to resize (or adjust alpha) based on 0-1 time of the particle's life
public class GUITextureParticleLinker : MonoBehaviour
{
    /// <summary>
    /// A time and value pair on a curve over normalised particle age.
    /// </summary>
    [System.Serializable]
        public class ScaleKey
    {
        public float m_time;
        public float m_value;
        public ScaleKey (float p_time, float p_value) { m_time = p_time; m_value = p_value; }

    }

    /// <summary>
    /// Sizes the particle buffer, so GetParticles returns at most this many particles.
    /// </summary>
    public int m_maxParticles = 1000;
    public ParticleSystem m_particleSystem;
    public GUITexture m_texureSource;
    public List<Texture> m_textures;
    public List<Rect> m_pixelInsets;
    public List<Color> m_colors;

    public float m_sizeScale;

    public bool m_playing;
    /// <summary>
    /// A static parent shared by every linker and created by the first Awake that finds it missing.
    /// </summary>
    private static GameObject s_GUIParticleGroup;
    private GUITexture[] m_GUIParticles;
    private ParticleSystem.Particle[] m_particles;
    /// <summary>
    /// Records which texture, inset and colour entry each slot was given when it was created.
    /// </summary>
    private int[] m_textureIndicies;

    public List<ScaleKey> m_scaleKeys;
    public bool m_reverseScaleKeys;

    public List<ScaleKey> m_alphaKeys;
    public bool m_reverseAlphaKeys;


    /// <summary>
    /// The arrays are sized once here, so changing m_maxParticles afterwards has no effect.
    /// </summary>
    private void Awake()
    {
        m_GUIParticles = new GUITexture[m_maxParticles];
        m_particles = new ParticleSystem.Particle[m_maxParticles];
        m_textureIndicies = new int[m_maxParticles];

        if (s_GUIParticleGroup == null)
            s_GUIParticleGroup = new GameObject("_particles_");
    }

    private void OnDisable()
    {
        if (m_GUIParticles == null)
            return;
    }

    /// <summary>
    /// Reads the key curve at p_factor. Before the first key it returns that key's value, after the
    /// last key the last value, and between two keys a SmoothStep of their values. Keys must be in
    /// ascending time. For keys (0,1) and (1,0) at 0.5, the result is SmoothStep(1,0,0.5) = 0.5.
    /// </summary>
    private static float GetScale(float p_factor, List<ScaleKey> p_keys, bool p_reverse)
    {
        if (p_keys == null || p_keys.Count == 0)
            return 1f;

        int prevIndex = 0;

        // Works on a copy so that reversing leaves the stored keys alone.
        List<ScaleKey> keys = new List<ScaleKey>(p_keys);

        if (p_reverse)
        {
            keys.Reverse();
            for (int i = 0; i < keys.Count; i++)
            {
                // Reversing mirrors the times to 1 - t, so the curve plays backwards over the
                // particle's life.
                keys[i] = new ScaleKey(1f - keys[i].m_time, keys[i].m_value);
            }

        }

        foreach (ScaleKey key in keys)
        {
            // Returns the key's value once the factor is before this key or there is no following
            // key.
            if (key.m_time > p_factor || prevIndex + 1 >= keys.Count)
            {
                return key.m_value;
            }

            
            if (keys[prevIndex + 1].m_time > p_factor)
            {
                float factor = p_factor - key.m_time;
                float length = keys[prevIndex + 1].m_time - key.m_time;
                return Mathf.SmoothStep(key.m_value, keys[prevIndex + 1].m_value, factor / length);
            }

            prevIndex++;
        }

        return 1f;
    }

    private void Update()
    {
        if (m_particleSystem == null)
            return;

        // Emission follows whether the source texture's object is active.
        if (!m_texureSource.gameObject.active)
        {
            m_particleSystem.enableEmission = false;
        }
        else if (!m_particleSystem.enableEmission)
        {
            m_particleSystem.enableEmission = true;
        }

        m_playing = m_particleSystem.enableEmission;

        // Particles contain array of a struct.
        var particleCount = m_particleSystem.GetParticles(m_particles);

        Vector3 parentPos = m_particleSystem.transform.position;

        for (int i = 0; i < particleCount; ++i)
        {
            // caching the struct to keep getting errors!
            var particle = m_particles[i];

            GlobalDebug.DrawLine(parentPos, particle.position, new Color(1f, 0f, 0f, 0.25f));

            // The texture choice is made only when a slot is created, so a later particle in the
            // same slot keeps that texture.
            if (m_GUIParticles[i] == null)
            {
                // select a random index
                int index = UnityEngine.Random.Range(0, m_textures.Count);

                GameObject go = new GameObject("p_" + i);
                // Sharing the layer lets the camera that draws this object draw the particles too.
                go.transform.parent = s_GUIParticleGroup.transform;
                go.layer = gameObject.layer;
                m_GUIParticles[i] = go.AddComponent<GUITexture>();

                m_GUIParticles[i].texture = m_textures[index];
                m_GUIParticles[i].pixelInset = m_pixelInsets[index];
                m_GUIParticles[i].transform.localScale = m_texureSource.gameObject.transform.localScale;

                m_textureIndicies[i] = index;
            }

            // The particle's age as a fraction: with a start lifetime of 2 and 0.5 remaining, the
            // factor is 0.75.
            float factor = 1f - (particle.lifetime / particle.startLifetime);

            float scale = GetScale(factor, m_scaleKeys, m_reverseScaleKeys);
            float alpha = GetScale(factor, m_alphaKeys, m_reverseAlphaKeys);

            // Starts from the base inset each frame so the scaling does not build up over frames.
            Rect pixelInsets = m_pixelInsets[m_textureIndicies[i]];

            Color color = m_colors[m_textureIndicies[i]];
            color.a *= alpha;

            // Scaling the offset along with the size keeps the quad around the same anchor: an
            // inset of (-16,-16,32,32) at 0.5 becomes (-8,-8,16,16).
            pixelInsets.width *= scale;
            pixelInsets.height *= scale;
            pixelInsets.x *= scale;
            pixelInsets.y *= scale;

            m_GUIParticles[i].color = color;

            // adjusted pixelinstes with scale
            m_GUIParticles[i].pixelInset = pixelInsets;

            Vector3 pos = particle.position;

            // Entries whose lifetime has run out are hidden.
            if (particle.lifetime <= 0f)
            {
                m_GUIParticles[i].enabled = false;
            }
            else
            {
                m_GUIParticles[i].enabled = true;
            }

            // set an adjusted ui position
            m_GUIParticles[i].transform.position = pos;
        }

        // Slots beyond the live count are hidden but kept for reuse, not destroyed.
        for (int i = particleCount; i < m_GUIParticles.Length; i++)
        {
            if (m_GUIParticles[i] == null)
                continue;

            m_GUIParticles[i].enabled = false;
        }
    }
}
