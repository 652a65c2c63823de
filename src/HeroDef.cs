/*
 * Loads hero definitions from the "heroes" data into a static list on first use. Get and
 * GetMultiple trigger parsing when needed, and Clear drops the list so the next lookup parses
 * again. Set fills one definition from a CSV row whose columns follow CSVIndex.
 */
using System;
using System.Collections.Generic;
using MitaRa.IO;
using UnityEngine;

public class HeroDef : MitaRa.DataDef
{
    /// <summary>
    /// The column order of a row; ENUM_SIZE, which is 6, is the minimum number of columns a row
    /// needs.
    /// </summary>
    private enum CSVIndex
    {
        UID,
        Name,
        Description,
        Stars,
        Price,
        Powerups,
        // size of enum
        ENUM_SIZE,
    }

    public CharacterDef m_characterDef;
    public string m_name;
    public string m_description;
    public int m_stars;
    public int m_price;
    public List<LevelPowerupDef> m_powerups;

    static bool s_parsedData;
    public static List<HeroDef> s_instancedDefs;

    public static void ParseGameData()
    {
        if (s_parsedData)
            return;

        // The flag is raised before parsing, so a nested call returns at once instead of parsing
        // again.
        s_parsedData = true;
        ParseGameData<HeroDef>("heroes", out s_instancedDefs);

        foreach (HeroDef def in s_instancedDefs)
        {
            GameObject prefab = HeroDef.GetPrefab(def.UID);
            string resourceString = string.Empty;

            if (prefab != null)
            {
                resourceString = prefab.name;
            }
        }
    }

    public static List<HeroDef> GetMultiple(string inString)
    {
        if (!s_parsedData)
            ParseGameData();

        return GetMultiple<HeroDef>(inString, ref s_instancedDefs);
    }
    public static HeroDef Get(string inString)
    {
        if (!s_parsedData)
            ParseGameData();

        return Get<HeroDef>(inString, ref s_instancedDefs);
    }

    public static GameObject GetPrefab(string p_name)
    {
        return PrefabLinks.Get("heroes", p_name) as GameObject;
    }

    /// <summary>
    /// Resets both the list and the flag so the next lookup reloads the data.
    /// </summary>
    public static void Clear()
    {
        s_instancedDefs = null;
        s_parsedData = false;
    }

    public override void Set(List<string> inData)
    {
        // Rows that are null or have fewer than six columns are skipped and IsValid is not set.
        if (inData == null || inData.Count < (int)CSVIndex.ENUM_SIZE)
            return;

        UID = (inData[(int)CSVIndex.UID]).Trim();

        // A UID that is blank after trimming leaves IsValid unset, and the other fields are not
        // read.
        if (UID.Length == 0)
            return;

        IsValid = true;

        m_name = CSVHelper.CleanString(inData[(int)CSVIndex.Name]);
        m_description = CSVHelper.ParseString(inData[(int)CSVIndex.Description], ";");
        m_stars = CSVHelper.ParseInt(inData[(int)CSVIndex.Stars]);
        m_price = CSVHelper.ParseInt(inData[(int)CSVIndex.Price]);
        m_powerups = LevelPowerupDef.GetAll(inData[(int)CSVIndex.Powerups]);
    }
}
