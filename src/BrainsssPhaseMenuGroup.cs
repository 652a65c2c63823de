/*
 * Holds the inspector-set labels, icons and buttons of one phase entry, with no behaviour of its
 * own.
 */
using UnityEngine;

public class BrainsssPhaseMenuGroup : MonoBehaviour 
{
    public GUIText number;
    public GUIText phaseStarsCollected;
    public GUIText phaseStarsTotal;
    public GameObject phaseStarsCollectedIcon;
    public BrainsssMenu button;
    public BrainsssMenu lockedButton;
    public GameObject newPhaseText;
}
