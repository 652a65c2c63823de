using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using MitaRa.IO;

/// <summary>
/// Static store of the game's saved key/value pairs, kept as two parallel lists where the key at an
/// index owns the value at the same index. The first read or write triggers LoadData.
/// </summary>
public static class SaveGameData
{
    // ==========================================================
    // Vars
    // ==========================================================
    private static List<string> s_dataKeys;
    private static List<string> s_dataValues;
    private static bool s_loadedData = false;
    private static string s_dataFilename = "brainsss.dat";
    private static string s_dataBackupFilename = "brainsss_bak.dat";
    private static string s_dataPatchFilename = "brainsssUpdated.dat";
        
    private static string s_iCloudDataKey = "brainsssData";
    private static string s_iCloudStamp = "brainsssDataStamp";

    /// <summary>
    /// LoadData and LoadDataCloud compare this against the stored "dvs_" value. On any mismatch
    /// they wipe every pair, so changing it discards all existing saves.
    /// </summary>
    private static string s_dataVersion = "1.0.0";

    private static char m_sep = '!';

    /// <summary>
    /// When the pending Save is due (Time.realtimeSinceStartup), or -1 with none pending; the
    /// coroutine on s_saveHost writes it.
    /// </summary>
    private static float s_saveDue = -1f;
    private static BlankMono s_saveHost = null;

    // ==========================================================
    // Inernal
    // ==========================================================
	public static void DeleteAll ()
	{
        // Empty lists marked loaded, so the SaveData call after them writes an empty file instead
        // of reloading the old one; the backup it makes of the old file goes too, or the next load
        // would restore it.
        s_dataValues = new List<string> ();
        s_dataKeys = new List<string> ();
        s_loadedData = true;
        
        SaveData ();
        DeleteFile(s_dataBackupFilename);
	}

