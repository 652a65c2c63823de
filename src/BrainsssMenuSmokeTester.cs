/*
 * Holds configuration and recorded data for a menu smoke test: recording and playback switches,
 * playback speed and delay, a white texture, and a serializable list of Step entries. Each Step
 * stores a touch position, delay and phase, level success and failure flags, and a parameter
 * string.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BrainsssMenuSmokeTester : MonoBehaviour
{
    public static BrainsssMenuSmokeTester _instance;

    public string m_prefix = string.Empty;
    public bool m_recording = false;
    public bool m_playback = false;
    public float m_playbackSpeed = 1.0f;
    public float m_playbackDelay = 0.0f;
    public List<Step> m_steps = null;
    public bool m_processRecording = false;
    public Texture m_whiteTexture = null;
    private float m_logStartTime = 0.0f;
    private float m_startRecordTime = -1.0f;
    private string m_recordString = string.Empty;
    public bool m_saveRecording = false;

    private static string s_basePath = @"/ExternalResources/SmokeTests/";

    private static Vector3 s_lastRecordedPos;
    private static TouchPhase s_lastRecordedPhase;
    private static float s_lastRecordedTime;

    [System.Serializable]
    public class Step
    {
        public Vector3 m_position;
        public float m_delay;
        public TouchPhase m_phase;

        public bool m_levelSuccess;
        public bool m_levelFailure;

        public string m_params;
    }
}
