/*
 * Starts its clip through BrainsssApplication.PlayMusic every time the object is enabled.
 */
using UnityEngine;

public class BrainsssPlayMusic : MonoBehaviour 
{
        public AudioClip music;
        public bool m_force;
	void OnEnable () 
        {
            BrainsssApplication.PlayMusic(music, m_force);
	}
}
