/*
 * Parses modifier text into per-state lists of effect definitions. ProcessModifiers reads entries
 * of the form state{attribute value, ...} separated by ';' and splits each pair with
 * SplitAttributeValue. For each pair it reuses or creates an EffectDef under a prefixed uid. It
 * merges every result through AddModToList, so each state name appears once in the returned list.
 */
using System;
using System.Collections.Generic;
using MitaRa.IO;

public class StateModifiersDef
{
    private string state;
    private List<EffectDef> modEffects;

    public StateModifiersDef(string inStateName)
    {
        state = inStateName;
        modEffects = new List<EffectDef>();
    }

    //--------------------------------------------
    //  Getters and Setters
    //--------------------------------------------

    public List<EffectDef> ModEffects
    {
        get { return modEffects; }
    }

    public string State
    {
        get { return state; }
    }

    //--------------------------------------------
    //  Functions
    //--------------------------------------------

    public void AddEffectDef(List<EffectDef> inDefs)
    {
        for (int i = 0; i < inDefs.Count; i++)
        {
            AddEffectDef(inDefs[i]);
        }
    }

    public void AddEffectDef(EffectDef inDef)
    {
        if (modEffects == null)
        {
            modEffects = new List<EffectDef>();
        }
        modEffects.Add(inDef);
    }

    //--------------------------------------------
    //  Handles dynamic combining method.
    //--------------------------------------------

    public static void AddModToList(ref List<StateModifiersDef> stateModList, StateModifiersDef inModifiers)
    {
        // The ref lets a null list be created and handed back. The first entry with the same state
        // name (exact, case-sensitive) takes the new effects; otherwise the whole def is appended.
        if (stateModList == null)
        {
            stateModList = new List<StateModifiersDef>();
        }

        for (int i = 0; i < stateModList.Count; i++)
        {
            if (stateModList[i].State == inModifiers.State)
            {
                stateModList[i].AddEffectDef(inModifiers.ModEffects);
                return;
            }
        }
        stateModList.Add(inModifiers);
    }

    public static string[] SplitAttributeValue(string inString)
    {
        // Splits at the first '=', sign or digit once spaces are removed, so "Speed +10%" becomes
        // "Speed" and "+10%". An attribute name holding a digit or '-' is cut there, and text with
        // none of these gives an empty array.
        string cleanString = inString.Replace(" ", string.Empty);
        int splitIndex = cleanString.IndexOfAny(new char[] { '=', '-', '+', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });

        if (splitIndex == -1)
        {
            return new string[0];
        }

        string attr = cleanString.Substring(0, splitIndex).Trim();
        string val = cleanString.Substring(splitIndex).Trim();

        return new string[] { attr, val };
    }

    public static List<StateModifiersDef> ProcessModifiers(string inString)
    {
        List<StateModifiersDef> modList = new List<StateModifiersDef>();
        // For example, "Stunned{Speed=0,Armor-5}" yields state "Stunned" with an absolute Speed of
        // 0 and a relative Armor of -5. Empty pieces, such as the one after a trailing ';', are
        // skipped.
        string[] mods = inString.Split(new char[] { ';' });

        for (int i = 0; i < mods.Length; i++)
        {
            if (mods[i] == string.Empty)
            {
                continue;
            }
            
            string[] splits = mods[i].Split(new char[] { '{' });

            string stateName = splits[0].Trim();
            // A piece with no '{' or no name before it is skipped.
            if (stateName == string.Empty || splits.Length < 2)
            {
                continue;
            }

            string[] subs = splits[1].Trim(new char[] { '}', ';' }).Split(new char[] { ',' });
            StateModifiersDef mod = new StateModifiersDef(stateName);

            for (int j = 0; j < subs.Length; j++)
            {
                string uid = subs[j];
                bool absolute = false;

                string[] attributes = SplitAttributeValue(uid);

                if (attributes.Length < 2)
                {
                    continue;
                }

                if (attributes[0] == string.Empty || attributes[1] == string.Empty)
                {
                    continue;
                }

                // A leading '=' marks an absolute value and is stripped, leaving the number.
                if (attributes[1].StartsWith("="))
                {
                    absolute = true;
                    attributes[1] = attributes[1].Trim(new char[] { '=' });
                }

                // Enum.Parse ignores case here and throws on a name that is not an EffectAttribute
                // member.
                EffectAttribute atr = (EffectAttribute)Enum.Parse(typeof(EffectAttribute), attributes[0], true);
                // The uid uses the raw piece with its spaces, so "Speed=0" and "Speed = 0" map to
                // separate defs.
                string defUID = "__stateMOD__" + uid;
                List<EffectDef> existingChecker = EffectDef.Get(defUID);

                EffectDef effectDef = null;
                if (existingChecker.Count != 0)
                {
                    effectDef = existingChecker[0];
                }
                else
                {
                    effectDef = new EffectDef();
                }

                // A def found under this uid that is already valid is shared as it is; only a new
                // or invalid one is filled from this text.
                if (!effectDef.IsValid)
                {
                    effectDef.IsValid = true;
                    effectDef.m_absolute = absolute;
                    effectDef.UID = defUID;
                    effectDef.m_area = EffectArea.Self;
                    effectDef.m_skipUpdate = true;
                    effectDef.m_unique = true;
                    bool isPercentage = false;
                    effectDef.m_attribute = atr;
                    effectDef.m_amount = CSVHelper.ParseFloatPercentage(attributes[1], out isPercentage);
                    effectDef.m_percentage = isPercentage;
                }
                mod.AddEffectDef(effectDef);
            }
            AddModToList(ref modList, mod);
        }
        return modList;
    }
}
