/*
 * A component that holds only a level ID string, set per instance.
 */
using UnityEngine;

public class BrainsssApplicationStarter : MonoBehaviour 
{
	public string m_levelID;
}
