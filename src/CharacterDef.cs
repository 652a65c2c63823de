/*
 * Holds one character's tuning row from a data table and caches all rows in a static list.
 * ParseGameData loads the "characters" group, or "characters_casual" in casual mode, only once.
 * Get and GetMultiple trigger that load lazily and look rows up by string, and Clear drops the
 * cache so the next lookup reloads. Set fills the fields from one row by column position and turns
 * the voice-box weights into a running total that Character.SetCharacter samples with a random
 * roll.
 */
using System;
using System.Collections.Generic;
using MitaRa;
using MitaRa.IO;
using UnityEngine;

public class CharacterDef : DataDef
{
    public float m_health;
    public float m_stamina;
    public float m_speed;
    public float m_patrolMult;
    public float m_fleeMult;
    public int   m_maxFleeCount;
    public float m_runMult;
    public float m_chaseMult;
    public float m_turnSpeed;
    public float m_awareness;
    public float m_awarenessArc;
    public float m_scaredTolerance;
    public float m_fleeTolerance;
    public float m_maxChaseDistance;
    public float m_idleWanderDistance;
    public List< AbilityDef > m_abilities;
    public List< EffectDef > m_effects;
    public List< StateModifiersDef > m_allStateModifiers;
    public List< string > m_voiceBoxCharacters;
    public List< float > m_voiceBoxCharacterWeights;
    public int m_brainsssBucksValue;

    /// <summary>
    /// Column order of a row; ENUM_SIZE equals the column count, 21, and Set ignores rows with
    /// fewer columns.
    /// </summary>
    private enum CSVIndex
    {
        UID = 0,
        Health,
        Stamina,
        Speed,
        PatrolMult,
        FleeMult,
        MaxFleeCount,
        RunMult,
        ChaseMult,
        TurnSpeed,
        Awareness,
        AwarenessArc,
        ScaredTolerance,
        FleeTolerance,
        MaxChaseDistance,
        IdleWanderDistance,
        Abilities,
        Effects,
        StateModifiers,
        VoiceBoxCharacters,
        VoiceBoxCharacterWeights,
        BrainsssBucksValue,
        ENUM_SIZE
    }

    /// <summary>
    /// Shared by every lookup and set before loading starts, so any later call returns at once
    /// until Clear resets it.
    /// </summary>
    private static bool s_parsedData = false;
    private static List<CharacterDef> s_instancedDefs = null;

    public static void ParseGameData()
    {
        if (s_parsedData == true)
        { return; }
        s_parsedData = true;
        
        string groupName = "characters";

        // Casual mode is read only at load time, so switching it afterwards needs Clear before the
        // other table is loaded.
        if( BrainsssGlobals.CasualMode )
        {
            groupName += "_casual";
        }

        GlobalDebug.Log( "[CharacterDef] Loading \"" + groupName + "\"" );

        ParseGameData<CharacterDef>(groupName, out s_instancedDefs);
    }

    public static List<CharacterDef> GetMultiple(string inString)
    {
        if( s_parsedData == false )
        { ParseGameData(); }
        
        return GetMultiple<CharacterDef>(inString, ref s_instancedDefs);
    }
    
    public static CharacterDef Get(string inString)
    {
        if( s_parsedData == false )
        { ParseGameData(); }
        
        return Get<CharacterDef>(inString, ref s_instancedDefs);
    }
    
    public static void Clear()
    {
        s_instancedDefs  = null;
        s_parsedData = false;
    }

