using System.Collections.Generic;
using MitaRa.IO;
using UnityEngine;
using Xunit;

public class PublicCallsTests
{
	[Fact]
	public void TableSkipsHeaderLabelAndEmptyRows()
	{
		string l_table = "Label\tA\tB\nrow1\t1\t\"x, y\"\n\nrow2\t\t\nrow3\t2.5\t3";
		List<List<string>> l_rows = CSVIO.ReadString(l_table, 1, 1);

		Assert.Equal(2, l_rows.Count);
		Assert.Equal(1, CSVHelper.ParseInt(l_rows[0][0]));
		Assert.Equal("x, y", l_rows[0][1]);
		Assert.Equal(2.5f, CSVHelper.ParseFloat(l_rows[1][0]));
	}

	[Fact]
	public void SceneMapRoundTripKeepsFallbackFirst()
	{
		Scene.Clear();
		Scene.Set("Level_1_1", "mobile", "Assets/Levels/L11_mobile.unity", false);
		Scene.Set("Level_1_1", "default", "Assets/Levels/L11.unity", true);
		string l_data = Scene.GetDataStrings();

		Scene.Clear();
		Scene.SetFromDataString(l_data);

		Assert.Equal("L11_mobile", Scene.GetLoadName("level_1_1", "MOBILE", true));
		Assert.Equal("L11", Scene.GetLoadName("Level_1_1", "tablet", true));
		Assert.Equal(string.Empty, Scene.GetLoadName("Level_1_1", "tablet", false));
	}
}
