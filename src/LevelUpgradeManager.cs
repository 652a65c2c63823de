/*
 * Reads and writes per-level powerup state kept in BrainsssUserStats and turns active powerups
 * into fractional stat bonuses. A level powerup counts only when it is unlocked and switched on
 * for the current level, and the current hero's powerups always count. Each bonus property sums
 * matching Amounts as percentages: 25 and 10 give 0.35.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LevelUpgradeManager {
	
    
    private static LevelDef CurrentLevel
    {
        get
        {
            return BrainsssGlobals.CurrentLevel;
        }

        set
        {
            BrainsssGlobals.CurrentLevel = value;
        }
    }


    private static HeroDef CurrentHero
    {
        get
        {
            return BrainsssGlobals.Hero;
        }

        set
        {
            BrainsssGlobals.Hero = value;
        }
    }

	
	
	/// <summary>
	/// A locked powerup always reads as off, whatever status is stored.
	/// </summary>
	public static bool GetLevelUpgradeStatus( LevelDef p_levelDef, LevelPowerupDef p_levelPowerupDef )
	{
		var levelUpgradeUnlocked = GetLevelUpgradeUnlocked( p_levelDef, p_levelPowerupDef );
		
		if( levelUpgradeUnlocked == false )
			return false;
		
        var statusValue = BrainsssUserStats.GetLevelPowerup( p_levelDef, p_levelPowerupDef, false );
		return statusValue;
	}

    /// <summary>
    /// Writes are ignored while the powerup is locked.
    /// </summary>
    public static void SetLevelUpgradeStatus( LevelDef p_levelDef, LevelPowerupDef p_levelPowerupDef, bool p_value )
    {
		var levelUpgradeUnlocked = GetLevelUpgradeUnlocked( p_levelDef, p_levelPowerupDef );
		
		if( levelUpgradeUnlocked == false )
			return;

        BrainsssUserStats.SetLevelPowerup( p_levelDef, p_levelPowerupDef, p_value );
	}
	
	public static bool GetLevelUpgradeUnlocked( LevelDef p_levelDef, LevelPowerupDef p_levelPowerupDef )
	{
        var unlockedValue = BrainsssUserStats.GetLevelPowerupUnlocked( p_levelDef, p_levelPowerupDef, false );
        
        return unlockedValue;
	}

	
    /// <summary>
    /// p_value is not read. Each call unlocks the powerup and counts one more purchase, so calling
    /// it twice counts twice.
    /// </summary>
    public static void SetLevelUpgradeUnlocked( LevelDef p_levelDef, LevelPowerupDef p_levelPowerupDef, bool p_value )
    {
        BrainsssUserStats.SetLevelPowerupUnlocked( p_levelDef, p_levelPowerupDef, true ); // force otherwise perma locked
        BrainsssUserStats.IncLevelCounter( p_levelDef.UID, 1, BrainsssUserStats.LevelKeys.levelPowerupBought );
        BrainsssUserStats.TotalBoughtLevelPowerups++;
    }

    /// <summary>
    /// Enabled level powerups come first, then the hero's. Duplicates are kept, so a powerup in
    /// both lists counts twice.
    /// </summary>
    private static List<LevelPowerupDef> GetPowerups()
    {
        var powerUps = new List<LevelPowerupDef>();

		foreach( var upgrade in CurrentLevel.Powerups )
		{
            if( GetLevelUpgradeStatus( CurrentLevel, upgrade ) == false )
                continue;

            powerUps.Add( upgrade );
		}

        powerUps.AddRange( BrainsssGlobals.Hero.m_powerups );

        return powerUps;
    }

	
    /// <summary>
    /// Returns 0 without a valid current level, even if the hero has matching powerups.
    /// </summary>
    private static float GetScalarUpgrade( EffectAttribute p_attrib )
    {
		if( CurrentLevel == null || CurrentLevel.IsValid == false )
			return 0.0f;
			
		var result = 0.0f;
        var powerUps = GetPowerups();

        foreach( var upgrade in powerUps )
        {
            if( upgrade.Attribute == p_attrib )
                result += upgrade.Amount/100.0f;
        }
		
        return result;

    }



    public static float ZombieMaxHealthUpgrade
    {
        get
        {
            return GetScalarUpgrade( EffectAttribute.MaxHealth );
        }
    }
	
    public static float ZombieMaxSpeedUpgrade
    {
        get
        {
            return GetScalarUpgrade( EffectAttribute.MaxSpeed );
        }
    }

    public static float ZombieDamageUpgrade
    {
        get
        {
            return GetScalarUpgrade( EffectAttribute.DamageScale );
        }
    }

    public static float RageScale
    {
        get
        {
            return GetScalarUpgrade( EffectAttribute.RageScale );
        }
    }

    public static float RageTimeScale
    {
        get
        {
            return GetScalarUpgrade( EffectAttribute.RageTimeScale );
        }
    }

}
