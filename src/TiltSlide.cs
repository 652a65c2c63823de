/*
 * Spring-damper slide of the local position, driven by changes in the accelerometer reading rather
 * than its absolute value. Each frame the scaled change since the last frame is added to two
 * forces, along with a pull back toward the start position that grows with distance. The object
 * then moves part of the way toward position plus force, the result is clamped, and the forces
 * decay.
 */
using UnityEngine;


public class TiltSlide : MonoBehaviour
{
    Vector3 lastAcc = Vector3.one;
    float xForce = 0;
    float yForce = 0;



    Vector3 basePos;
    public float yMax = float.MaxValue;
    public float yMin = float.MinValue;

    public float m_xMax = float.MaxValue;
    public float m_xMin = float.MinValue;


    public float scale = 1.0f;
    public float returnScale = 1.0f;
    // Damping // Amortization
    public float decay = 0.9f;

    float lastUpdate = 0;

    void Start()
    {
	   basePos = transform.localPosition;
	   lastAcc = Input.acceleration;
    }
    /// <summary>
    /// Re-reading the sensor on enable keeps tilt that happened while disabled from arriving as one
    /// large jump.
    /// </summary>
    void OnEnable() { lastAcc = Input.acceleration; }

    void UpdateForce()
    {
	   Vector3 acc = Input.acceleration;
	   acc.x = Mathf.Clamp(acc.x, -1, 1);
	   acc.y = Mathf.Clamp(acc.y, -1, 1);

	   Vector3 accDiff = (acc - lastAcc) * scale;

	   xForce += -accDiff.y;
	   yForce += accDiff.x;
	   lastAcc = acc;
    }



    void Update()
    {
	   UpdateForce();


	   Vector3 pos = transform.localPosition;
	   float xReturn = (pos.x - basePos.x) * returnScale;
	   float yReturn = (pos.y - basePos.y) * returnScale;
	   xForce += -xReturn;
	   yForce += -yReturn;


	   // Lerp with t equal to deltaTime moves by deltaTime times the force; a force of 3 over a
	   // 0.02 s frame moves 0.06.
	   float newX = Mathf.Lerp(pos.x, (pos.x + xForce), Time.deltaTime);
	   float newY = Mathf.Lerp(pos.y, (pos.y + yForce), Time.deltaTime);


        // The MinValue and MaxValue defaults act as "no limit" and skip the clamp.
        if (yMin != float.MinValue) { newY = Mathf.Max(newY, yMin); }
        if (yMax != float.MaxValue) { newY = Mathf.Min(newY, yMax); }

        if (m_xMax != float.MaxValue) { newX = Mathf.Min(newX, m_xMax); }
        if (m_xMin != float.MinValue) { newX = Mathf.Max(newX, m_xMin); }

	   transform.localPosition = new Vector3(newX, newY, pos.z);

	   // Decay is applied once per frame, so the damping depends on frame rate.
	   xForce *= decay;
	   yForce *= decay;
    }
}
