/*
 * Static registry of voice sets, filled by Add from "uid.expression" strings. Each VoiceBox keeps
 * the expressions seen for its UID. BreakDown lowercases the string and splits it on dots.
 * HasExpression answers membership questions, and Get returns the next AudioClip from the
 * AudioClipPicker named uid.expression. m_allUIDs and m_allExpressions collect distinct values in
 * first-seen order.
 */
using UnityEngine;
using System.Collections.Generic;


public class VoiceBox
{
    public string m_UID;
    public List<string> m_expressions = null;


    static Dictionary<string, VoiceBox> m_instances;
    static List<string> m_allUIDs;
    static List<string> m_allExpressions;


    public VoiceBox()
    {
    }


    public static string[] BreakDown(string p_combinedString)
    {
	   if (p_combinedString == string.Empty) { return null; }
	   // "Zombie.Groan" gives ["zombie", "groan"]. Empty pieces are dropped, so "a..b" also gives
	   // two parts, while "a.b.c" gives three and is rejected.
	   string[] retval = p_combinedString.ToLower().Split(".".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
	   if (retval == null || retval.Length != 2) { return null; }
	   return retval;
    }


    public bool HasExpression(string p_expression)
    {
	   if (m_expressions == null || m_expressions.Count == 0) { return false; }
	   // Matching is exact and case-sensitive, and stored expressions are lowercase.
	   return (!(m_expressions.IndexOf(p_expression) == -1));
    }


    public static bool HasExpression(string p_UID, string p_expression)
    {
	   if (m_instances == null || !m_instances.ContainsKey(p_UID)) { return false; }
	   if (!m_instances[p_UID].HasExpression(p_expression)) { return false; }
	   return true;
    }


    public static AudioClip Get(string p_UID, string p_expression)
    {
	   // m_instances stays null until the first Add, so this call needs an earlier Add.
	   if (!m_instances.ContainsKey(p_UID)) { return null; }
	   // The picker key is built from the arguments as given, without lowercasing.
	   AudioClipPicker acp = AudioClipPicker.Get(p_UID + "." + p_expression);
	   if (acp == null) { return null; }
	   return acp.GetNext();
    }


    public static void Add(string p_voiceBox)
    {
	   string[] breakDown = BreakDown(p_voiceBox);
	   if (breakDown == null) { return; }
	   if (m_instances == null) { m_instances = new Dictionary<string, VoiceBox>(); }
	   if (m_allUIDs == null) { m_allUIDs = new List<string>(); }
	   if (m_allExpressions == null) { m_allExpressions = new List<string>(); }
	   string uid = breakDown[0];
	   string expression = breakDown[1];
	   if (!m_instances.ContainsKey(uid))
	   {
		  // UIDs and expressions enter the all-lists only when first seen, which keeps those lists
		  // free of duplicates.
		  m_allUIDs.Add(uid);
		  VoiceBox thisInst = new VoiceBox();
		  thisInst.m_UID = uid;
		  thisInst.m_expressions = new List<string>();
		  thisInst.m_expressions.Add(expression);
		  m_instances.Add(uid, thisInst);
	   }
	   else
	   {
		  VoiceBox thisInst = m_instances[uid];
		  if (!thisInst.m_expressions.Contains(expression))
		  {
			 thisInst.m_expressions.Add(expression);
		  }
	   }
	   if (!m_allExpressions.Contains(expression))
	   {
		  m_allExpressions.Add(expression);
	   }
    }
}
