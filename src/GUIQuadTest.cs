/*
 * Measures in edit mode, each frame, how many screen pixels this renderer's bounds span through
 * m_camera. It rescales the transform toward the pixel width and height goals and, when snap is
 * ticked, nudges the object so the bounds' minimum corner sits on whole pixels.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIQuadTest : MonoBehaviour
{
    public bool snap;
    public Camera m_camera;
    public float xGoalPos = float.MinValue;
    public float yGoalPos = float.MinValue;
    public float xGoal = -1f;
    public float yGoal = -1f;
    private void Update()
    {
        // The bound corners go from world to viewport to screen space, so their x difference is
        // the width in pixels.
        float minScreenX = m_camera.ViewportToScreenPoint(m_camera.WorldToViewportPoint(renderer.bounds.min)).x;
        float maxScreenX = m_camera.ViewportToScreenPoint(m_camera.WorldToViewportPoint(renderer.bounds.max)).x;

        GlobalDebug.Log(" min: " + minScreenX + " max: " + maxScreenX);

        float currWidth = maxScreenX - minScreenX;

        float minScreenY = m_camera.ViewportToScreenPoint(m_camera.WorldToViewportPoint(renderer.bounds.min)).y;
        float maxScreenY = m_camera.ViewportToScreenPoint(m_camera.WorldToViewportPoint(renderer.bounds.max)).y;

        float currHeight = maxScreenY - minScreenY;

        // A negative goal, such as the default of -1, switches this axis off.
        if (xGoal >= 0f && !Mathf.Approximately(currWidth, xGoal))
        {
            // The scale changes by the ratio of goal to current size: a width of 50 px with a goal
            // of 100 gives 2 and doubles the x scale.
            float conversion = (xGoal) / currWidth;

            Vector3 newScale = transform.localScale;
            newScale.x *= conversion;
            transform.localScale = newScale;
        }
        if (yGoal >= 0f && !Mathf.Approximately(currHeight, yGoal))
        {
            // The vertical pixel size is corrected through the z scale, not the y scale.
            float conversion = (yGoal) / currHeight;

            Vector3 newScale = transform.localScale;
            newScale.z *= conversion;
            transform.localScale = newScale;
        }

        if (snap)
        {
            snap = false;
            // Rounds the corner to the nearest pixel, so 10.4 becomes 10.
            float xPos = Mathf.Round(minScreenX);
            float yPos = Mathf.Round(minScreenY);

            // The object moves by the corner's shift, so a pivot anywhere in the quad stays put
            // relative to it.
            Vector3 newWorldPos = transform.position + m_camera.ScreenToWorldPoint(new Vector3(xPos, yPos, 0.0f)) - m_camera.ScreenToWorldPoint(new Vector3(minScreenX, minScreenY, 0.0f));

            // Only x and y take the new position, and z is kept so the depth stays the same.
            transform.position = new Vector3(newWorldPos.x, newWorldPos.y, transform.position.z);
        }
    }
}
