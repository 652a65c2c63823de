/*
 * Flags a shake when acceleration strays far from its low-pass average; ProcessShakeDetected
 * returns true once per detection and clears the flag.
 */
using UnityEngine;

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
		// The defaults give 1/60 per update, so the average moves about 1.7% of the way to each
		// new reading.
		lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
		// Squared to match sqrMagnitude in Update, so the default of 2 becomes 4.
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
