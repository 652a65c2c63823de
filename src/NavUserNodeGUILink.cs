/*
 * Serializable data for a link between two user node GUIs: endpoints, Bezier handles and their
 * positions, distances, smoothing settings and smoothed steps, with no logic of its own. Only
 * m_smooth, m_disconnect and m_smoothFactor show in the Inspector; the rest is hidden but still
 * serialized.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NavUserNodeGUILink
{
    [SerializeField, HideInInspector]
    public string m_name;
    public bool m_smooth;
    public bool m_disconnect;
    [HideInInspector, SerializeField]
    public float m_disance;
    [HideInInspector, SerializeField]
    public List<float> m_stepDistances;
    [SerializeField, HideInInspector]
    public Bezier m_smoothCurve;

    [SerializeField, HideInInspector]
    public NavUserNodeGUI m_startGUI;
    [HideInInspector, SerializeField]
    public NavUserNodeGUI m_endGUI;

    [HideInInspector, SerializeField]
    public BezierHandleGUI m_startHandle;
    [SerializeField, HideInInspector]
    public BezierHandleGUI m_endHandle;

    [HideInInspector, SerializeField]
    public Vector3 m_startPos;
    [HideInInspector, SerializeField]
    public Vector3 m_endPos;

    [SerializeField, HideInInspector]
    public Vector3 m_startHandlePos;
    [SerializeField, HideInInspector]
    public Vector3 m_endHandlePos;
    [SerializeField, HideInInspector]
    public bool m_canSmooth;
    public float m_smoothFactor = .9f;
    [SerializeField, HideInInspector]
    public List<Vector3> m_smoothSteps;
}
