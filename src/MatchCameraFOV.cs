/*
 * Copies the target camera's field of view to this object's camera on each frame that it changes.
 */
using UnityEngine;

public class MatchCameraFOV : MonoBehaviour
{
    public Camera targetCamera;
    private float targetCamFOV;

    public void Update()
    {
        float fov = targetCamera.fov;

        if(fov != targetCamFOV)
        {
            targetCamFOV = fov;
            camera.fov = fov;
        }
    }
}
