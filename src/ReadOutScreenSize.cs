/*
 * Stores text such as "1920x1080" from the current screen width and height, refreshed every frame.
 */
using UnityEngine;

public class ReadOutScreenSize : MonoBehaviour 
{
	public string m_readout;

	void Update () 
	{
		m_readout = "" + Screen.width + "x" + Screen.height;
	}
}