    public override void Set(List<string> inData)
    {
        // Null rows, short rows and rows with a blank UID return before IsValid is set;
        // Character.Initialize logs such defs as invalid.
        if (inData == null || inData.Count < (int)CSVIndex.ENUM_SIZE)
        { return; }
        
        UID = inData[(int)CSVIndex.UID].Trim();
        if (UID.Length == 0)
        { return; }
        
        IsValid = true;
        
        m_health                = CSVHelper.ParseFloat(inData[(int)CSVIndex.Health]);
        m_stamina               = CSVHelper.ParseFloat(inData[(int)CSVIndex.Stamina]);
        m_speed                 = CSVHelper.ParseFloat(inData[(int)CSVIndex.Speed]);
        m_patrolMult            = CSVHelper.ParseFloat(inData[(int)CSVIndex.PatrolMult]);
        m_fleeMult              = CSVHelper.ParseFloat(inData[(int)CSVIndex.FleeMult]);
        // Parsed with -1 as a second argument, unlike the other integer column.
        m_maxFleeCount          = CSVHelper.ParseInt(inData[(int)CSVIndex.MaxFleeCount], -1);
        m_runMult               = CSVHelper.ParseFloat(inData[(int)CSVIndex.RunMult]);
        m_chaseMult             = CSVHelper.ParseFloat(inData[(int)CSVIndex.ChaseMult]);
        m_turnSpeed             = CSVHelper.ParseFloat(inData[(int)CSVIndex.TurnSpeed]);
        m_awareness                 = CSVHelper.ParseFloat(inData[(int)CSVIndex.Awareness]);
        m_awarenessArc                 = CSVHelper.ParseFloat(inData[(int)CSVIndex.AwarenessArc]);
        m_scaredTolerance       = CSVHelper.ParseFloat(inData[(int)CSVIndex.ScaredTolerance]);
        m_fleeTolerance         = CSVHelper.ParseFloat(inData[(int)CSVIndex.FleeTolerance]);
        m_maxChaseDistance      = CSVHelper.ParseFloat(inData[(int)CSVIndex.MaxChaseDistance]);
        m_idleWanderDistance    = CSVHelper.ParseFloat(inData[(int)CSVIndex.IdleWanderDistance]);
        m_abilities             = AbilityDef.Get(inData[(int)CSVIndex.Abilities]);
        m_effects               = EffectDef.Get(inData[(int)CSVIndex.Effects]);
        m_allStateModifiers     = StateModifiersDef.ProcessModifiers(inData[ (int)CSVIndex.StateModifiers ]);
        // Voice-box names and weights are lower-cased before splitting.
        m_voiceBoxCharacters    = CSVHelper.SplitString( inData[ (int)CSVIndex.VoiceBoxCharacters ].ToLower() );
        m_voiceBoxCharacterWeights    = CSVHelper.SplitFloat( inData[ (int)CSVIndex.VoiceBoxCharacterWeights ].ToLower() );
        m_brainsssBucksValue    = CSVHelper.ParseInt(inData[ (int)CSVIndex.BrainsssBucksValue]);

        // Missing lists become empty so the pruning below and SetCharacter's count check both
        // work.
        if(m_voiceBoxCharacters == null)
        {
            m_voiceBoxCharacters = new List< string >();
        }

        if(m_voiceBoxCharacterWeights == null)
        {
            m_voiceBoxCharacterWeights = new List< float >();
        }
        
        float totalVoiceBoxWeights = 0.0f;
        
        // Drops weights past the last name and sums only the weights it keeps; three weights for
        // two names lose the third weight.
        for(int counter = m_voiceBoxCharacterWeights.Count - 1; counter >= 0; --counter )
        {
            if(counter >= m_voiceBoxCharacters.Count)
            {
                GlobalDebug.LogWarning("[CharacterDef] Pruning extra Voicebox weight " + UID + "." + counter);
                m_voiceBoxCharacterWeights.RemoveAt( counter );
            }
            else
            {
                totalVoiceBoxWeights += m_voiceBoxCharacterWeights[ counter ];
            }
        }

        // Then drops names past the last weight, so both lists end up the same length: three names
        // with two weights lose the third name.
        for(int counter = m_voiceBoxCharacters.Count - 1; counter >= 0; --counter )
        {
            if(counter >= m_voiceBoxCharacterWeights.Count)
            {
                GlobalDebug.LogWarning("[CharacterDef] Pruning extra Voicebox def at " + UID + "." + m_voiceBoxCharacters[counter]);
                m_voiceBoxCharacters.RemoveAt( counter );
            }
        }

        float runningTotal = 0.0f;
        // Turns the weights into a running total that ends at 1. Weights 1, 1, 2 become 0.25, 0.5,
        // 1.0. Weights that add up to 0 count as equal: 0, 0 become 0.5, 1.0.
        for(int counter = 0; counter < m_voiceBoxCharacterWeights.Count; ++counter)
        {
            m_voiceBoxCharacterWeights[counter] = runningTotal + ( totalVoiceBoxWeights > 0.0f ? m_voiceBoxCharacterWeights[ counter ]/totalVoiceBoxWeights : 1.0f/m_voiceBoxCharacterWeights.Count );
            runningTotal = m_voiceBoxCharacterWeights[ counter ];
        }
    }
}
