using UnityEngine;
using System.Collections.Generic;
using MitaRa.IO;

/// <summary>
/// A comic that is unlocked at a given phase.
/// </summary>
public class Comic
{
	/// <summary>
	/// Is this comic valid?
	/// </summary>
	private bool m_valid = false;
	/// <summary>
	/// The unique ID of the comic.
	/// </summary>
	private string m_UID = null;
	/// <summary>
	/// The phase the comic should be unlocked by. Forget the UID's, they're lame.
	/// </summary>
	private int m_phase = -1;
	/// <summary>
	/// The images to use for this comic.
	/// </summary>
	private List<string> m_comicImages = null;
	/// <summary>
	/// The unlocked icon for the comic.
	/// </summary>
	private string m_comicUnlockIcon = null;

	/// <summary>
	/// Stores of the comic defs.
	/// </summary>
	private static List<Comic> s_comicDefs = null;
	/// <summary>
	/// Stores the data for the comics.
	/// </summary>
	private static List<List<string>> s_gameData = null;
	/// <summary>
	/// Have we parsed the data in this def yet?
	/// </summary>
	private static bool s_parsedData = false;
	/// <summary>
	/// Have we parsed the user's save data for this def?
	/// </summary>
	private static bool s_parsedUserData = false;

	#region Constructors
	/// <summary>
	/// Initializes the def
	/// </summary>
	/// <param name="inData"> The column data of the comic. </param>
	public Comic( List<string> inData )
	{

		m_valid = true;
		// At least four columns are needed: UID, phase, images and unlock icon.
		if (inData == null || inData.Count < 4)
			m_valid = false;

		if (m_valid)
		{
			m_UID = inData[0];
			if (m_UID.Trim() == string.Empty)
				m_valid = false;
		}

		// An invalid def carries an empty UID and phase -1, and ParseGameData skips it.
		if (!m_valid)
		{
			m_valid = false;
			m_UID = string.Empty;
			m_phase = -1;
			m_comicImages = null;
			m_comicUnlockIcon = string.Empty;
			return;
		}

		// The CSV phase is 1-based and is stored 0-based. Example: "3" becomes 2, and an
		// unparseable value becomes -2.
		m_phase = CSVHelper.ParseInt(inData[1], -1) - 1; // We -1 because we couldn't figure out how to update the phases in the CSV files.
		m_comicImages = CSVHelper.ParseStringList(inData[2], new List<string>());
		m_comicUnlockIcon = CSVHelper.ParseString(inData[3]);
	}
	#endregion

	#region Properties
	/// <summary>
	/// Gets if this def is valid.
	/// </summary>
	public bool IsValid
	{
		get
		{
			return m_valid;
		}
	}

	/// <summary>
	/// Gets the UID of this comic.
	/// </summary>
	public string UID
	{
		get
		{
			return m_UID;
		}
	}

	/// <summary>
	/// Gets the phase for this def.
	/// </summary>
	public int Phase
	{
		get
		{
			return m_phase;
		}
	}

	/// <summary>
	/// Gets the comic images
	/// </summary>
	public List<string> ComicImages
	{
		get
		{
			return m_comicImages;
		}
	}

	/// <summary>
	/// Gets the icon for the comic unlock
	/// </summary>
	public string ComicUnlockIcon
	{
		get
		{
			return m_comicUnlockIcon;
		}
	}

	#endregion
	/// <summary>
	/// Sets the game data for all the comics.
	/// </summary>
	/// <param name="inString"> All of the data of the comics. </param>
	public static void SetGameData(List<List<string>> inString)
	{
		s_gameData = inString;
	}

	/// <summary>
	/// Appends comic data from somewhere to the comic data
	/// </summary>
	/// <param name="p_data"> The data to add </param>
	public static void AppendGameData(List<List<string>> p_data)
	{
		if (s_gameData == null)
			s_gameData = new List<List<string>>();

		s_gameData.AddRange(p_data);
	}

	/// <summary>
	/// Has to be called to parse in this def.
	/// </summary>
	public static void ParseGameData()
	{
		if (s_parsedData)
			return;

		// The flag is set before parsing, so later calls never parse again, even if this pass
		// produced nothing.
		s_parsedData = true;

		// SetGameData replaces any data appended earlier. User rows are appended after the base
		// rows.
		SetGameData(CSVIO.Read("data/comics", 1, 1));

		// User rows come after the base rows, so the replacement below lets them override base
		// rows with the same UID.
		ParseUserData();

		s_comicDefs = new List<Comic>();
		List<string> foundUIDs = new List<string>();
		for (int i = 0; i < s_gameData.Count; i++)
		{
			Comic newDef = new Comic(s_gameData[i]);

			if (!newDef.IsValid)
				continue;

			// On a duplicate UID, the later row replaces the earlier one in place, keeping the
			// first position.
			int indexOf = foundUIDs.IndexOf(newDef.UID);

			if (indexOf == -1)
			{
				s_comicDefs.Add(newDef);
				foundUIDs.Add(newDef.UID);
			}
			else
			{
				s_comicDefs[indexOf] = newDef;
			}
		}
	}

	/// <summary>
	/// Parses the user data - this data can be downloaded from a server and is likely to be overridden.
	/// </summary>
	public static void ParseUserData()
	{
		if (s_parsedUserData)
			return;

		// This runs at most once, so the user rows are never appended twice.
		s_parsedUserData = true;

		string fileName = "comics.csv";
		string data = CryptoHelper.Decrypt(SaveGameData.ReadFileData(fileName, string.Empty));

		AppendGameData(CSVIO.ReadString(data, 1, 1));
	}

	/// <summary>
	/// retrieves a comic associated with a phase
	/// </summary>
	/// <param name="p_phase"> The phase we're looking for the comic of </param>
	/// <returns> The comic associated with the phase specified </returns>
	public static Comic GetPhaseComic(int p_phase)
	{
		if (!s_parsedData)
			ParseGameData();

		if (s_comicDefs == null || s_comicDefs.Count == 0)
			return null;

		// The first comic with a matching phase wins. Null is returned if there is none.
		foreach (Comic def in s_comicDefs)
		{
			if (def.Phase == p_phase)
				return def;
		}

		return null;
	}

	/// <summary>
	/// Gets any comics from a single string of UIDs.
	/// </summary>
	/// <param name="inString"> The string of UIDs to look for. </param>
	/// <returns> The defs of each comic found. </returns>
	public static List<Comic> Get(string inString)
	{
		if (!s_parsedData)
			ParseGameData();

		// if there aren't any def,. return an empty list
		if (s_comicDefs == null || s_comicDefs.Count == 0)
			return new List<Comic>();

		List<string> strings = CSVHelper.CleanAndSplitString(inString);
		List<Comic> outList = new List<Comic>();

		// search for each value in the string
		for (int i = 0; i < strings.Count; i++)
		{
			bool found = false;
			foreach (Comic def in s_comicDefs)
			{
				if (def.m_UID == strings[i])
				{
					outList.Add(def);
					found = true;
					break;
				}
			}

			if (!found)
				GlobalDebug.LogWarning("No comic \"" + strings[i] + "\" found!");
		}

		return outList;
	}
}
