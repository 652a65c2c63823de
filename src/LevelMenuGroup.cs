using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level menu groups are aggregates that will contain the necessary Menu's
/// for a given level.
/// </summary>
public class LevelMenuGroup : MonoBehaviour {
	/// <summary>
	/// The GUIText element that will contain the level number for this level menu group.
	/// </summary>
	public GUIText number;
	
	/// <summary>
	/// The GUIText element that will contain the level description for this level menu group.
	/// </summary>
	public GUIText description;
	
	/// <summary>
	/// The GUITexture element that will contain the graphic for this level
	/// </summary>
	public GUITexture icon;
	
	/// <summary>
	/// The GUITextureUpdate script that will be used to animate a gui texture.
	/// </summary>
	public GUITextureUpdate iconUpdate;
	
	/// <summary>
	/// The list of buttons that map to levels, the idea is that when you click
	/// on a button the level will fade out and then the level will be
	/// blackened over and "locked".
	/// </summary>
	public List<BrainsssMenu> m_buttons;
	
	/// <summary>
	/// The upgrades button, which will display a menu that allows the user
	/// to purchase upgrades for a level with a certain number of coins or
	/// whatever the heck we decide to use as the currency.
	/// </summary>
	public BrainsssMenu m_upgradesButton;

	/// <summary>
	/// The level gui object to de/activate if the player has 0 stars on the level.
	/// </summary>
	public GameObject zeroStars;
	/// <summary>
	/// The level gui object to de/activate if the player has 1 star on the level.
	/// </summary>
	public GameObject oneStar;
	/// <summary>
	/// The level gui object to de/activate if the player has 2 stars on the level.
	/// </summary>
	public GameObject twoStars;
	/// <summary>
	/// The level gui object to de/activate if the player has 3 stars on the level.
	/// </summary>
	public GameObject threeStars;
	/// <summary>
	/// The level gui object to de/activate if the player has 4 stars (god scroll) on the level.
	/// </summary>
	public GameObject fourStars;
	
	/// <summary>
	/// Assigned in the inspector like the fields above. This class holds references only and has no
	/// behaviour of its own.
	/// </summary>
	public GUITexture m_levelType;
}
