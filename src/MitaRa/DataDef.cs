using System;
using System.Collections.Generic;
using MitaRa.IO;

namespace MitaRa
{
    /// <summary>
    /// The base class for data definitions.
    /// </summary>
    public abstract class DataDef
    {
        /// <summary>
        /// Is this given def valid?
        /// </summary>
        bool m_valid;

        /// <summary>
        /// The unique id of this def.
        /// </summary>
        string m_UID;

		/// <summary>
		/// Sets the data for this def.
		/// </summary>
		/// <param name="p_data"> The set of strings that contains the column data. </param>
		public abstract void Set(List<string> p_data);

        #region Properties
        /// <summary>
        /// Gets or sets if this def is valid.
        /// </summary>
        public bool IsValid
        {
            get { return m_valid; }
            set { m_valid = value; }
        }

        /// <summary>
        /// Gets or sets the def's UID.
        /// </summary>
        public string UID
        {
            get { return m_UID; }
            set { m_UID = value; }
        }
        #endregion

        #region (Static) Def Parser Helpers

		/// <summary>
		/// Parses a text asset into an instance of itself.
		/// </summary>
		/// <typeparam name="T"> The type to parse into </typeparam>
		/// <param name="p_baseTextAsset"> The base text asset to parse into the defs </param>
		/// <param name="o_instancedDefs"> The defs that have been parsed from the text asset and user data. </param>
        public static void ParseGameData<T>(string p_baseTextAsset, out List<T> o_instancedDefs) where T : DataDef, new()
        {
            // By convention the asset is "data/<name>" and the user file is "<name>.csv". Example:
            // "comics" gives "data/comics" and "comics.csv".
            ParseGameData<T>("data/" + p_baseTextAsset, p_baseTextAsset + ".csv", out o_instancedDefs);
        }

		/// <summary>
		/// Parses a text asset into an instance of itself.
		/// </summary>
		/// <typeparam name="T"> The type to parse into </typeparam>
		/// <param name="p_textAsset"> The text asset to parse into the defs </param>
		/// <param name="p_userDataPath"> The user data path to fetch data for this set of defs. </param>
		/// <param name="o_instancedDefs"> The defs that have been parsed from the text asset and user data. </param>
		public static void ParseGameData<T>(string p_textAsset, string p_userDataPath, out List<T> o_instancedDefs) where T : DataDef, new()
		{
			List<List<string>> sourceData = CSVIO.Read(p_textAsset, 1, 1);
			// User rows are appended after the base rows, so they win on duplicate UIDs below.
			ParseUserData(p_userDataPath, ref sourceData);

			o_instancedDefs = new List<T>();
			List<string> foundUIDs = new List<string>();

			for (int i = 0; i < sourceData.Count; i++)
			{
				// The new() constraint allows parameterless construction. Set must fill IsValid
				// and UID, or the row is skipped or merged wrongly.
				T newDef = Activator.CreateInstance<T>();
				newDef.Set(sourceData[i]);

				if (!newDef.IsValid)
					continue;
				
				// On a duplicate UID, the later def replaces the earlier one in place, keeping the
				// first position.
				int indexOf = foundUIDs.IndexOf(newDef.UID);

				if (indexOf == -1)
				{
					o_instancedDefs.Add(newDef);
					foundUIDs.Add(newDef.UID);
				}
				else
				{
					o_instancedDefs[indexOf] = newDef;
				}
			}
		}

		/// <summary>
		/// Parses the user data - this data can be downloaded from a server and is likely to be overridden.
		/// </summary>
		private static void ParseUserData(string p_userDataPath, ref List<List<string>> r_sourceData)
		{
			// Passing by ref lets a null source become an empty list before user rows are added.
			if (r_sourceData == null)
				r_sourceData = new List<List<string>>();

			string data = CryptoHelper.Decrypt(SaveGameData.ReadFileData(p_userDataPath, string.Empty));

			r_sourceData.AddRange(CSVIO.ReadString(data, 1, 1));
		}

		/// <summary>
		/// Adds a def to the collection of defs
		/// </summary>
		/// <typeparam name="T"> The type of def to add </typeparam>
		/// <param name="p_newDef"> The def to add </param>
		/// <param name="r_defs"> The set of defs to add it to. </param>
		public static void Add<T>(T p_newDef, ref List<T> r_defs) where T : DataDef, new()
		{
			if (r_defs == null)
				r_defs = new List<T>();
			else if (r_defs.Contains(p_newDef))
			{
				return;
			}

			r_defs.Add(p_newDef);
		}

		/// <summary>
		/// Checks if a def exists
		/// </summary>
		/// <typeparam name="T"> The type of def to look for </typeparam>
		/// <param name="p_UID"> The UID of the def. </param>
		/// <param name="r_defs"> The list of defs to search through. </param>
		/// <returns> true if a def with the UID was found. </returns>
		public static bool Exists<T>(string p_UID, ref List<T> r_defs) where T : DataDef, new()
		{
			// The ref is not reassigned here. Searching a null or empty list returns false.
			if (r_defs == null || r_defs.Count == 0)
				return false;

			foreach (T def in r_defs)
			{
				if (def.UID == p_UID)
					return true;
			}

			return false;
		}
		#endregion

		#region (Statis) Def Searching Helpers
		/// <summary>
		/// Gets any character defs from a single string of UIDs.
		/// </summary>
		/// <typeparam name="T"> The type of def to get </typeparam>
		/// <param name="p_UIDs"> The string of UIDs to look for. </param>
		/// <param name="r_defs"> The list of items to search through to find the def. </param>
		/// <returns> The defs of each character found. </returns>
		public static List<T> GetMultiple<T>(string p_UIDs, ref List<T> r_defs) where T : DataDef, new()
		{
			if (r_defs == null || r_defs.Count == 0)
				return new List<T>();

			List<string> strings = CSVHelper.CleanAndSplitString(p_UIDs);
			List<T> outList = new List<T>();

			// search for each value in the string
			for (int i = 0; i < strings.Count; i++)
			{
				// There is no break, so every def with a matching UID is returned, and a UID
				// repeated in the string repeats its results.
				foreach (T def in r_defs)
				{
					if (def.UID == strings[i])
					{
						outList.Add(def);
					}
				}
			}

			return outList;
		}

		/// <summary>
		/// Gets a def from any defs from a single string of UIDs.
		/// </summary>
		/// <typeparam name="T"> The type of def to get </typeparam>
		/// <param name="p_UID"> The string of UIDs to look for. </param>
		/// <param name="r_defs"> The list of items to search through to find the def. </param>
		/// <returns> The def that was found from the string of UIDs </returns>
		public static T Get<T>(string p_UID, ref List<T> r_defs) where T : DataDef, new()
		{
			if (r_defs == null || r_defs.Count == 0)
				return null;

			// The UID is cleaned before comparing, and the first match is returned.
			p_UID = CSVHelper.CleanString(p_UID);
			foreach (T def in r_defs)
			{
				if (def.UID == p_UID)
				{
					return def;
				}
			}

			return null;
		}
		#endregion
    }
}
