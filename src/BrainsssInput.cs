/*
 * Turns touch input into BrainsssTouch records of a position and a TouchPhase, with the static
 * GetTouch and TouchCount passing through to Unity's Input.
 */
using UnityEngine;

public static class BrainsssInput
{
    public class BrainsssTouch
    {
        public Vector3 m_position;
        public TouchPhase m_phase;

        public BrainsssTouch(Vector3 p_position, TouchPhase p_phase)
        {
            m_position = p_position;
            m_phase = p_phase;
        }

        public BrainsssTouch(Vector2 p_position, TouchPhase p_phase)
        {
            m_position = new Vector3(p_position.x, p_position.y, 0.0f);
            m_phase = p_phase;
        }

        /// <summary>
        /// Maps mouse-style flags to a phase: up wins over down when both are set (Ended), a held
        /// button with neither gives Stationary, and no flag at all leaves the default,
        /// TouchPhase.Began.
        /// </summary>
        public BrainsssTouch( Vector3 p_position, bool p_down, bool p_button, bool p_up )
        {
            m_position = p_position;
            if ( p_down )   m_phase = TouchPhase.Began;
            if ( p_up )     m_phase = TouchPhase.Ended;
            if ( p_button && !p_down && !p_up )  m_phase = TouchPhase.Stationary;
        }

        public BrainsssTouch(Touch p_touch) : this(p_touch.position, p_touch.phase)
        {
        }

        public static BrainsssTouch GetTouch(int p_index)
        {
            return new BrainsssTouch(Input.GetTouch(p_index));
        }
    }

    public static BrainsssTouch GetTouch(int p_index)
    {
        return BrainsssTouch.GetTouch(p_index);
    }

    public static int TouchCount
    {
        get
        {
            return Input.touchCount;
        }
    }
}
