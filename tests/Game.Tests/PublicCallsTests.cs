/*
 * Exercises the game's library calls with xUnit facts: tables parsed into defs, cell parsers,
 * collection and number helpers, oriented 2D boxes, the scene map, the save store and user stats.
 * xUnit builds a new instance for each fact, so the constructor clears every static cache through
 * ForgetTables and reloads the save store, and Dispose clears the caches again. Facts that need
 * their own data call Tables first, which writes tab-separated tables into a per-test Resources
 * folder and override files into the save folder, so the defs read them at a later look-up. Inside
 * each fact the order of calls matters: values are set, saved or reparsed, then read back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using MitaRa;
using MitaRa.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Library calls: tables, collections and numbers, geometry, the scene map and the save store.
/// </summary>
public class PublicCallsTests : GameTest
{
	public PublicCallsTests()
	{
		// Clearing before the load matters: ForgetTables also resets SaveGameData's static flags
		// and collections, so LoadData reads this fact's save folder instead of keeping an earlier
		// fact's store.
		ForgetTables();
		SaveGameData.LoadData();
	}

	public override void Dispose()
	{
		// Cleared before the base teardown, so the next fact finds no defs or scene map left from
		// this one.
		ForgetTables();
		base.Dispose();
	}

	// the game's table caches and stores start over (those without a Clear of their own through reflection)
	internal static void ForgetTables()
	{
		// These types have a Clear of their own; the loop below handles the rest through
		// reflection.
		CharacterDef.Clear();
		StringDef.Clear();
		HeroDef.Clear();
		EffectDef.Clear();
		LevelDef.Clear();
		GlobalsDef.Clear();
		PrefabLoader.Clear();
		// Only static non-public fields are touched, so public statics and instance state are left
		// as they are.
		foreach (Type l_type in new[] { typeof(AbilityDef), typeof(EffectSpawnerDef), typeof(Comic), typeof(PrefabLinks), typeof(GlobalResourceLinker), typeof(Scene), typeof(SaveGameData) })
		{
			foreach (FieldInfo l_f in l_type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			{
				// bool fields go back to false and generic-typed fields, such as lists and
				// dictionaries, go to null. Fields of any other type keep their values.
				if (l_f.FieldType == typeof(bool)) l_f.SetValue(null, false);
				else if (l_f.FieldType.IsGenericType) l_f.SetValue(null, null);
			}
		}
	}

	// shipped tables in a Resources folder of the test's own, override files in the save folder ("Label" header, a label column)
	void Tables(params string[] p_files)
	{
		// The folder lives under m_dataPath, so each fact's tables go away with its data path.
		string l_res = Path.Combine(m_dataPath, "res");
		Directory.CreateDirectory(Path.Combine(l_res, "data"));
		// Resource loads now come from this folder. Tables() with no arguments only makes this
		// switch, as the scene map fact relies on.
		EngineHost.ResourcesFolder = l_res;
		// The arguments come in pairs of name and content. A trailing name without content is
		// skipped because of the i + 1 bound.
		for (int i = 0; i + 1 < p_files.Length; i += 2)
		{
			// A name ending in ".csv" is an override file in the save folder. Any other name
			// becomes res/data/<name>.txt, e.g. "globals" gives res/data/globals.txt.
			string l_path = p_files[i].EndsWith(".csv") ? Path.Combine(m_dataPath, p_files[i]) : Path.Combine(l_res, "data", p_files[i] + ".txt");
			// '|' becomes a tab, so "g|3|5" is written as "Label\ng\t3\t5": the header row, then a
			// row whose first cell is its label.
			File.WriteAllText(l_path, "Label\n" + p_files[i + 1].Replace("|", "\t"));
		}
	}

	#region Tables

	[Fact]
	public void ShippedTablesParseIntoTheDefsTheJobsRead()
	{
		// No Tables call here, so the defs come from the shipped tables. ReprocessDefs builds the
		// phase and level defs, and the three parses load the rest.
		BrainsssApplication.ReprocessDefs();
		CharacterDef.ParseGameData();
		HeroDef.ParseGameData();
		StringDef.ParseGameData();

		// Three phases holding 2, 2 and 1 levels, in phase order.
		Assert.Equal(new[] { 2, 2, 1 }, PhaseDef.s_phaseDefs.ConvertAll(p => p.m_levels.Count).ToArray());
		Assert.Equal(2, PhaseDef.Get(1).m_starsNeeded);
		Assert.True(PhaseDef.Get(2).m_comingSoon);
		Assert.NotNull(PhaseDef.Get(0).m_comic);
		Assert.Equal(LevelType.TowerDefense, LevelDef.Get("Level_2_1").Type);
		Assert.Equal("Level_1_1", Scene.GetLoadName("Level_1_1", "any", true));
		Assert.True(GlobalsDef.s_dropMax >= GlobalsDef.s_dropMin && GlobalsDef.s_dropMin > 0);
		Assert.NotNull(AudioClipPicker.GetNextCached("ding"));
		Assert.Null(AudioClipPicker.GetNextCached("no such picker"));
		// Look-ups below go through the shipped ids. Each def is expected to come with its linked
		// rows already resolved.
		Assert.Single(CharacterDef.Get("c_zombie").m_abilities);
		Assert.Equal(0, HeroDef.Get("h_tux").m_stars);
		Assert.NotEmpty(StringDef.GetMatchingStrings("levelTip_"));
		Assert.NotEmpty(EffectSpawnerDef.Get("es_bite"));
		Assert.NotEmpty(EffectDef.Get("e_z_bite_MR"));
	}

	[Fact]
	public void TableSkipsHeaderLabelAndEmptyRows()
	{
		string l_table = "Label\tA\tB\nrow1\t1\t\"x, y\"\n\nrow2\t\t\nrow3\t2.5\t3";
		// One header row and one label column are skipped. Traced: row1 gives ["1", "x, y"], with
		// the quotes removed and the comma kept. The blank line is dropped, and so is row2, whose
		// cells after the label are all empty. row3 gives ["2.5", "3"], which leaves two rows.
		List<List<string>> l_rows = CSVIO.ReadString(l_table, 1, 1);

		Assert.Equal(2, l_rows.Count);
		Assert.Equal(1, CSVHelper.ParseInt(l_rows[0][0]));
		Assert.Equal("x, y", l_rows[0][1]);
		Assert.Equal(2.5f, CSVHelper.ParseFloat(l_rows[1][0]));
	}

	[Fact]
	public void CellParsersFallBackToTheirDefaults()
	{
		bool l_percent;
		// A trailing '%' divides by 100 and sets the flag: "25%" gives 0.25.
		Assert.Equal(0.25f, CSVHelper.ParseFloatPercentage("25%", out l_percent));
		Assert.True(l_percent);
		// Text that is not a number returns the given default, 7, and clears the flag.
		Assert.Equal(7f, CSVHelper.ParseFloatPercentage("x", 7f, out l_percent));
		Assert.False(l_percent);
		// ParseInt does not truncate a decimal: "1.5" fails and returns the default -1.
		Assert.Equal(-1, CSVHelper.ParseInt("1.5", -1));
		// A bad entry in an int list becomes 0 in its place, so the list keeps three items.
		Assert.Equal(new List<int> { 1, 0, 3 }, CSVHelper.ParseIntList("1;x;3"));
		// Empty parts between separators are dropped from a string list.
		Assert.Equal(new List<string> { "a", "b" }, CSVHelper.ParseStringList("a;;b"));
		Assert.True(CSVHelper.ParseBool("maybe", true));
		// The separator is turned into a newline, which is how table text carries line breaks.
		Assert.Equal("a\nb", CSVHelper.ParseString("a;b", ";"));
		Assert.Equal(LevelType.TimeTrial, CSVHelper.StringToEnum("timetrial", false, LevelType.NONE));
		// A name that matches no value gives the fallback, here NONE.
		Assert.Equal(LevelType.NONE, CSVHelper.StringToEnum("race", true, LevelType.NONE));
		// Spaces, quotes and the CR/LF are trimmed before the split on ';'.
		Assert.Equal(new List<string> { "a", "b" }, CSVHelper.CleanAndSplitString(" \"a;b\"\r\n"));
		// Unlike ParseIntList, SplitFloat drops an unparsable entry instead of putting 0 in its
		// place.
		Assert.Equal(new List<float> { 1.5f, 2f }, CSVHelper.SplitFloat("1.5;x;2"));

		// the tables' decimal point on a machine whose culture writes a decimal comma
		CultureInfo l_culture = CultureInfo.CurrentCulture;
		// A clone of the invariant culture with the separators swapped acts as a decimal-comma
		// machine without depending on installed cultures.
		CultureInfo l_comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		l_comma.NumberFormat.NumberDecimalSeparator = ",";
		l_comma.NumberFormat.NumberGroupSeparator = ".";
		// CurrentCulture is process-visible state for this thread, so the finally block below
		// restores it even when an assertion fails.
		CultureInfo.CurrentCulture = l_comma;
		try
		{
			// "2.5" has to read as 2.5 and not 25 or a failure. The parsers use the tables' point
			// whatever the current culture.
			Assert.Equal(2.5f, CSVHelper.ParseFloat("2.5"));
			Assert.Equal(new List<float> { 1.5f, 0.25f }, CSVHelper.SplitFloat("1.5;0.25"));
		}
		finally
		{
			CultureInfo.CurrentCulture = l_culture;
		}

		// cells of the ability table: quoted type lists, '!' for an excluding state list, {names} cut out of a text
		Assert.Equal(new List<string> { "human", "medic" }, Ability.ParseTypeFilter(" \"human;;medic\""));
		StateFilter l_states = Ability.ParseStateFilter("!Dead;Stunned");
		Assert.True(l_states.IsExclude);
		Assert.Equal(new List<string> { "Dead", "Stunned" }, l_states.States);
		// An empty cell gives a filter that is not an include filter.
		Assert.False(Ability.ParseStateFilter("").IsInclude);
		Assert.True(Ability.ParseStateFilter(" \"!Dead;Stunned\"").IsExclude);
		Assert.True(EffectSpawner.ParseStateFilter("\"!Dead\"").IsExclude);
		string l_rest = null;
		// Each Point2DInt holds the start and length of a braced name in the original text.
		// "a{bc}d{e}" gives (2, 2) for "bc" and (7, 1) for "e". l_rest receives the text with the
		// braced parts and their braces cut out: "ad".
		List<Point2DInt> l_names = Ability.GetIndicies("a{bc}d{e}", "{", "}", ref l_rest);
		Assert.Equal(new[] { 2, 2, 7, 1 }, new[] { l_names[0].x, l_names[0].y, l_names[1].x, l_names[1].y });
		Assert.Equal("ad", l_rest);
		// The ref result overwrites l_rest. "<<x>>" is cut out, while "<<z" has no closing marker
		// and stays in the rest: "y<<z".
		EffectSpawner.GetIndicies("<<x>>y<<z", "<<", ">>", ref l_rest);
		Assert.Equal("y<<z", l_rest);
	}

	[Fact]
	public void TextTablesTakeOverrideRowsFromTheSaveFolder()
	{
		// Shipped and override tables for strings, characters, heroes, powerups, effects,
		// abilities and spawners. Override rows replace shipped rows with the same id, and new ids
		// are added.
		Tables("strings_english", "s|greeting|Hello\ns| |blank id\ns|short\ns|tip_1|One\ns|tip_2|Two",
			"strings_english.csv", "s|greeting|Hi;you\ns|tip_3|Three",
			"characters", "z|c_zombie|100|10|1.5" + new string('|', 15) + "chasing{Speed=2,MaxSpeed+10%}|Zombie;Tux|1;3;5|7",
			"characters_casual", "z|c_zombie|50" + new string('|', 20),
			"heroes", "h|h_brute|\"Brute\"|Big;guy|5|100|p_health",
			"levelPowerups", "p|p_health|More|MaxHealth|10%|icon",
			"effects", "e|e_bite|Target|||Health||-25%|1||2|||",
			"abilities", "a|a_bite|1|0|TargetAttack|human||2|||e_bite||es_blood||\na|a_scare|3" + new string('|', 12),
			"abilities.csv", "a|a_bite|2|0|TargetAttack|\"human;medic\"||2||!Dead|e_bite||es_blood||",
			"effectSpawners", "x|es_blood|Blood||||||Initial|\nx|es_dust|Dust" + new string('|', 7),
			"effectSpawners.csv", "x|es_blood|Blood|Splat|true|||||continious");

		// a later row with the same id takes the first one's place; short rows and blank ids are left out
		Assert.Equal(new[] { "greeting", "tip_1", "tip_2", "tip_3" }, StringDef.GetMultiple("greeting;tip_1;tip_2;tip_3").ConvertAll(d => d.UID));
		// The id is trimmed of spaces and quotes. The override text "Hi;you" comes back with ';'
		// turned into a newline.
		Assert.Equal("Hi\nyou", StringDef.GetString(" \"greeting\" "));
		// The "short" row has too few columns, so no def exists and an empty string is returned.
		Assert.Equal(string.Empty, StringDef.GetString("short"));
		// Matching uses a regular expression. The results follow table order, with the override's
		// tip_3 after the shipped rows.
		Assert.Equal(new List<string> { "One", "Two", "Three" }, StringDef.GetMatchingStrings("tip_[0-9]"));
		// Duplicates in the request are kept, so two ids give two entries.
		Assert.Equal(2, StringDef.GetMultiple("tip_2;tip_2").Count);

		CharacterDef l_zombie = CharacterDef.Get("c_zombie");
		Assert.Equal(-1, l_zombie.m_maxFleeCount);
		Assert.Equal(7, l_zombie.m_brainsssBucksValue);
		// Voice names are lowercased from "Zombie;Tux".
		Assert.Equal(new List<string> { "zombie", "tux" }, l_zombie.m_voiceBoxCharacters);
		// The weights "1;3;5" against two voices come back as 0.25 and 1, the running share of 1
		// and 3 out of 4. The third weight has no voice and is not counted.
		Assert.Equal(new List<float> { 0.25f, 1f }, l_zombie.m_voiceBoxCharacterWeights);
		Assert.Equal("chasing", l_zombie.m_allStateModifiers[0].State);
		// "Speed=2" sets an absolute value, while "MaxSpeed+10%" is relative and gives an amount
		// of 0.1.
		Assert.Equal(new[] { true, false }, l_zombie.m_allStateModifiers[0].ModEffects.ConvertAll(e => e.m_absolute).ToArray());
		Assert.Equal(0.1f, l_zombie.m_allStateModifiers[0].ModEffects[1].m_amount, 5);

		HeroDef l_brute = HeroDef.Get("h_brute");
		// Quotes are stripped from the name, and ';' in the description becomes a newline.
		Assert.Equal("Brute", l_brute.m_name);
		Assert.Equal("Big\nguy", l_brute.m_description);
		// The hero's p_health powerup has the MaxHealth stat, which maps to HealthScale.
		Assert.Equal(BrainsssPowerupType.HealthScale, l_brute.m_powerups[0].PowerupType);

		// EffectDef.Get returns a list of the rows with that id; the first one is taken here.
		EffectDef l_bite = EffectDef.Get("e_bite")[0];
		Assert.Equal(EffectArea.Target, l_bite.m_area);
		// "-25%" gives -0.25 with the percentage flag set.
		Assert.Equal(-0.25f, l_bite.m_amount);
		Assert.True(l_bite.m_percentage);

		List<AbilityDef> l_abilities = AbilityDef.Get("a_scare;a_none;a_bite");
		// The unknown a_none is dropped, and the rest keep the order of the request, not the table
		// order.
		Assert.Equal(new[] { "a_scare", "a_bite" }, l_abilities.ConvertAll(a => a.UID).ToArray());
		Assert.Equal(2f, l_abilities[1].CoolDown);
		// The quoted target list comes from the abilities.csv override row.
		Assert.Equal(new List<string> { "human", "medic" }, l_abilities[1].m_targetFilter);
		// The ability holds the same cached EffectDef instance that EffectDef.Get returns.
		Assert.Same(l_bite, l_abilities[1].Effects[0]);
		EffectSpawnerDef l_blood = l_abilities[1].EffectSpawners[0];
		// es_blood's values come from the override row: "Splat", "true" and "continious" are read
		// into the spawn name, flag and look-at type.
		Assert.Equal("Splat", l_blood.DestSpawn);
		Assert.True(l_blood.DelaySourceDist);
		Assert.Equal(LookatType.Continious, l_blood.DestLookatSource);
		Assert.Equal(new[] { "es_dust", "es_blood" }, EffectSpawnerDef.Get("es_dust;es_blood").ConvertAll(e => e.UID).ToArray());
		// a missing or empty row gives an invalid def with inert values
		Assert.False(new EffectSpawnerDef(null).IsValid);
		Assert.Equal(string.Empty, new EffectSpawnerDef(new List<string>()).UID);
		EffectDef l_none = new EffectDef();
		l_none.Set(new List<string>());
		Assert.False(l_none.IsValid);
		// An empty row also sets m_skipEvaluation, so the def has no effect when effects are
		// evaluated.
		Assert.True(l_none.m_skipEvaluation);
		l_none.Set(null);
		Assert.False(l_none.IsValid);

		// the casual table is read when casual mode is on at the first look-up
		BrainsssGlobals.CasualMode = true;
		// Clear forces a fresh look-up, and with CasualMode on it reads characters_casual, where
		// the zombie's health is 50 instead of 100.
		CharacterDef.Clear();
		Assert.Equal(50f, CharacterDef.Get("c_zombie").m_health);
	}

	[Fact]
	public void LevelTablesGroupLevelsIntoPhasesWithTheirPowerups()
	{
		// Four empty cells. The short level rows below are padded with them to reach the column
		// count the parser reads.
		const string c_pad = "||||";
		// p_bad has only its id and is rejected. The override gives p_speed the amount 20 without
		// '%', which turns its percentage off.
		Tables("levelPowerups", "p|p_health|More health|MaxHealth|10%|icon\np|p_speed|Faster|MaxSpeed|5%|icon\np|p_bad",
			"levelPowerups.csv", "p|p_speed|Fastest|MaxSpeed|20|icon",
			"levels", "1-1|L1|false|false|1|0|Convert;all||Lost|Won|p_health;;p_speed;p_none|50;75|4|timetrial|20|90|60|30|60|30|0|0\n"
				+ "1-2|L2|false|false|1|5" + c_pad + c_pad + c_pad + c_pad + "|\n2-1|L3|false|true|2|12" + c_pad + c_pad + c_pad + c_pad + "|",
			"levels.csv", "1-2|L2|false|false|1|6" + c_pad + c_pad + c_pad + c_pad + "|\n9|L9|true|false|1|0" + c_pad + c_pad + c_pad + c_pad + "|",
			"globals", "g|3|5|1.5|2");

		// GetAll keeps request order and drops ids it does not return: L9, whose row sits only in
		// the override file, is left out just like a missing id.
		Assert.Equal(new[] { "L3", "L1" }, LevelDef.GetAll("L3;L9;L1").ConvertAll(l => l.UID).ToArray());
		LevelDef l_first = LevelDef.Get("L1");
		Assert.Equal(LevelType.TimeTrial, l_first.Type);
		Assert.Equal("Convert\nall", l_first.Description);
		Assert.Equal(12, l_first.FailureZombiesDead.Count);
		// "p_health;;p_speed;p_none" loses the empty entry and the unknown p_none.
		Assert.Equal(new[] { "p_health", "p_speed" }, l_first.Powerups.ConvertAll(p => p.UID).ToArray());
		// Costs "50;75" line up with the kept powerups, so p_speed sits in slot 1 and costs 75.
		Assert.Equal(75, l_first.GetPowerupCost(LevelPowerupDef.Get("p_speed")));
		Assert.Equal(1, l_first.GetPowerupSlot(LevelPowerupDef.Get("p_speed")));
		// The level's time thresholds sort scores into levels 1 to 4. The optional flag changes
		// how 20 is graded.
		Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { l_first.GetScoreLevel(10), l_first.GetScoreLevel(30), l_first.GetScoreLevel(89.5f), l_first.GetScoreLevel(20, true) });
		Assert.Equal(20f, LevelPowerupDef.Get("p_speed").Amount);
		Assert.False(LevelPowerupDef.Get("p_speed").Percentage);
		Assert.Null(LevelPowerupDef.Get("p_bad"));

		// levels join their phase in table order; a phase needs the stars of its first level
		Assert.Equal(6, LevelDef.Get("L2").StarsNeeded);
		Assert.Equal("1-2", LevelDef.Get("L2").GetLevelNumberString());
		Assert.Equal(2, PhaseDef.Get(0).m_levels.Count);
		// Phase 0 takes its stars from L1, its first level, whose stars are 0.
		Assert.Equal(0, PhaseDef.Get(0).m_starsNeeded);
		Assert.True(PhaseDef.Get(1).m_comingSoon);
		// An index past the phase's levels gives an invalid def, not null.
		Assert.False(PhaseDef.Get(1).GetLevel(1).IsValid);
		Assert.Empty(PhaseDef.Get(2).m_levels);
		// L1, L2 and L3: the override row for L2 replaced the shipped one instead of adding a
		// fourth def.
		Assert.Equal(3, LevelDef.LevelDefs.Count);

		GlobalsDef.ParseGameData();
		Assert.Equal(new[] { 3f, 5f, 1.5f, 2f }, new[] { GlobalsDef.s_dropMin, GlobalsDef.s_dropMax, GlobalsDef.s_dropPickup, GlobalsDef.s_dropRange });
		// The new globals row is too short to parse.
		Tables("globals", "g|9");
		GlobalsDef.ParseGameData();
		// The short row leaves the values from the previous parse in place.
		Assert.Equal(3, GlobalsDef.s_dropMin);
		// A missing resource reads as an empty string.
		Assert.Equal(string.Empty, FileIO.Read("data/none"));
		// The resource path with its extension reads the globals table: one data row after the
		// header.
		Assert.Single(CSVIO.Read("data/globals.txt", 1, 1, ".txt"));
	}

	#endregion

	#region Collections and numbers

	[Fact]
	public void ArrayFuncComparesAndCombinesSets()
	{
		// Two nulls count as equal. Order matters, so {1,2} and {2,1} are not equal.
		Assert.True(ArrayFunc.AllEqual<int>(null, null));
		Assert.False(ArrayFunc.AllEqual(new List<int> { 1, 2 }, new List<int> { 2, 1 }));
		// True when every item of the second list is in the first; repeats of 2 do not matter, and
		// 3 is not in {1,2}.
		Assert.True(ArrayFunc.IsSubset(new List<int> { 1, 2 }, new List<int> { 2, 2, 2 }));
		Assert.False(ArrayFunc.IsSubset(new List<int> { 1, 2 }, new List<int> { 3 }));
		List<List<string>> l_sets = new List<List<string>> { new List<string> { "a", "b" }, new List<string> { "c", "d" } };
		// Combinations are the cartesian product in set order: a with c and d, then b with c and
		// d.
		Assert.Equal(new[] { "ac", "ad", "bc", "bd" }, ArrayFunc.GetAllCombinations(l_sets).ConvertAll(c => string.Concat(c)).ToArray());
		Assert.Equal(new[] { "c", "d" }, ArrayFunc.GetAllCombinations(l_sets.GetRange(1, 1)).ConvertAll(c => string.Concat(c)).ToArray());

		List<int> l_list = new List<int> { 1, 2 };
		// Items already in the list are skipped, but repeats inside the added list are not: {1,2}
		// plus {2,3,3} gives {1,2,3,3}.
		ArrayFunc.AddUnique(ref l_list, new List<int> { 2, 3, 3 });
		Assert.Equal(new List<int> { 1, 2, 3, 3 }, l_list);
		// Each listed item removes one occurrence: one 3 goes, and 9, which is absent, changes
		// nothing.
		ArrayFunc.Remove(ref l_list, new List<int> { 3, 9 });
		Assert.Equal(new List<int> { 1, 2, 3 }, l_list);
		Assert.False(ArrayFunc.AddUniqueConfirm(ref l_list, 1));
		List<int> l_none = null;
		// A null list is created and gets the item, which counts as an addition.
		Assert.True(ArrayFunc.AddUniqueConfirm(ref l_none, 5));
		Dictionary<string, int> l_dict = null;
		Assert.True(ArrayFunc.AddUniqueConfirm(ref l_dict, "a", 1));
		Assert.False(ArrayFunc.AddUniqueConfirm(ref l_dict, "a", 2));
		// Items of the first list found in the second keep their order and repeats: {2,4,2,3}
		// against {1,2,3} gives {2,2,3}.
		Assert.Equal(new List<int> { 2, 2, 3 }, ArrayFunc.Shared(new List<int> { 2, 4, 2, 3 }, l_list));
		Assert.True(l_list.HasShared(new List<int> { 9, 3 }));
		int[] l_array = { 4, 5, 6 };
		// Only the first two entries are searched: 5 at index 1 is found, 6 at index 2 is not.
		Assert.True(ArrayFunc.Contains(ref l_array, 5, 2, false));
		Assert.False(ArrayFunc.Contains(ref l_array, 6, 2, false));
	}

	[Fact]
	public void ArrayFuncCutsJoinsSortsAndScales()
	{
		int[] l_nums = { 1, 2, 3 };
		// The end is clamped: start 1 with count 9 gives {2,3}, and a start past the end gives an
		// empty array.
		Assert.Equal(new[] { 2, 3 }, ArrayFunc.GetRange(l_nums, 1, 9));
		Assert.Empty(ArrayFunc.GetRange(l_nums, 5, 1));
		// Each added item has a flag, and only 5, flagged true, is appended.
		Assert.Equal(new[] { 1, 2, 3, 5 }, ArrayFunc.CombineArray(l_nums, new[] { 4, 5 }, new[] { false, true }));
		Assert.Equal(new[] { 0, 1, 2, 3 }, ArrayFunc.AddToArrayStart(l_nums, 0));
		// An empty addition returns the same array instance, not a copy.
		Assert.Same(l_nums, ArrayFunc.CombineArray(l_nums, new int[0]));
		Assert.Equal(new[] { 2, 3 }, ArrayFunc.TrimFirst(l_nums));
		// Entries flagged false are dropped.
		Assert.Equal(new[] { 1, 3 }, ArrayFunc.CleanUpArray(l_nums, new[] { true, false, true }));
		List<string> l_values = new List<string> { "c", "a", "b" };
		List<float> l_keys = new List<float> { 3f, 1f, 2f };
		// The values are reordered by their keys, while the key list itself keeps its order, so
		// l_keys[0] is still 3.
		ArrayFunc.Sort(l_keys, ref l_values);
		Assert.Equal(new List<string> { "a", "b", "c" }, l_values);
		Assert.Equal(3f, l_keys[0]);
		List<int> l_scaled = new List<int> { 10, 15, 20 };
		// The list's own min and max map onto 0..100: 10 gives 0, 15 gives 50 and 20 gives 100.
		ArrayFunc.ScaleList(ref l_scaled, 0, 100);
		Assert.Equal(new List<int> { 0, 50, 100 }, l_scaled);
		List<float> l_padded = null;
		// A null list is created and padded to three 1s. Doubled, they total 6.
		ArrayFunc.Pad(ref l_padded, 3, 1f);
		ArrayFunc.Multiply(ref l_padded, 2f);
		Assert.Equal(6f, ArrayFunc.Total(l_padded));
		int[] l_shuffled = ArrayFunc.NewSequenceArray(20);
		// Sorting after the shuffle checks that it only permutes the array: all 20 numbers are
		// still there, once each.
		ArrayFunc.Shuffle(l_shuffled);
		Array.Sort(l_shuffled);
		Assert.Equal(ArrayFunc.NewSequenceArray(20), l_shuffled);
		List<GameObject> l_objects = new List<GameObject> { new GameObject("kept"), new GameObject("gone") };
		// DestroyImmediate makes the object compare equal to null under Unity's rules, which is
		// what RemoveNulls drops.
		UnityEngine.Object.DestroyImmediate(l_objects[1]);
		ArrayFunc.RemoveNulls(l_objects);
		Assert.Single(l_objects);
	}

	/// <summary>
	/// Minimal path node; only the positions matter for GetLength.
	/// </summary>
	class Stop : IPathNode<Stop>
	{
		public List<Stop> Connections { get { return null; } }
		public Vector3 Position { get; set; }
		public bool Invalid { get { return false; } }
	}

	class Spot : IPosition
	{
		public Vector3 Position { get; set; }
	}

	[Fact]
	public void NumberBoolColourNullAndPointHelpersKeepTheirRules()
	{
		// 5 lies halfway along 0..10, which maps to halfway along 50..100: 75.
		Assert.Equal(75f, FloatFunc.GetScaled(5f, 0f, 10f, 50f, 100f));
		// 7 snaps to the nearest multiple of 5, because 7 / 5 = 1.4 rounds to 1.
		Assert.Equal(5f, FloatFunc.Snap(7f, 5f));
		// A zero step returns the value unchanged instead of dividing by zero.
		Assert.Equal(7.3f, FloatFunc.Snap(7.3f, 0f));
		// Each component snaps on its own: 0.4 goes to 0 and -1.6 goes to -2.
		Assert.Equal(new Vector3(1f, 0f, -2f), new Vector3(1.2f, 0.4f, -1.6f).Snap(1f));

		List<bool> l_bits = new List<bool> { true, false, true };
		// The count comes first, then one digit per bool.
		Assert.Equal("3:101", BoolHelper.ListToBinaryString(l_bits));
		Assert.Equal(l_bits, BoolHelper.ListFromBinaryString("3:101"));
		// An empty list writes a string that reads back as null, not as an empty list.
		Assert.Null(BoolHelper.ListFromBinaryString(BoolHelper.ListToBinaryString(new List<bool>())));
		// A count that disagrees with the digits gives null.
		Assert.Null(BoolHelper.ListFromBinaryString("4:101"));
		// Without a count prefix the result is an empty list.
		Assert.Empty(BoolHelper.ListFromBinaryString("101"));
		Assert.True(2.FromBinary());

		Assert.Equal(new Color(1f, 0f, 0f, 0.5f), ColorHelper.Red(0.5f));
		Assert.Equal(Color.magenta, ColorHelper.Convert(null));
		// Missing components are filled with 1, so the two values give blue and alpha of 1.
		Assert.Equal(new Color(0.1f, 0.2f, 1f, 1f), ColorHelper.Convert(new[] { 0.1f, 0.2f }));

		Assert.Equal(2, NullHelper.GetValidCount(new List<string> { "a", null, "b" }));
		// 3 is past the end of a three-item array, and a null array has no valid index.
		Assert.False(NullHelper.ValidIndex(new[] { 1, 2, 3 }, 3));
		Assert.False(NullHelper.ValidIndex<int>((int[])null, 0));
		Assert.True(NullHelper.ZeroArrayHalt(new int[0]));
		Assert.True(NullHelper.ZeroArray(new List<int>()));
		Assert.True(NullHelper.ZeroArray(new int[0], false));
		Assert.True(NullHelper.ZeroArray((List<int>)null));
		Assert.False(NullHelper.ZeroArray(new List<int> { 1 }));

		List<Vector3> l_square = new List<Vector3> { new Vector3(1f, 0f, 1f), Vector3.zero, new Vector3(-1f, 0f, 1f), new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, -1f), new Vector3(1f, 0f, -1f) };
		// Over six points, x sums to 1 and z sums to 0, so the average is (1/6, 0, 0).
		Assert.Equal(new Vector3(1f / 6f, 0f, 0f), l_square.GetAverage());
		// Boundary points around the up axis: the four corners. The centre and the edge midpoint
		// (1, 0, 0) are left out.
		List<Vector3> l_hull = l_square.GetBoundryPoints(Vector3.up);
		Assert.Equal(4, l_hull.Count);
		Assert.DoesNotContain(Vector3.zero, l_hull);
		Assert.DoesNotContain(new Vector3(1f, 0f, 0f), l_hull);
		List<Vector3> l_around = new List<Vector3> { Vector3.right, new Vector3(-1f, 0f, 0f), Vector3.forward, Vector3.back }.OrderVerts();
		// The points come back in angular order around the centre, starting from back.
		Assert.Equal(new List<Vector3> { Vector3.back, Vector3.right, Vector3.forward, new Vector3(-1f, 0f, 0f) }, l_around);
		List<Stop> l_path = new List<Stop> { new Stop(), new Stop { Position = new Vector3(3f, 4f, 0f) }, new Stop { Position = new Vector3(3f, 4f, 2f) } };
		// The segments are 5 long, from (0,0,0) to (3,4,0), and 2 long, from there to (3,4,2), for
		// a total of 7.
		Assert.Equal(7f, l_path.GetLength());
		Assert.Equal(new List<Vector3> { Vector3.one }, new List<Spot> { new Spot { Position = Vector3.one } }.GetPositions());
	}

	#endregion

	#region Geometry

	[Fact]
	public void OrientedBoxesOverlapSplitAndPushApart()
	{
		OBB2D l_box = new OBB2D(Vector2.zero, 2f, 2f), l_right = new OBB2D(new Vector2(1.5f, 0f), 2f, 2f), l_left = new OBB2D(new Vector2(-1.5f, 0f), 2f, 2f);
		// An empty overlap starts at float.MaxValue, so the first axis tested always lowers it.
		Assert.Equal(float.MaxValue, new OBB2DOverlap().Min);
		OBB2DOverlap l_overlap = new OBB2DOverlap();
		Assert.True(l_box.Overlaps(l_right, ref l_overlap));
		// Boxes 2 wide at x 0 and x 1.5 overlap by 2 - 1.5 = 0.5. The reported depth is 0.501, so
		// pushing by it leaves a small gap.
		Assert.Equal(0.501f, l_overlap.Min, 4);
		Assert.Equal(Vector2.right, l_overlap.axisNormalized);
		// At x 2.1 there is a 0.1 gap, so no overlap.
		Assert.False(l_box.Overlaps(new OBB2D(new Vector2(2.1f, 0f), 2f, 2f)));
		// The offset moves the box out along the overlap axis, away from the wall at +1.5.
		Assert.Equal(-0.501f, OBB2DCollision.GetOffset(l_box, new[] { l_right }).x, 4);

		// a move into a wall is pushed out of it; with walls on both sides it goes back to where it came from
		Vector2 l_result = Vector2.zero;
		Assert.True(OBB2DCollision.QueryMoveToVec2(l_box, Vector2.zero, new Vector2(-3f, 0f), new[] { l_right }, ref l_result));
		Assert.Equal(-0.501f, l_result.x, 4);
		Assert.True(OBB2DCollision.QueryMoveToVec2(l_box, Vector2.zero, new Vector2(0f, 3f), new[] { l_right, l_left }, ref l_result));
		Assert.Equal(new Vector2(0f, 3f), l_result);
		Vector3 l_result3 = Vector3.zero;
		// With no wall in the way the call returns false, and it still writes a position into the
		// result.
		Assert.False(OBB2DCollision.QueryMoveToVec3(new OBB2D(new Vector3(0f, 5f, 9f), 2f), new Vector3(0f, 5f, 9f), Vector3.zero, new[] { l_right }, ref l_result3));
		Assert.Equal(new Vector3(0f, 0f, 9f), l_result3);

		// angles in radians either way round; Min and Max bound the turned corners
		OBB2D l_turned = new OBB2D(Vector2.zero, 2f, 2f, -Mathf.PI / 4f);
		// Half the diagonal of a 2x2 square is √2, so the turned box reaches x = -√2.
		Assert.Equal(-Mathf.Sqrt(2f), l_turned.Min.x, 4);
		l_box.Rotate(Mathf.PI / 4f);
		// A square turned by +45° and by -45° has the same corners, so both give the same bounds.
		Assert.Equal(l_turned.Min, l_box.Min);
		GameObject l_go = new GameObject("Box");
		l_go.transform.localScale = new Vector3(2f, 1f, 4f);
		l_go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		OBB2D l_fromTransform = new OBB2D(l_go.transform);
		// The 90° turn about y is read as an angle of π/2 radians, and the x and z scales become
		// the box's size (2, 4).
		Assert.Equal(Mathf.PI / 2f, l_fromTransform.Angle, 4);
		Assert.Equal(new Vector2(2f, 4f), l_fromTransform.Scale);

		OBB2D l_big = new OBB2D(Vector2.zero, 4f, 4f);
		// A point on the corner counts as inside.
		Assert.True(l_big.Within(new Vector2(2f, 2f)));
		// An inner point cuts the box into four.
		Assert.Equal(4, OBB2D.Split(l_big, new Vector2(1f, 1f)).Length);
		OBB2D[] l_halves = OBB2D.Split(l_big, new Vector2(-2f, 0f));
		// A point on the left edge cuts only across, giving two 4x2 halves.
		Assert.Equal(new[] { new Vector2(4f, 2f), new Vector2(4f, 2f) }, new[] { l_halves[0].Scale, l_halves[1].Scale });
		// A corner point cuts nothing, so the box comes back whole.
		Assert.Single(OBB2D.Split(l_big, new Vector2(2f, 2f)));
		OBB2D l_merged = new OBB2D(new List<OBB2D> { new OBB2D(new Vector2(1f, 0f), 2f), new OBB2D(new Vector2(5f, 0f), 2f) });
		// Boxes 2 wide at x 1 and x 5 span 0..6, so the merged box has centre 3 and width 6.
		Assert.Equal(new Vector2(3f, 0f), l_merged.Center);
		Assert.Equal(6f, l_merged.Width);
	}

	#endregion

	#region Scene map

	[Fact]
	public void SceneMapRoundTripKeepsFallbackFirst()
	{
		Scene.Clear();
		Scene.Set("Level_1_1", "mobile", "Assets/Levels/L11_mobile.unity", false);
		// The last argument marks the fallback entry, which is used for keys that have no scene of
		// their own.
		Scene.Set("Level_1_1", "default", "Assets/Levels/L11.unity", true);
		// The serialised map must bring back both entries and the fallback mark.
		string l_data = Scene.GetDataStrings();

		Scene.Clear();
		Scene.SetFromDataString(l_data);

		// Name and key are matched without regard to case. The load name is the file name without
		// its folder and extension.
		Assert.Equal("L11_mobile", Scene.GetLoadName("level_1_1", "MOBILE", true));
		Assert.Equal("L11", Scene.GetLoadName("Level_1_1", "tablet", true));
		// With the fallback turned off, an unknown key gives an empty string.
		Assert.Equal(string.Empty, Scene.GetLoadName("Level_1_1", "tablet", false));
	}

	[Fact]
	public void SceneMapLoadsItsFileAndFindsScenesByNameKeyAndPath()
	{
		Tables();
		Directory.CreateDirectory(Path.Combine(m_dataPath, "res", "data", "BuildSettingsScenes"));
		// Tab-separated, quoted fields. The "not a scene" line is skipped without stopping the
		// rest of the file.
		File.WriteAllText(Path.Combine(m_dataPath, "res", "data", "BuildSettingsScenes", "_BuildSceneData_.txt"),
			"\t1\t\"Menu\"\t\"default\"\t1\t\"Assets/Menu.unity\"\nnot a scene\n\t1\t\"Flat\"\t\"default\"\t1\t\"Flat.unity\"\n");

		Assert.Equal("Menu", Scene.GetLoadName("MENU", "tablet", true));
		// Flat's path has no folder: it yields no load name, yet GetPath still returns the stored
		// path.
		Assert.Equal(string.Empty, Scene.GetLoadName("Flat", "default", true));
		Assert.Equal("Flat.unity", Scene.GetPath("Flat", "default", false));
		Assert.Equal(string.Empty, Scene.GetPath("Nope", "default", true));
		// "Default" replaces the "default" entry read from the file, because keys match without
		// regard to case.
		Scene.Set("Menu", "Default", "Assets/Menu2.unity", false);
		// An empty key is ignored.
		Scene.Set("Menu", "", "Assets/Ignored.unity", false);
		Assert.Equal(new List<string> { "Assets/Menu2.unity" }, Scene.Get("menu").GetScenePaths());
		Assert.Same(Scene.Get("Menu"), Scene.GetFromPath("Assets/Menu2.unity"));
		// The replaced path no longer maps to the scene.
		Assert.Null(Scene.GetFromPath("Assets/Menu.unity"));
		Scene.Set("Menu", "mobile", "Assets/MenuM.unity", true);
		// A later fallback entry takes over for unknown keys.
		Assert.Equal("MenuM", Scene.GetLoadName("Menu", "tablet", true));
	}

	#endregion

	#region Save store

	[Fact]
	public void SaveStoreKeepsTypedValuesThroughItsFiles()
	{
		string l_main = Path.Combine(m_dataPath, "brainsss.dat");
		DateTime l_when = new DateTime(2020, 1, 2, 3, 4, 5);
		SaveGameData.SetInt("i", 5);
		SaveGameData.SetFloat("f", 1.5f);
		SaveGameData.SetBool("b", true);
		SaveGameData.SetString("s", "a!b\tc");
		SaveGameData.SetDateTime("d", l_when);
		// Stored as a string, so reading it as an int below gives the default.
		SaveGameData.SetString("bad", "x");
		SaveGameData.ForceSave();
		// Not saved, so the reload below discards it and i reads 5 again.
		SaveGameData.SetInt("i", 6);
		SaveGameData.LoadData();

		Assert.Equal(5, SaveGameData.GetInt("i", 0));
		Assert.Equal(1.5f, SaveGameData.GetFloat("f", 0f));
		Assert.True(SaveGameData.GetBool("b", false));
		Assert.Equal("a!b\tc", SaveGameData.GetString("s", ""));
		Assert.Equal(l_when, SaveGameData.GetDateTime("d", DateTime.MinValue));
		Assert.Equal(7, SaveGameData.GetInt("bad", 7));
		Assert.Equal(3, SaveGameData.GetInt("none", 3));

		// no cloud here: a cloud load keeps what is stored on the device
		SaveGameData.SaveDataCloud();
		SaveGameData.LoadDataCloud();
		Assert.Equal(5, SaveGameData.GetInt("i", 0));

		// an empty main file falls back to the backup that each save writes first
		SaveGameData.ForceSave();
		File.WriteAllText(l_main, "");
		SaveGameData.LoadData();
		Assert.Equal(5, SaveGameData.GetInt("i", 0));

		// a patch file is merged once and deleted
		File.WriteAllText(Path.Combine(m_dataPath, "brainsssUpdated.dat"), "1!i9\nno pair");
		SaveGameData.LoadPatch();
		Assert.Equal(9, SaveGameData.GetInt("i", 0));
		Assert.False(SaveGameData.FileExists("brainsssUpdated.dat"));
		// ...also when merged before the store's first load
		ForgetTables();
		File.WriteAllText(Path.Combine(m_dataPath, "brainsssUpdated.dat"), "1!i8");
		SaveGameData.LoadDataPatch();
		Assert.Equal(8, SaveGameData.GetInt("i", 0));
		Assert.Contains("1!i8", File.ReadAllText(l_main));

		// a delayed save waits its real time; many in a row make one write
		SaveGameData.SetInt("late", 1);
		// The later, longer Save(2f) does not put off the write that Save(0.5f) set: nothing is
		// written at 0.3 s, and the value is there by 0.6 s.
		SaveGameData.Save(0.5f);
		SaveGameData.Save(2f);
		Run(0.3f);
		Assert.DoesNotContain("late", File.ReadAllText(l_main));
		Run(0.3f);
		Assert.Contains("4!late1", File.ReadAllText(l_main));

		// data of another version is dropped
		File.WriteAllText(l_main, "4!dvs_0.9\n1!i5");
		SaveGameData.LoadData();
		Assert.Equal(-1, SaveGameData.GetInt("i", -1));
		// The store records its own version after the load.
		Assert.Equal("1.0.0", SaveGameData.GetString("dvs_", ""));

		SaveGameData.CopyFile("brainsss.dat", "copy.dat", true);
		SaveGameData.ClearFile("copy.dat");
		// A cleared file exists but is empty, so it reads as "" and not as the default.
		Assert.Equal(string.Empty, SaveGameData.ReadFileData("copy.dat", "none"));
		SaveGameData.DeleteFile("copy.dat");
		// A deleted file reads as the given default.
		Assert.Equal("none", SaveGameData.ReadFileData("copy.dat", "none"));
		// deleting everything before the store's first load, and the next load finds nothing
		SaveGameData.SetInt("i", 4);
		SaveGameData.ForceSave();
		// The cached store is cleared first, so DeleteAll runs before any load. It still empties
		// the main file on disk.
		ForgetTables();
		SaveGameData.DeleteAll();
		Assert.Equal(string.Empty, File.ReadAllText(l_main));
		SaveGameData.LoadData();
		Assert.Equal(-1, SaveGameData.GetInt("i", -1));
	}

	[Fact]
	public void UserStatsKeepCountersPerLevelModeAndPhase()
	{
		BrainsssUserStats.Initialize();
		// The first Initialize creates an ID, and the second one below keeps it.
		string l_id = BrainsssUserStats.ID;
		Assert.NotEqual(string.Empty, l_id);
		// On a first run there is no earlier ID to report.
		Assert.Equal("[UNKNOWN]", BrainsssUserStats.PreviousID);
		Assert.Equal(BrainsssGlobals.Version(), BrainsssUserStats.AppVersion);
		BrainsssUserStats.Initialize();
		Assert.Equal(l_id, BrainsssUserStats.ID);

		// Toggled from its default of false, so it reads true.
		BrainsssUserStats.ToggleValue(BrainsssUserStats.GlobalKeys.leftHanded, false);
		Assert.True(BrainsssUserStats.LeftHanded);
		BrainsssUserStats.SetValue(BrainsssUserStats.GlobalKeys.soundVolume, 0.5f);
		Assert.Equal(0.5f, BrainsssUserStats.SoundVolume);
		BrainsssUserStats.IncLevelCounter("L1", 2, BrainsssUserStats.LevelKeys.playCount);
		BrainsssUserStats.IncLevelCounter("L1", 2, BrainsssUserStats.LevelKeys.playCount);
		// Two increments of 2 accumulate to 4 in one save-store int.
		Assert.Equal(4, SaveGameData.GetInt("2001_L1", 0));
		BrainsssUserStats.IncLevelCounter("L1", 1.5f, BrainsssUserStats.LevelKeys.bestTime);
		// Increasing bestTime from the default 0 by 1.5 reads back 1.5.
		Assert.Equal(1.5f, BrainsssUserStats.GetLevelCounter("L1", 0f, BrainsssUserStats.LevelKeys.bestTime));
		BrainsssUserStats.SetPhaseEntered(7, true);
		Assert.True(SaveGameData.GetBool("1001_0007", false));
		// Pack 0 counts as bought and pack 3 does not.
		Assert.True(BrainsssUserStats.GetPhasePackBought(0));
		Assert.False(BrainsssUserStats.GetPhasePackBought(3));

		// stars are kept per game mode
		BrainsssUserStats.SetLevelStarsCollected("L1", 2);
		BrainsssUserStats.TotalStarsCollected = 2;
		BrainsssGlobals.CasualMode = true;
		BrainsssUserStats.SetLevelStarsCollected("L1", 3);
		// In casual mode the level holds 3 stars, while the strategy count read below stays 2.
		Assert.Equal(3, BrainsssUserStats.GetLevelStarsCollected("L1", 0));
		Assert.Equal(2, BrainsssUserStats.GetLevelStarsCollectedStrategy("L1", 0));
		// The total of 2 was set in strategy mode, so casual mode reads its own total of 0.
		Assert.Equal(0, BrainsssUserStats.TotalStarsCollected);

		BrainsssUserStats.Total1000BoughtBrainsssBucks += 1;
		// This counter is in thousands: one more gives 1000 bought bucks.
		Assert.Equal(1000, BrainsssUserStats.TotalBoughtBrainsssBucks);
		BrainsssUserStats.TotalBrainsssBucks = 3000;
		// Reaching 3000 sets the flag as a side effect.
		Assert.True(BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.had3kBrainsssBucks, false));

		// obfuscated flags: stored as a number in a band, read back as set
		Assert.False(BrainsssUserStats.FullGameBought);
		// Fifty alternating writes: each read must return the value just written, while the stored
		// text keeps the form of one digit, a point and six digits.
		for (int i = 0; i < 50; i++)
		{
			bool l_value = i % 2 == 0;
			BrainsssUserStats.SuperStar = l_value;
			Assert.Equal(l_value, BrainsssUserStats.SuperStar);
			Assert.Matches(@"^\d\.\d{6}$", SaveGameData.GetString("6", ""));
		}
	}

	[Fact]
	public void UserQueryAsksOnlyAfterEnoughCallsAndTime()
	{
		// A query with no count or time asks at once.
		Assert.True(UserQuery.Query("any"));
		Assert.False(UserQuery.Query("rate", 2));
		Assert.False(UserQuery.Query("rate", 2));
		// With a count of 2, the first two calls return false and the third asks. The count then
		// starts over, so the fourth call is false again.
		Assert.True(UserQuery.Query("rate", 2));
		Assert.False(UserQuery.Query("rate", 2));
		// The first timed call starts the wait, so it does not ask.
		Assert.False(UserQuery.Query("remind", 60f));
		// The last-asked time is kept in the save store. Moving it 61 minutes back gets past the
		// 60f wait.
		SaveGameData.SetDateTime("uql_remind", DateTime.Now.AddMinutes(-61));
		Assert.True(UserQuery.Query("remind", 60f));
		// Asking resets the time, so an immediate repeat returns false.
		Assert.False(UserQuery.Query("remind", 60f));
	}

	#endregion
}
