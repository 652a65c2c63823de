/*
 * Synchronises downloaded data files with a game server over HTTP POST. CheckForUpdate runs one
 * worker at a time: GetIP fetches the client address and marks the player online, then
 * GetUpdateData posts the save data. Decrypt checks the reply with an MD5 over address, user id,
 * key and payload. ProcessData splits the checked payload into named files and writes each
 * relative one through SaveGameData, after which BrainsssApplication.ReprocessDefs is called. The
 * static Force and Query reach the last awakened instance and gate the check through UserQuery
 * under "bs"; SendData posts save data without waiting for a reply.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class BrainsssServerQuery : MonoBehaviour
{
    public bool m_checkNow = false;

    public bool m_debugDate = false;
    public int m_day;
    public int m_month;
    public int m_year;
    
    public string m_url = "http://www.game-host.example/GameServer/query.php";
  
    public bool m_dontUpdate = false;
    string unityMD5Key;
    
    /// <summary>
    /// Set in Awake. The static Force and Query do nothing until some instance has awoken, and they
    /// use the latest one.
    /// </summary>
    static BrainsssServerQuery _instance;
    /// <summary>
    /// Reply text of GetIP and part of the MD5 input in Decrypt, so GetIP must finish before
    /// GetUpdateData's reply is checked.
    /// </summary>
    static string s_IP = null;
    /// <summary>
    /// Checked payload awaiting ProcessData, which consumes it from the front.
    /// </summary>
    static string s_updateData;
    
    public static string BuildKey()
    {
        string final;
        
        //completely not "secure" but we're not trying to be...
        //just to stiffle the average hacker and honestly, we can only try ^^;
        
        final = "SERVER_SHARED_KEY_PLACEHOLDER";
       
        // Prefixes the key's length in decimal, so a 4-character key k becomes "4" followed by k.
        final = (final.Length).ToString() + final;
        return(final);
    }
    
    IEnumerator GetIP()
    {
        WWWForm newRequest = GetForm();
 
        WWW www = new WWW("http://www.game-host.example/GameServer/ip.php", newRequest);
        yield return www;
        
        if (www.error != null)
        {
            GlobalDebug.LogWarning(www.error);
        } else {
            s_IP = www.text;
            
            // BrainsssOnlineQuery.Query compares against this timestamp to hold its prompt off for
            // seven days.
            BrainsssUserStats.LastOnline = System.DateTime.Now;
         
        }
    }
    
    static string Decrypt(string p_data, string p_ip, string p_myUID)
    {
        string checkSum;
        string raw = p_data;
        
        string ourKey = BuildKey();
        int pos = raw.IndexOf('\n');
        // Rejects a reply with no newline, an empty first line, or nothing after the newline.
        if(pos <= 0 || raw.Length - pos <= 1)
        {
            return string.Empty;
        }
            
        checkSum = raw.Substring(0, pos);
        raw = raw.Substring(pos + 1);
                                  
        // The first line must equal the MD5 of address, user id, built key and payload,
        // concatenated in that order; any mismatch discards the whole reply.
        string rawMD5 = CryptoHelper.Md5Sum(p_ip + p_myUID + ourKey + raw);

        //test for data integrity
        if (rawMD5 != checkSum)
        {
            return string.Empty;
        }
        
        // GetForm sends the accepted checksum back as "luid" on the next request.
        BrainsssUserStats.LastUpdateID = rawMD5;
        
        return raw;
    }
    
    static string MyID()
    {
        return BrainsssUserStats.ID;
    }
    
    /// <summary>
    /// Every request carries the user id, the last accepted checksum and the user agent.
    /// </summary>
    static WWWForm GetForm()
    {
        WWWForm newRequest = new WWWForm();
        newRequest.AddField("id", MyID());
        newRequest.AddField("luid", BrainsssUserStats.LastUpdateID);
        newRequest.AddField("requestor", BrainsssGlobals.UserAgent);
        
        GlobalDebug.Log("[SendData] User-Agent = " + BrainsssGlobals.UserAgent);
        GlobalDebug.Log("[SendData] id = " + MyID());
        GlobalDebug.Log("[SendData] luid = " + BrainsssUserStats.LastUpdateID);
        
        return newRequest;
    }
    
    // send my data to the cloud
    public static void SendData()
    {	 
        WWWForm newRequest = GetForm();
        newRequest.AddField("data", SaveGameData.GetSaveData());

        string url = "http://www.game-host.example/GameServer/query.php";
        GlobalDebug.Log("[SendData] " + url);

        // Not yielded on: the request proceeds on its own and its reply is not read.
        WWW www = new WWW(url, newRequest);
        
        if (www.error != null)
        {
        }
    }
    
    //for reading from the internet
    IEnumerator GetUpdateData()
    {
        WWWForm newRequest = GetForm();
        newRequest.AddField("data", SaveGameData.GetSaveData());
    
        string url = "http://www.game-host.example/GameServer/query.php";       
        WWW www = new WWW(url, newRequest);
        yield return www;
        
        if (www.error != null)
        {
        } else {
            //might get none if we are updated with everyone already...
            if(m_dontUpdate == false && www.text != string.Empty)
            {
                s_updateData = Decrypt(www.text, s_IP, MyID());
            }
        }
    }
    
    bool m_working = false;
    
    /// <summary>
    /// m_working drops overlapping calls, so a second CheckForUpdate during a run ends at once.
    /// </summary>
    IEnumerator CheckForUpdateWorker()
    {
        if (!m_working)
        {
            m_working = true;

            // Just paranoia - set this if the file is missing
            if (!SaveGameData.FileExists("levels.csv") || BrainsssUserStats.SuperStar)
            {
                SaveGameData.WriteFileData("levels.csv", string.Empty);
                BrainsssUserStats.LastUpdateID = string.Empty;
            }
            
            // Order matters: GetUpdateData's check uses the address GetIP stored.
            yield return StartCoroutine(GetIP());
            yield return StartCoroutine(GetUpdateData());
            
            //input the received data...
            // Check that there was data
            if (s_updateData != null && s_updateData.Length != 0)
            {
                ProcessData();
                BrainsssApplication.ReprocessDefs();
            }

            m_working = false;
        }
    }
    
    /// <summary>
    /// Each record is a header line "size name" followed by data. The header is parsed, the data
    /// written, and the method recurses on the rest until a header is missing or malformed. For
    /// header "12 a.csv" (length 8, space at 2), 12 - 8 + 2 = 6 characters after the newline are
    /// taken as data.
    /// </summary>
    static void ProcessData()
    {
        int index = s_updateData.IndexOf("\n");
        // Stops at a missing or leading newline, or when nothing follows the header.
        if(index <= 0 || index + 1 >= s_updateData.Length)
        {
            return;
        }
        
        string fileData = s_updateData.Substring(0, index);
        
        int spaceIndex = fileData.IndexOf(" ");
        if(spaceIndex <= 0 || spaceIndex + 1 >= fileData.Length)
        {
            return;
        }
        
        int size = -1;
        // A non-numeric size ends processing and drops the rest.
        if(!int.TryParse(fileData.Substring(0, spaceIndex), out size))
        {
            return;
        }
        
        string filename = fileData.Substring(spaceIndex + 1);
        //hopefully we didn't get curve'ed so we can use this string's size instead of the packet's size
        int dataStart = fileData.Length + 1;
        int remainingData = Mathf.Max(0, size - fileData.Length + spaceIndex);
        string data = s_updateData.Substring(dataStart, remainingData);

        // Strips surrounding whitespace and then double quotes, so "a.csv" with quotes and a
        // trailing space becomes a.csv.
        filename = filename.Trim().Trim(new char[] { '"' });
        
        if (IsRelativeFileName(filename))
        {
            // Data passes through CryptoHelper.Crypt before it is stored.
            SaveGameData.WriteFileData(filename, CryptoHelper.Crypt(data));
        }
        else
        {
            GlobalDebug.LogWarning("[ProcessData] skipping file " + filename);
        }
        
        // The last file's data may end the reply without its newline.
        s_updateData = s_updateData.Substring(Mathf.Min(dataStart + remainingData + 1, s_updateData.Length));
        
        // And repeat
        ProcessData();
    }
    
    /// <summary>
    /// Accepts only non-empty names with no invalid path characters, no root and no ".." segment,
    /// splitting on either slash. So "levels.csv" passes, while "../x" and "/x" fail.
    /// </summary>
    private static bool IsRelativeFileName(string p_name)
    {
        if (string.IsNullOrEmpty(p_name) || p_name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(p_name))
        {
            return false;
        }
        
        foreach (string part in p_name.Split('/', '\\'))
        {
            if (part == "..")
            {
                return false;
            }
        }
        return true;
    }
    
    public void CheckForUpdate()
    {
        StartCoroutine(CheckForUpdateWorker());
    }
    
    public static void Force()
    {
        if (_instance == null)
        {
            return;
        }
        
        // Unlike Query, passes no interval to UserQuery.
        if (UserQuery.Query("bs"))
        {
            _instance.CheckForUpdate();
        }
    }
    
    public static void Query()
    {
        if (_instance == null)
        {
            return;
        }
        
        if (UserQuery.Query("bs", 30.0f)) // 30 minutes
        {
            _instance.CheckForUpdate();
        }
    }

    private void Awake()
    {
        _instance = this;
    }
}
