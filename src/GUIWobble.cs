/*
 * Gives a GUI element or object a decaying sine wobble, and only in play mode. After a fixed plus
 * random delay it switches on the chosen components. Each frame it then stretches the GUITexture
 * pixel inset, or else the local scale, with x and y in opposite phase, and it can also swing the
 * position about a center object and swing the z rotation. Amplitudes shrink and scales ease
 * toward end values until the lifetime ends. Start caches the base pose that every frame scales
 * from, and DoReset rewinds the running values on start, on disable and when m_reset is ticked.
 */
using UnityEngine;

// used to drive GUI wobble
[AddComponentMenu("GUI/Wobble")]
[ExecuteInEditMode]
[System.Serializable]
public class GUIWobble : MonoBehaviour
{
	/// <summary>
	/// Ticking this in the Inspector makes the next play-mode Update reset the animation and clear
	/// the flag, skipping the wobble for that frame.
	/// </summary>
	public bool m_reset = false;
	
	public bool m_activateGUITexture = false;
	public bool m_deactivateGUITexture = false;
	public bool m_activateGUIText = false;
	public bool m_deactivateGUIText = false;
	public bool m_activateRenderer = false;
	public bool m_activateAudioSource = false;
	public bool m_activateAudioClipPickerPlayer = false;
	/// <summary>
	/// Seconds of animated age before the wobble stops; zero or less means it never stops.
	/// </summary>
	public float m_lifetime = 1.0f;
	public float m_delay = 0.0f;
	public float m_randomDelay = 0.0f;
	public float m_xStartScale = 1.0f;
	public float m_yStartScale = 1.0f;
	public float m_xEndScale = 1.0f;
	public float m_xScaleDecay = 1.0f;
	public float m_yEndScale = 1.0f;
	public float m_yScaleDecay = 1.0f;
	public float m_speed = 10.0f;
	public float m_yFactor = 1.0f;
	public float m_xFactor = 1.0f;
	public float m_factorDecay = 0.9f;
	public float m_startPhase = 0.75f;
	public float m_zRotation = 0.0f;
	public float m_rotationRandom = 0.0f;
	public float m_zRotationSpeed = 10.0f;
	public float m_zRotationDecay = 0.0f;
	
	public bool m_useZforYScale = false;
	
	public bool m_userCenter = false;
	public GameObject m_centerTarget = null;
	
    // Since values will be modified during update a copy of the baked values is cached out
    [HideInInspector][SerializeField]
	private Rect m_baseInset = new Rect();

	[HideInInspector][SerializeField]
    private Vector3 m_baseScale = new Vector3();
	
	private Vector3 m_basePos = new Vector3();
	
	private float m_age = 0.0f;
	private float m_delayAge = 0.0f;
	
	private float m_yRealFactor = 1.0f;
	private float m_xRealFactor = 1.0f;
	private float m_xRealScale = 1.0f;
	private float m_yRealScale = 1.0f;
	private float m_zRealRotation = 0.0f;
	private float m_offset = 0.0f;
	private float m_zRotationBase = 0.0f;
	/// <summary>
	/// Upper bound on one frame's step, about a thirtieth of a second, so a long frame cannot jump
	/// the delay, age or decay far ahead.
	/// </summary>
	private static float s_maxStep = 0.03333f;
	private bool m_hasStarted = false;
	
	private GUITexture m_guiTexture;
	private float m_actualRandomDelay = 0.0f;
	private bool m_complete = false;
	
	// Use this for initialization
	void Start()
	{
	    // The base values are captured before DoReset, so every later frame scales from the pose
	    // the object had at start.
	    if(guiTexture != null)
	    {
	        m_guiTexture = guiTexture;
	        m_baseInset = m_guiTexture.pixelInset;
	    }
	    
		m_baseScale = transform.localScale;
		m_basePos = transform.localPosition;
	
		DoReset();
	}
	
	void OnDisable()
	{
		DoReset();
	}

	private void DoReset()
	{
		m_complete = false;
		
	    m_xRealScale = m_xStartScale;
	    m_yRealScale = m_yStartScale;
		m_yRealFactor = m_yFactor;
		m_xRealFactor = m_xFactor;
		m_zRealRotation = m_zRotation;
		// The phase is a fraction of one cycle: 0.75 gives 1.5π, so at age zero the x sine starts
		// at its low of -1 and the y sine at its high of 1.
		m_offset = (m_startPhase % 1.0f) * 2.0f * Mathf.PI;
		
		if(m_activateGUITexture && m_guiTexture != null && m_guiTexture.enabled)
		{
		    m_guiTexture.enabled = false;
		}
		
		if(m_activateGUIText && guiText != null && guiText.enabled)
		{
		    guiText.enabled = false;
		}
		
		if(m_activateRenderer && renderer != null && renderer.enabled)
			renderer.enabled = false;
	
		if(m_activateAudioSource && audio != null && audio.enabled)
			audio.enabled = false;
	
		if(m_activateAudioClipPickerPlayer)
		{
			AudioClipPickerPlayer player = GetComponent<AudioClipPickerPlayer>();
			if(player != null)
				player.enabled = false;
		}
	
		// The rotation swings around whatever z angle the object has at reset.
		m_zRotationBase = transform.localRotation.eulerAngles.z;
		
	    m_delayAge = 0.0f;
	    m_age = 0.0f;
		m_actualRandomDelay = Random.Range(0.0f, m_randomDelay);
	}
	