    private static void ParseData(string p_rawData)
    {
        if (s_dataKeys == null)
        {
            s_dataKeys = new List<string>();
        }
        if (s_dataValues == null)
        {
            s_dataValues = new List<string>();
        }

        // Empty input leaves the lists as they are. Each line is "<keyLength>!<key><value>", and a
        // repeated key keeps its first slot but takes the last value seen.
        if (p_rawData != string.Empty)
        {
            // Parse key/pairs and assign
            string[] lines = p_rawData.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] pair = BreakKeyDataPair(line);
                // Lines without a '!' come back as an empty pair and are skipped.
                if (pair.Length == 0)
                {
                    continue;
                }

                int index = s_dataKeys.IndexOf(pair[0]);
                if (index != -1)
                {
                    s_dataKeys[index] = pair[0];
                    s_dataValues[index] = pair[1];
                }
                else
                {
                    // New key
                    s_dataKeys.Add(pair[0]);
                    s_dataValues.Add(pair[1]);
                }
            }
        }
    }

    public static void LoadData ()
    {
        // Set before parsing, because SetString and SaveData below call GetIndex and GetSaveData,
        // which would otherwise re-enter LoadData.
        s_loadedData = true;

        // find and divvy up the file data if its there
        if (s_dataKeys != null)
        {
            s_dataKeys.Clear();
        }
        if (s_dataValues != null)
        {
            s_dataValues.Clear();
        }

        ParseData(GetLoadData());

        // A missing or different "dvs_" value means the data belongs to another format version.
        // Everything is dropped, leaving only the current version stamp.
        if( !GetString("dvs_", string.Empty).Equals(s_dataVersion) )
        {
            s_dataKeys.Clear();
            s_dataValues.Clear();
            SetString("dvs_", s_dataVersion);
        }

        // This will chuck the ever growing amount of crap away 
        // and re-save file in encrypted hopefully readable format
        // (obviously if it beats out the original string values of course.)
        SaveData(); 
    }

    /*
        This function loads the patch data in
    */
    public static void LoadDataPatch()
    {
        // Patch pairs are merged over the loaded ones, so patched keys win. The patch file is
        // deleted before saving so it is applied only once.
        if (!s_loadedData)
        {
            LoadData();
        }
        ParseData(GetLoadDataPatch());

        DeleteLoadDataPatch();

        SaveData();
    }

    /// <summary>
    /// Merges the patch file as LoadDataPatch does, loading the saved data first so the patch is
    /// not lost to a later first load.
    /// </summary>
    public static void LoadPatch()
    {
        if (!s_loadedData)
        {
            LoadData();
        }
        LoadDataPatch();
    }

    public static void LoadDataCloud()
    {
        // An empty cloud read returns before anything changes, so the local data stays.
        string cloudData = GetLoadDataCloud();
        if (cloudData == string.Empty)
        {
            return;
        }

        s_loadedData = true;

        if (s_dataKeys != null)
        {
            s_dataKeys.Clear();
        }
        if (s_dataValues != null)
        {
            s_dataValues.Clear();
        }

        ParseData(cloudData);

        if (!GetString("dvs_", string.Empty).Equals(s_dataVersion))
        {
            s_dataKeys.Clear();
            s_dataValues.Clear();
            SetString("dvs_", s_dataVersion);
        }

        // This will chuck the ever growing amount of crap away 
        // and re-save file in encrypted hopefully readable format
        // (obviously if it beats out the original string values of course.)
        SaveData();
    }

    public static string GetLoadDataCloud()
    {
        string[] iCloudStamp;
        // The unlinked result is not used here. The call is only for the stamp it returns for
        // logging.
        bool iCloudUnlinked = ICloudUnlinked(out iCloudStamp);

        string decrypted = Cloud.ReadString(s_iCloudDataKey);

        if (iCloudStamp != null && iCloudStamp.Length > 0)
        {
            // Stamp index 1 is safe to read here, because ICloudUnlinked only returns a non-null
            // stamp when it has at least two fields.
            GlobalDebug.Log("[iCloud] Stamp = \"" + iCloudStamp[0] + " " + iCloudStamp[1] + "\"");
        }

        if (decrypted == string.Empty)
        {
            GlobalDebug.Log("[iCloud] no data Found");
        }
        else
        {
            GlobalDebug.Log("[iCloud] Data loaded " + decrypted.Length);
        }

        return decrypted;
    }

    public static string GetLoadData ()
    {
        // Load data then decrypt it
        string decrypted = CryptoHelper.Decrypt(ReadFileData(s_dataFilename, string.Empty));
        // An empty decrypt from the main file falls back to the backup, which SaveData writes
        // before overwriting the main file.
        if (decrypted == string.Empty)
        {
            // do BK load
            GlobalDebug.Log("Data failed - attempting backup restore");

            decrypted = CryptoHelper.Decrypt(ReadFileData(s_dataBackupFilename, string.Empty));
        }

        return decrypted;
    }

    public static string GetLoadDataPatch()
    {
        // Load data then decrypt it but no backups...
        string decrypted = CryptoHelper.Decrypt(ReadFileData(s_dataPatchFilename, string.Empty));

        return decrypted;
    }

    public static void ClearFile(string p_filename)
    {
        string path = GetPath("/" + p_filename);

        if (!File.Exists(path))
        {
            return ;
        }

        // Truncates an existing file to empty and does nothing if it does not exist. No new file
        // is created.
        WriteFileData(p_filename, string.Empty);
    }

    public static void DeleteFile(string p_filename)
    {
        DeleteFile(p_filename, true);
    }

    public static void DeleteFile(string p_filename, bool p_fixPath)
    {
        string path = p_filename;
        if (p_fixPath)
        {
            path = GetPath("/" + path);
        }
        
        if (!File.Exists(path))
        {
            return;
        }

        File.Delete(path);
    }

    public static void DeleteLoadDataPatch()
    {
        DeleteFile(s_dataPatchFilename);
    }

    public static string GetSaveData()
    {
        // Build the data then encrypt it
        if (!s_loadedData)
        {
            LoadData();
        }

        // With no pairs the saved text is empty, not an encrypted empty string.
        if (s_dataKeys == null || s_dataKeys.Count == 0)
        {
            return string.Empty;
        }

        string line = string.Empty;
        bool first = false;
        int[] indexs = new int[s_dataKeys.Count];
        for (int i = 0; i < indexs.Length; i++)
        {
            indexs[i] = i;
        }

        // Pairs are written in a random order on every save. ParseData does not depend on order
        // because keys are unique.
        ArrayFunc.Shuffle(indexs);

        foreach (int index in indexs)
        {
            string[] pair = { s_dataKeys[index], s_dataValues[index] };
            if (first)
            {
                line += Environment.NewLine;
            }
            else
            {
                first = true;
            }

            line += BuildKeyData(pair);
        }

        return CryptoHelper.Crypt(line);
    }

    private static string ICloudID()
    {
        // Device identity hash. Another device gives a different ID, which ICloudUnlinked reports
        // as unlinked.
        return CryptoHelper.Md5Sum(SystemInfo.deviceModel + "\t" + SystemInfo.deviceName + "\t" + SystemInfo.deviceType);
    }

    public static string GetICloudStamp()
    {
        // Stamp format is "<id>\t<local time>". ICloudUnlinked splits on the tab and needs both
        // fields.
        return ICloudID() + "\t" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
    }

    private static bool ICloudUnlinked(out string[] o_iCloudStamp)
    { 
        o_iCloudStamp = null;

        string loadedStamp = Cloud.ReadString(s_iCloudStamp);

        if (loadedStamp == string.Empty)
        {
            return false;
        }

        o_iCloudStamp = loadedStamp.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        // A stamp with fewer than two fields counts as linked, not unlinked.
        if (o_iCloudStamp == null || o_iCloudStamp.Length < 2)
        {
            // corrupt
            return false;
        }

        // check ID stored against our ID and if its not us its unlinked.
        string myID = ICloudID();
        if (o_iCloudStamp[0] != myID)
        {
            // unlinked
            return true;
        }

        return false;
    }

    public static void SaveDataCloud()
    {
        // Encrypt data then write it
        string line = GetSaveData();

        // The stamp is written first, then the data, so the data key is written under this
        // device's ID.
        Cloud.WriteString(s_iCloudStamp, GetICloudStamp());
        Cloud.WriteString(s_iCloudDataKey, line);
    }

    public static void SaveData ()
    {
        // first I need to copy the current data in the real file, then I need to spit out the new data into the opened file
        CopyFile(s_dataFilename, s_dataBackupFilename, true);

        // Encrypt data then write it
        string line = GetSaveData();

        WriteFileData(s_dataFilename, line);
    }


    /// <summary>
    /// Saves within p_delay seconds of real time, so many changes in a row make one write. A save
    /// already due sooner is kept.
    /// </summary>
    public static void Save(float p_delay)
    {
        if (s_saveHost == null)
        {
            // A save pending on a lost host is started again on the new one.
            s_saveDue = -1f;
            GameObject l_host = new GameObject("SaveGameData");
            UnityEngine.Object.DontDestroyOnLoad(l_host);
            s_saveHost = l_host.AddComponent<BlankMono>();
        }
        float l_due = Time.realtimeSinceStartup + p_delay;
        if (s_saveDue >= 0f && s_saveDue <= l_due)
        {
            return;
        }
        s_saveDue = l_due;
        s_saveHost.StartCoroutine(SaveWhenDue());
    }

    private static System.Collections.IEnumerator SaveWhenDue()
    {
        // Real time, so a paused game (time scale 0) still saves.
        while (s_saveDue >= 0f && Time.realtimeSinceStartup < s_saveDue)
        {
            yield return null;
        }
        if (s_saveDue >= 0f)
        {
            ForceSave();
        }
    }

    /// <summary>
    /// Saves now, which also settles a pending Save.
    /// </summary>
    public static void ForceSave()
    {
        s_saveDue = -1f;
        SaveData();
    }

    private static bool HasPair (string p_key)
	{
		if (!s_loadedData)
		{
			LoadData ();
		}

		if (s_dataKeys == null || s_dataKeys.Count == 0)
		{
			return false;
		}
		return s_dataKeys.Contains (p_key);
	}

	private static int GetIndex (string p_key)
	{
		if (!s_loadedData)
		{
			LoadData ();
		}
		
		if (s_dataKeys == null || s_dataKeys.Count == 0)
		{
			return -1;
		}
		return s_dataKeys.IndexOf (p_key);
	}

	private static string GetValue (string p_key, string p_default)
	{
		int index = GetIndex (p_key);
		if (index == -1)
		{
			return p_default;
		}
		
		return s_dataValues [index];
	}
	
	private static void ChangeOrAddPair (string p_key, string p_data)
	{
		// GetIndex runs LoadData first when needed, which guarantees both lists exist before Add.
		int index = GetIndex (p_key);
		if (index == -1)
		{
			// Add new one
			s_dataKeys.Add (p_key);
			s_dataValues.Add (p_data);
		}
		else
		{
			// Change existing one
			s_dataValues [index] = p_data;
		}
	}

    // ==========================================================
    // External Access
    // ==========================================================
    #region BOOLS
    public static bool GetBool (string p_key, bool p_default)
    {
        bool result;

        if (!bool.TryParse(GetValue(p_key, p_default.ToString()), out result))
        {
            return p_default;
        }

        return result;
    }

    public static void SetBool (string p_key, bool p_value)
    {
        ChangeOrAddPair(p_key, p_value.ToString());
    }

    // OBFUSCATED
    private static bool IsTrueOBF(float p_value)
    {
        // A remainder of 0 to 0.09999 within each 0.2 band means true, and 0.1 to 0.19999 means
        // false. For example 0.45 % 0.2 = 0.05, which is true.
        return ((p_value % 0.2f) <= 0.09999f);
    }

    // OBFUSCATED
    private static float OBFBool(bool p_value)
    {
        // Picks one of five bands starting at 0, 0.2, 0.4, 0.6 or 0.8. Random.Range(int,int)
        // excludes 5. The same bool is therefore stored as a different number each time.
        float range = UnityEngine.Random.Range(0, 5) * 0.2f;
        return p_value ? range + UnityEngine.Random.Range(0.00f, 0.09999f) : range + UnityEngine.Random.Range(0.1f, 0.19999f);
    }

    public static bool GetBoolOBF(string p_key, bool p_default)
    {
        return IsTrueOBF(GetFloat(p_key, OBFBool(p_default)));
    }

    public static void SetBoolOBF(string p_key, bool p_value)
    {
        // Written with six decimals so GetFloat parses back a value that still lands inside the
        // right half of its band.
        ChangeOrAddPair(p_key, string.Format("{0, 0:0.000000}", OBFBool(p_value)));
    }
    #endregion BOOLS

    public static int GetInt (string p_key, int p_default)
	{
		int result;
		
		if (!Int32.TryParse (GetValue (p_key, p_default.ToString()), out result))
		{
			return p_default;
		}
		
		return result;
    }
	
	public static void SetInt (string p_key, int p_value)
	{
		ChangeOrAddPair (p_key, p_value.ToString());
	}

	public static float GetFloat (string p_key, float p_default)
	{
		float result;
		// The default is formatted with the same six-decimal pattern that SetBoolOBF uses.
		if (!float.TryParse (GetValue (p_key, string.Format("{0, 0:0.000000}", p_default)), out result))
		{
			return p_default;
		}
		return result;
	}
	
	public static void SetFloat (string p_key, float p_value)
	{
		ChangeOrAddPair (p_key, p_value.ToString());
	}

	public static string GetString (string p_key, string p_default)
	{
		return GetValue (p_key, p_default);
	}

	public static void SetString (string p_key, string p_value)
	{
		ChangeOrAddPair (p_key, p_value.ToString());
	}

	public static DateTime GetDateTime (string p_key, DateTime p_default)
	{
		DateTime result;
		
		if (!DateTime.TryParse (GetValue (p_key, p_default.ToString()), out result))
		{
			return p_default;
		}
		
		return result;
	}

	public static void SetDateTime (string p_key, DateTime p_value)
	{
		ChangeOrAddPair (p_key, p_value.ToString());
    }

    #region FILES
    public static string GetPath(string p_suffix)
    {
        return Application.persistentDataPath + p_suffix;
    }
    
    public static string GetPath()
    {
        return GetPath(string.Empty);
    }

    public static StreamWriter CreateFile(string p_filename)
    {
        string path = GetPath("/" + p_filename);

        // Open the file and create a streamwriter for it so we can write out
        return File.CreateText(path);
    }

    public static bool FileExists(string p_filename)
    {
        string path = GetPath("/" + p_filename);

        // Check file exists
        return File.Exists(path);
    }

    public static List<string> FindFiles(string p_path, string p_match)
    {
        string path = GetPath("/" + p_path);
        return new List <string> (Directory.GetFiles(path, p_match));
    }

    public static StreamReader GetFile(string p_filename)
    {
        return GetFile (p_filename, true);
    }

    public static StreamReader GetFile (string p_filename, bool p_fixPath)
	{
		string path = p_filename;
		if (p_fixPath)
		{
			path = GetPath("/" + path);
		}
		
		if (!File.Exists(path))
		{        
            // File doesn't exist so zalabab
            return null;
		}

		// Open the file and create a streamreader for it so we can read in
		return File.OpenText(path);
	}

	public static void CopyFile(string p_sourceFilename, string p_destFilename, bool p_overwrite)
	{
		string source = GetPath ("/" + p_sourceFilename);
		string dest = GetPath ("/" + p_destFilename);
		
		if (!File.Exists(source))
		{        
			return;
		}
		
		File.Copy (source, dest, p_overwrite);
	}

	public static void WriteFileData (string p_filename, string p_data)
	{
        StreamWriter writer = CreateFile(p_filename);
        writer.Write(p_data);
		writer.Close ();
	}

	public static string ReadFileData (string p_filename, string p_def)
    {
        return ReadFileData(p_filename, p_def, true);
    }

	public static string ReadFileData (string p_filename, string p_def, bool p_fixPath)
	{
		StreamReader reader = GetFile (p_filename, p_fixPath);
        if (reader == null)
        {
            return p_def;
        }

		string result = reader.ReadToEnd ();
		reader.Close ();

        return result;
    }
    #endregion FILES

    #region KEY DATA
	private static string BuildKeyData (string p_key, string p_data)
	{
		// The extra typed overloads only convert the value with ToString before building the same
		// key/value form.
		return BuildKeyData (new string[]{p_key, p_data.ToString()});
	}
	
	private static string BuildKeyData (string p_key, bool p_data)
	{
		return BuildKeyData (new string[]{p_key, p_data.ToString()});
	}

	private static string BuildKeyData (string p_key, int p_data)
	{
		return BuildKeyData (new string[]{p_key, p_data.ToString()});
	}

	private static string BuildKeyData (string p_key, float p_data)
	{
		return BuildKeyData (new string[]{p_key, p_data.ToString()});
	}
	
	private static string BuildKeyData (string[] p_pair)
	{
		if (p_pair.Length == 0)
		{
			// I have empty pair
			return string.Empty;
		}
		
		string line = string.Empty;
        // length always the first value contained in pair
		line += p_pair [0].Length + m_sep.ToString();
		
		// Now key then value
		line += p_pair[0];
		line += p_pair[1];
		
		return line;
	}
	
	private static string[] BreakKeyDataPair (string p_data)
	{
		// find out where the number ends by finding the divider char '!'
		int divide = p_data.IndexOf (m_sep, 0);		
		if (divide == -1)
		{
			// we have no pair so empty pair returned
			// as no char was found to divide key value
			return new string[0];
		}
		
		// we have a divider index then, I can take everything before it and convert 
		// to the key's string length and read from the point after that
		int keyLength = Convert.ToInt32 (p_data.Substring (0, divide));
		// The value is everything after the key, so a value may contain '!' without breaking the
		// split.
		return new string[2] {p_data.Substring (divide+1, keyLength), p_data.Substring (divide + 1 + keyLength)};		
	}
	#endregion KEY DATA
}
