using System;
using UnityEngine;
using MitaRa.IO;

/// <summary>
/// Registry entry naming an object and, optionally, a component to fetch from it by type name.
/// </summary>
[Serializable]
public class RegObject
{
    public string m_name;
    public UnityEngine.Object m_object;
    public string m_collectComponent;
    public UnityEngine.Object m_component;
    public string m_objectType;
    public bool m_componentFailed;

    /// <summary>
    /// An empty name counts as invalid, as does a missing object.
    /// </summary>
    public bool Invalid
    {
        get
        {
            return this == null || m_object == null || m_name == string.Empty;
        }
    }

    public void Update()
    {
        if ( Invalid )
            return;

        if ( m_object != null )
            m_objectType = m_object.GetType().ToString();

        // An empty component name clears any earlier lookup result and failure flag.
        if ( m_collectComponent == string.Empty )
        {
            m_component = null;
            m_componentFailed = false;
            return;
        }

        // The cast requires m_object to be a GameObject; any other Object type throws here.
        UnityEngine.Object newComponent = ((GameObject)m_object).GetComponent( m_collectComponent );
        if ( newComponent != null )
        {
            m_component = newComponent;
            m_componentFailed = false;
        }
        else
        {
            GlobalDebug.LogError( "[ObjReg] Component \"" + m_collectComponent + "\" doesn't exist on \"" + m_object.name + "\"!" );
            m_componentFailed = true;
        }
    }

    public bool m_remove;
}

#region ScatterPoint Class
public class ScatterPoint
{
}
#endregion

/// <summary>
/// Holds the screen in landscape: it follows the device into either landscape side, and for any
/// other pose keeps the current landscape side or falls back to LandscapeRight.
/// </summary>
public static class ScreenOrientationManager
{
    public static void UpdateOrientation()
    {
        switch (Input.deviceOrientation)
        {
            case DeviceOrientation.LandscapeLeft:
                if (Screen.orientation != ScreenOrientation.LandscapeLeft)
                {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                }
                break;

            case DeviceOrientation.LandscapeRight:
                if (Screen.orientation != ScreenOrientation.LandscapeRight)
                {
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                }
                break;

            case DeviceOrientation.FaceUp:
            case DeviceOrientation.FaceDown:
            	default:
                if (Screen.orientation != ScreenOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeRight)
                {
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                }
                break;
        }
    }
}

/// <summary>
/// Destroys its GameObject once the particle system, counting its children, has played and is no
/// longer alive. A system that never starts playing is never destroyed.
/// </summary>
public class SelfDestructParticleSystem : MonoBehaviour
{
	private bool m_hasPlayed = false;

	void LateUpdate()
	{
		if (m_hasPlayed)
		{
			if(m_hasPlayed && !particleSystem.IsAlive(true))
			{
				Destroy( base.gameObject);
			}
		}
		else
		{
			if (particleSystem.isPlaying)
			{
				m_hasPlayed = true;
			}
		}
	}
}

/// <summary>
/// Detects shakes by comparing raw acceleration against a low-pass average.
/// </summary>
public class ShakeCheck : MonoBehaviour 
{
	private float lowPassFilterFactor;
	private Vector3 lowPassValue = Vector3.zero;
	private Vector3 acceleration;
	private Vector3 deltaAcceleration;

	private bool m_shakeDetected = false;

	public float accelerometerUpdateInterval = 1.0f / 60.0f;
	public float lowPassKernelWidthInSeconds = 1.0f;
	public float shakeDetectionThreshold = 2.0f;

	/// <summary>
	/// Reports a pending shake at most once; reading the flag also clears it.
	/// </summary>
	public bool ProcessShakeDetected()
	{
		if (m_shakeDetected)
		{
			m_shakeDetected = false;
			return true;
		}
		else
		{
			return false;
		}
	}

	void Start()
	{
		// With the defaults, the factor is 1/60 divided by 1, so each frame moves the average
		// about 1.7% of the way toward the new reading.
		lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
		// Squared here so Update can compare against sqrMagnitude. It must run only once, since a
		// second squaring would change the threshold.
		shakeDetectionThreshold *= shakeDetectionThreshold;
		lowPassValue = Input.acceleration;
	}
	void Update ()
	{
		acceleration = Input.acceleration;
		lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
		deltaAcceleration = acceleration - lowPassValue;

		if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
		{
			m_shakeDetected = true;
		}
	}
}