	private void ApplyAge(float p_age)
	{
        float step = Mathf.Min(s_maxStep, Time.smoothDeltaTime);
		float xSin = Mathf.Sin((p_age * m_speed) + m_offset);
		// Adding π puts y in opposite phase to x, so while the width grows by some share the
		// height shrinks by the same share.
		float ySin = Mathf.Sin(p_age * m_speed + Mathf.PI + m_offset);
		
		if(m_guiTexture != null)
		{
	        Rect inset = m_baseInset;
	        inset.width += inset.width * m_xRealFactor * xSin;
	        inset.width *= m_xRealScale;
	        // The inset x is scaled along with the width, which keeps a centered inset centered: x
	        // -50 and width 100, with factor 1 and sine 0.5, become x -75 and width 150.
	        inset.x += inset.x * m_xRealFactor * xSin;
	        inset.x *= m_xRealScale;
	
	        inset.height += inset.height * m_yRealFactor * ySin;
	        inset.height *= m_yRealScale;
	        inset.y += inset.y * m_yRealFactor * ySin;
	        inset.y *= m_yRealScale;
	        m_guiTexture.pixelInset = inset;
		}
		else
		{
	        Vector3 scale = m_baseScale;
	        scale.x += scale.x * m_xRealFactor * xSin;
	        scale.x *= m_xRealScale;
			
			if(!m_useZforYScale)
			{
		        scale.y += scale.y * m_yRealFactor * ySin;
		        scale.y *= m_yRealScale;
			}
			else
			{
		        scale.z += scale.z * m_yRealFactor * ySin;
		        scale.z *= m_yRealScale;
			}
			
	        transform.localScale = scale;
		}
		
		if(m_userCenter && m_centerTarget != null)
		{
			Vector3 targetPos = m_centerTarget.transform.localPosition;
			Vector3 pos = m_basePos;
			
			// The offset from the target grows and shrinks with the same swing, so the object
			// moves out from the target and back toward it.
			Vector3 delta = pos - targetPos;
	
	        delta.x += delta.x * m_xRealFactor * xSin;
	        delta.x *= m_xRealScale;
	
	        delta.y += delta.y * m_yRealFactor * ySin;
	        delta.y *= m_yRealScale;

			pos = targetPos + delta;
	        transform.localPosition = pos;
		}
		
        // Amplitudes fall by a fixed amount per call and stop at zero: with decay 0.9 and the
        // capped step of 0.03333, a factor of 1 reaches zero after 34 calls.
        m_xRealFactor -= step * m_factorDecay;
        m_xRealFactor = Mathf.Max(0.0f, m_xRealFactor);
        m_yRealFactor -= step * m_factorDecay;
        m_yRealFactor = Mathf.Max(0.0f, m_yRealFactor);
        // Each call closes the fraction step times decay of the remaining gap, so the scale
        // approaches the end value without passing it while that fraction stays at or below 1.
        m_xRealScale = Mathf.Lerp(m_xRealScale, m_xEndScale, step * m_xScaleDecay);
        m_yRealScale = Mathf.Lerp(m_yRealScale, m_yEndScale, step * m_yScaleDecay);
		
		if(m_zRotation > 0.0f)
		{
			float zRotSin = Mathf.Sin((p_age * m_zRotationSpeed) + m_offset);
			Vector3 rot = transform.localRotation.eulerAngles;
			rot.z = m_zRotationBase + (zRotSin * (m_zRealRotation + Random.Range(0.0f, m_rotationRandom)));
			
			transform.localRotation = Quaternion.Euler(rot);
			
	        m_zRealRotation -= step * m_zRotationDecay;
	        m_zRealRotation = Mathf.Max(0.0f, m_zRealRotation);
		}
	}
		
    void Update()
	{
		if(!Application.isPlaying)
			return;
		
		if(m_reset)
		{
			DoReset();
			m_hasStarted = false;
			m_reset = false;
			return;
		}
			
		if (m_complete)
		{
			return;
		}
		
        m_delayAge += Mathf.Min(s_maxStep, Time.smoothDeltaTime);
		
		if(m_delayAge < m_delay + m_actualRandomDelay)
			return;

        m_age += Mathf.Min(s_maxStep, Time.smoothDeltaTime);
	
        if(m_hasStarted == false)
        {
            m_hasStarted = true;
        }

        // The lifetime check comes before activation; a finished element only deactivates its
        // GUITexture and GUIText, if asked to, and then ignores frames until the next reset.
        if(m_lifetime > 0.0f && m_lifetime < m_age)
		{
			// Ensures m_age == m_lifetime
			ApplyAge(m_lifetime);
			
			if(m_deactivateGUITexture && m_guiTexture != null && m_guiTexture.enabled)
			    m_guiTexture.enabled = false;
			
			if(m_deactivateGUIText && guiText != null && guiText.enabled)
			    guiText.enabled = false;

			m_complete = true;
			
            return;
		}
		
		// Each component is switched on only while it is off, so the audio source plays once per
		// activation rather than every frame.
		if(m_activateGUITexture && m_guiTexture != null && !m_guiTexture.enabled)
		{
			m_guiTexture.enabled = true;
		}
		
		if(m_activateGUIText && guiText != null && !guiText.enabled)
		{
			guiText.enabled = true;
		}
		
		if(m_activateRenderer && renderer != null && !renderer.enabled)
			renderer.enabled = true;
	
		if(m_activateAudioSource && audio != null && !audio.enabled)
		{
			audio.enabled = true;
			audio.Play();
		}
		
		if(m_activateAudioClipPickerPlayer)
		{
			AudioClipPickerPlayer player = GetComponent<AudioClipPickerPlayer>();
			if(player != null)
				player.enabled = true;
		}


		ApplyAge(m_age);
	}
}
