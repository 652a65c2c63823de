using UnityEngine;
using System.Collections.Generic;

public class PassUserData : MonoBehaviour 
{
	public TextAsset m_source;
	
	void Awake()
	{
		string data = m_source.text;
		// Expects CSV rows whose second field is the user and third field is 1 for a pass. Rows
		// with fewer than three fields are skipped.
		string[] dataSplit = data.Split("\r\n".ToCharArray());
		
		List<string> inputs = new List<string>();
		Dictionary<string, int> pass = new Dictionary<string, int>();
		Dictionary<string, int> fail = new Dictionary<string, int>();
		for(int i = 0, c = dataSplit.Length; i < c; ++i)
		{
			string[] rowSplit = dataSplit[i].Split(",".ToCharArray());
			if (rowSplit.Length < 3)
				continue;
			
			string isPass = rowSplit[2];
			string user = rowSplit[1];
			
			// Every user gets an entry in both tables, so each appears in both lists, if only with
			// 0.
			if (!pass.ContainsKey(user))
				pass.Add(user, 0);
			if (!fail.ContainsKey(user))
				fail.Add(user, 0);
			
			// Any value but exactly "1" counts as a fail; rows split on carriage returns too, so a
			// Windows line ending leaves no stray one on the flag.
			if (isPass == "1")
				pass[user]++;
			else
				fail[user]++;
		}

		string output = "CRACKED\n";
		foreach(KeyValuePair<string, int> kvp in pass)
		{
			output += kvp.Key + "\t" + kvp.Value + "\n";
		}
		output += "NOT CRACKED\n";
		foreach(KeyValuePair<string, int> kvp in fail)
		{
			output += kvp.Key + "\t" + kvp.Value + "\n";
		}

		GlobalDebug.Log(output);
	}
}
