/*
 * Loads a table of texts keyed by UID from a data source named "strings_" plus the current
 * BrainsssGlobals.Language, then answers lookups by UID or by a regex over UIDs. Parsing is lazy:
 * each lookup entry point calls ParseGameData, which runs once, guarded by s_parsedData. It hands
 * the rows to the DataDef base, which fills one StringDef per row through Set. Clear resets both
 * statics, so the next lookup loads the source again, using whatever language is current at that
 * moment.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using MitaRa;
using MitaRa.IO;


public class StringDef : DataDef
{
    public string m_string;


    static bool s_parsedData = false;
    public static List<StringDef> s_instancedDefs = null;


    enum CSVIndex
    {
        UID = 0,
        String,
        ENUM_SIZE } ;


    public StringDef()
    {
    }


    public static void ParseGameData()
    {
	   if (s_parsedData) return;
	   // The flag is set before parsing, so a parse that yields nothing is not retried until Clear
	   // runs.
	   s_parsedData = true;

	   string sourceFile = "strings";

	   // With Language "en", for example, the source name becomes "strings_en".
	   sourceFile += "_" + BrainsssGlobals.Language;
	   GlobalDebug.Log("[StringDef] Loading \"" + sourceFile + "\"");
	   
	   ParseGameData<StringDef>(sourceFile, out s_instancedDefs);
    }


    public static List<StringDef> GetMultiple(string inString)
    {
	   if (!s_parsedData) ParseGameData();
	   return DataDef.GetMultiple<StringDef>(inString, ref s_instancedDefs);
    }


    public static string GetString(string inString)
    {
	   StringDef outResult = Get(inString);
        // An unknown UID gives String.Empty rather than null.
        if (outResult == null) return String.Empty;
	   return outResult.m_string;
    }


    public static StringDef Get(string inString)
    {
	   if (!s_parsedData) ParseGameData();
	   return DataDef.Get(inString, ref s_instancedDefs);
    }


    public static List<string> GetMatchingStrings(string p_match)
    {
	   return GetMatchingStrings(p_match, RegexOptions.None);
    }


    // Returns an empty list if no results
    public static List<string> GetMatchingStrings(string p_match, RegexOptions p_options)
    {
	   if (!s_parsedData) ParseGameData();
	   List<string> retval = new List<string>();
	   // The pattern is tested against each UID, not against the text, and the matching texts come
	   // back in table order.
	   if (s_instancedDefs == null || s_instancedDefs.Count == 0) return retval;
	   foreach (StringDef thisString in s_instancedDefs)
	   {
		  if (!Regex.IsMatch(thisString.UID, p_match, p_options)) { continue; }
		  retval.Add(thisString.m_string);
	   }
	   return retval;
    }


    public static void Clear()
    {
	   s_instancedDefs = null;
	   s_parsedData = false;
    }


    public override void Set(List<string> inData)
    {
	   // Rows with fewer than two columns are skipped and stay invalid, as are rows whose UID is
	   // blank after trimming.
	   if (inData == null || inData.Count < (int)CSVIndex.ENUM_SIZE) { return; }


	   UID = inData[(int)CSVIndex.UID].Trim();
	   if (UID.Length == 0)
	   {
		  return;
	   }


	   IsValid = true;


	   m_string = CSVHelper.ParseString(inData[(int)CSVIndex.String], ";");
    }
}
