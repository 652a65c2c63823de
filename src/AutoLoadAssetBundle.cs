using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoLoadAssetBundle : MonoBehaviour
{
    //---------------
    //  Example to load a bundle at run time (for testing)
    //---------------
    
    public string m_bundleID = null;

	/// <summary>
	/// Loads the bundle named m_bundleID from persistent data and instantiates its main asset. A
	/// load failure leaves assetBundle null and throws.
	/// </summary>
	IEnumerator Start()
    {
        string path = "file://" + Application.persistentDataPath + "/" + m_bundleID;
        GlobalDebug.Log( path );

        WWW www =
            new WWW( path );
        yield return www;

        Instantiate( www.assetBundle.mainAsset );
    }
}
