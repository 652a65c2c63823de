/*
 * Receives iCloud messages as Unity callbacks, records availability and logs each message.
 */
using UnityEngine;

public class ICloudTester : MonoBehaviour {

    public bool m_cloudAvailable;
    
    /// <summary>
    /// Only the exact message "1" sets availability. Any other value, including null, leaves it
    /// false.
    /// </summary>
    public void CloudAvailableCalllback(string p_message)
    {
        m_cloudAvailable = false;

        if( p_message == "1" )
        {
            m_cloudAvailable = true;
        }

        GlobalDebug.Log( "CloudAvailable = (\""+p_message+"\") "+m_cloudAvailable );
    }

    public void CloudKeyValueStoreDidChange( string p_message )
    {
        GlobalDebug.Log( "[iCloud] New info! " + p_message );
    }
}
