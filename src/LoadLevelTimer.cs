/*
 * After m_delay seconds, loads m_levelName additively or not, and asynchronously or not. The real
 * time taken is logged and shown on m_text, and the camera background gets a random dark colour.
 * DontDestroyOnLoad keeps this object and the text alive across a non-additive load.
 */
using System.Collections;
using UnityEngine;

public class LoadLevelTimer : MonoBehaviour
{
    public bool m_additive = true;
    public string m_levelName;

    public GUIText m_text;
    public bool m_async;
    public float m_delay;

    private IEnumerator Start()
    {
        DontDestroyOnLoad( gameObject );
        DontDestroyOnLoad( m_text.gameObject );

        yield return new WaitForSeconds( m_delay );

        // Real time is used, so the measurement ignores timeScale.
        var loadStart = Time.realtimeSinceStartup;
        
        if( m_async == true )
        {
            if( m_additive == true )
                yield return Application.LoadLevelAdditiveAsync( m_levelName );
            else
                yield return Application.LoadLevelAsync( m_levelName );
        }
        else
        {
            if( m_additive == true )
                Application.LoadLevelAdditive( m_levelName );
            else
                Application.LoadLevel( m_levelName );
        }
        GlobalDebug.Log( (Time.realtimeSinceStartup - loadStart) + " load level" );
        // The sequencer is disabled so it does not overwrite the timing text.
        m_text.GetComponent<GUITextSequencer>().enabled = false;
        m_text.text = (Time.realtimeSinceStartup - loadStart) + " load level";

        // Each colour channel falls between 0 and 0.2.
        Camera.mainCamera.backgroundColor = new Color( Random.value * 0.2f, Random.value * 0.2f, Random.value * 0.2f );
    }
}
