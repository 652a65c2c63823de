/*
 * Fills a four-slot upgrade menu for one level. DoSetup clears every slot, then passes the level's
 * powerups, in list order, to SetSlot1 through SetSlot4, so a fifth or later powerup is never
 * shown. SetSlot asks LevelUpgradeManager whether each powerup is unlocked. An unlocked powerup
 * becomes a toggle button with an on/off marker, and a locked one becomes a buy button showing the
 * level's cost. Both kinds of button carry the level UID and the powerup UID, joined by a
 * semicolon, as their parameters.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable so that each slot's widgets can be assigned together as one group in the inspector.
/// </summary>
[System.Serializable]
public class LevelUpgradeGroup
{
	public GUITexture m_background_slot;
	public BrainsssMenu m_button_slot;
	public GUIText m_text_slot;
	public GUITexture m_icon_slot;
	public GUITexture m_active_slot;
	public GUITexture m_buy_slot;
	public GUIText m_cost_slot;	
};

public class LevelUpgradesMenu : MonoBehaviour
{
	public BrainsssMenu m_backButton;
	public Texture m_button_unlocked;
	public Texture m_button_locked;
	public Material m_text_unlocked;
	public Material m_text_locked;
	public Texture m_active;
	public Texture m_inactive;
	public GUIText m_title;
	
	public GUIText m_BB_balance_amount;

	public LevelUpgradeGroup m_slot1;
	public LevelUpgradeGroup m_slot2;
	public LevelUpgradeGroup m_slot3;
	public LevelUpgradeGroup m_slot4;

	// We end up getting our stuff set up after our awake 
	// function is called
	public void DoSetup(LevelDef p_levelDef)
	{
		m_title.text = StringDef.GetString("upgradesGUI.title")+ " " + p_levelDef.GetLevelNumberString();

		List<LevelPowerupDef> allPowerups = p_levelDef.Powerups;

		// Clearing first matters because SetSlot only sets the widgets of its own branch. An
		// unlocked slot never hides the buy marker or cost, and a locked slot never hides the icon
		// or active marker left over from a previous level.
		Clear();

		// Slots past the powerup count stay cleared; with three powerups, slot 4 remains hidden.
		if (allPowerups != null && allPowerups.Count > 0)
		{
			SetSlot1(p_levelDef, allPowerups[0]);

			if (allPowerups.Count > 1)
			{
				SetSlot2(p_levelDef, allPowerups[1]);
			}

			if (allPowerups.Count > 2)
			{
				SetSlot3(p_levelDef, allPowerups[2]);
			}

			if (allPowerups.Count > 3)
			{
				SetSlot4(p_levelDef, allPowerups[3]);
			}
		}
		
		m_BB_balance_amount.text = BrainsssUserStats.TotalBrainsssBucks+" BB";
	}
	
	public void Clear()
	{
		ClearSlot1();
		ClearSlot2();
		ClearSlot3();
		ClearSlot4();
	}
	
	/// <summary>
	/// Returns a slot to its hidden, locked look and sets its button option to NONE with empty
	/// parameters, so a hidden button carries no action.
	/// </summary>
	public void ClearSlot(LevelUpgradeGroup p_upgradeGroup)
	{
		p_upgradeGroup.m_background_slot.enabled = false;
		p_upgradeGroup.m_background_slot.texture = m_button_locked;
		p_upgradeGroup.m_button_slot.gameObject.active = false;
		p_upgradeGroup.m_icon_slot.enabled = false;
		p_upgradeGroup.m_active_slot.enabled = false;
		p_upgradeGroup.m_text_slot.text = string.Empty;
		p_upgradeGroup.m_text_slot.material = m_text_locked;
		
		p_upgradeGroup.m_button_slot.parameters = string.Empty;
		p_upgradeGroup.m_buy_slot.enabled = false;
		p_upgradeGroup.m_cost_slot.text = string.Empty;
		p_upgradeGroup.m_button_slot.m_menuOption = BrainsssMenuItem.NONE;
	}

	public void SetSlot(LevelDef m_levelDef, LevelPowerupDef m_levelPowerupDef, LevelUpgradeGroup m_upgradeGroup)
	{
		bool isUnlocked = LevelUpgradeManager.GetLevelUpgradeUnlocked(m_levelDef,m_levelPowerupDef);
		bool isActive = false;
		// The active status is only looked up for unlocked powerups; for locked ones it stays
		// false and is not used.
		if(isUnlocked)
		{
			isActive = LevelUpgradeManager.GetLevelUpgradeStatus(m_levelDef,m_levelPowerupDef);
		}
		
		m_upgradeGroup.m_text_slot.text = m_levelPowerupDef.Description;
		m_upgradeGroup.m_background_slot.enabled = true;
		m_upgradeGroup.m_button_slot.gameObject.active = true;
		
		
		if(isUnlocked)
		{
			// unlocked
			m_upgradeGroup.m_text_slot.material = m_text_unlocked;
			m_upgradeGroup.m_background_slot.texture = m_button_unlocked;
			if(isActive) {
				m_upgradeGroup.m_active_slot.texture = m_active;
			} else {
				m_upgradeGroup.m_active_slot.texture = m_inactive;
			}
			m_upgradeGroup.m_active_slot.enabled = true;
			m_upgradeGroup.m_button_slot.m_menuOption = BrainsssMenuItem.TOGGLE_LEVEL_UPGRADE;
			m_upgradeGroup.m_button_slot.parameters = m_levelDef.UID+";"+m_levelPowerupDef.UID;
			m_upgradeGroup.m_icon_slot.texture = PrefabLoader.Get<Texture>(m_levelPowerupDef.Icon);
			m_upgradeGroup.m_icon_slot.enabled = true;
			
		} else {
			// locked can buy
			m_upgradeGroup.m_buy_slot.enabled = true;
			m_upgradeGroup.m_button_slot.m_menuOption = BrainsssMenuItem.BUY_LEVEL_UPGRADE;
			m_upgradeGroup.m_button_slot.parameters = m_levelDef.UID+";"+m_levelPowerupDef.UID;
			// GetPowerupCost finds the powerup by UID in the level's list and returns the cost at
			// the same index, or 0 when it is absent, which shows as "0 BB".
			m_upgradeGroup.m_cost_slot.text = m_levelDef.GetPowerupCost(m_levelPowerupDef)+" BB";
		}
	}

	public void ClearSlot1()
	{
		ClearSlot(m_slot1);
	}

	public void ClearSlot2()
	{
		ClearSlot(m_slot2);
	}

	public void ClearSlot3()
	{
		ClearSlot(m_slot3);
	}

	public void ClearSlot4()
	{
		ClearSlot(m_slot4);
	}
	
	public void SetSlot1(LevelDef p_levelDef, LevelPowerupDef p_levelPowerupDef)
	{
		SetSlot(p_levelDef, p_levelPowerupDef, m_slot1);
	}
	
	public void SetSlot2(LevelDef p_levelDef, LevelPowerupDef p_levelPowerupDef)
	{
		SetSlot(p_levelDef, p_levelPowerupDef, m_slot2);
	}

	public void SetSlot3(LevelDef p_levelDef, LevelPowerupDef p_levelPowerupDef)
	{
		SetSlot(p_levelDef, p_levelPowerupDef, m_slot3);
	}
	
	public void SetSlot4(LevelDef p_levelDef, LevelPowerupDef p_levelPowerupDef)
	{
		SetSlot(p_levelDef, p_levelPowerupDef, m_slot4);
	}
}
