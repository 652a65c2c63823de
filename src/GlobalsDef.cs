using System.Collections.Generic;
using MitaRa.IO;

/// <summary>
/// Global tuning values from "data/globals": one row of coin-drop settings.
/// </summary>
public static class GlobalsDef
{
	public static int s_dropMin = 0;
	public static int s_dropMax = 0;
	public static float s_dropPickup = 0f;
	public static float s_dropRange = 0f;

	public static void ParseGameData()
	{
		List<List<string>> l_rows = CSVIO.Read("data/globals", 1, 1);
		// Only the first row is read; a missing or short table keeps the values as they are.
		if (l_rows.Count == 0 || l_rows[0].Count < (int)CSV_Globals.ENUM_SIZE)
		{
			GlobalDebug.LogWarning("No globals row in data/globals");
			return;
		}
		List<string> l_row = l_rows[0];
		s_dropMin = CSVHelper.ParseInt(l_row[(int)CSV_Globals.DropMin]);
		s_dropMax = CSVHelper.ParseInt(l_row[(int)CSV_Globals.DropMax]);
		s_dropPickup = CSVHelper.ParseFloat(l_row[(int)CSV_Globals.DropPickup]);
		s_dropRange = CSVHelper.ParseFloat(l_row[(int)CSV_Globals.DropRange]);
	}

	public static void Clear()
	{
		s_dropMin = 0;
		s_dropMax = 0;
		s_dropPickup = 0f;
		s_dropRange = 0f;
	}
}
