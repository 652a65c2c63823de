/*
 * Maps the device's physical orientation to one of the two landscape screen orientations, and
 * writes Screen.orientation only when the value would change.
 */
using UnityEngine;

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

            // Flat, portrait and unknown readings keep whichever landscape side is already set.
            // They fall back to LandscapeRight only when the screen is in neither landscape
            // orientation.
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
