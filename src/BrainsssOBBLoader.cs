/*
 * Gates start-up on the Android expansion (OBB) file. Each frame, Update asks GooglePlayDownloader
 * for the expansion path and the main OBB, switches a static CacheMode between the no-storage,
 * download-prompt and loading screens, and starts loadLevel on a tap or when an OBB already
 * exists. loadLevel waits for the main OBB, loads it, then loads the levels_shared bundle through
 * LoadBundle, then scene 1, driving one progress bar across three equal thirds. LoadLevelBundle
 * and LoadBundle fetch named .unity3d bundles from inside the OBB and record them in two separate
 * pairs of static lists. UnloadLevelBundles releases only the pair filled by LoadLevelBundle.
 */
#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#endregion

public class BrainsssOBBLoader : MonoBehaviour
{
    public GUIText m_title;
    public GUIText m_desc;
    public GUITexture m_button;
    public GUIText m_buttonText;
    public GUIHitCheck m_hitCheck;

    public GameObject m_confirmGroup;
    public GameObject m_loadingGroup;
    
    /// <summary>
    /// Which screen the loader is showing. Update rewrites the labels and groups only when this
    /// changes, so they are set once per transition instead of every frame.
    /// </summary>
    private enum CacheMode
    {
        NONE,
        LOADING,
        DOWNLOAD_QUERY,
        NO_EXTERNAL,
    }
    
    /// <summary>
    /// Static, so the mode outlives this component. NONE matches no branch, so the first Update
    /// always sets up a screen.
    /// </summary>
    private static CacheMode s_cacheMode = CacheMode.NONE;
    /// <summary>
    /// Refreshed by every Update and read by the bundle loaders and loadLevel to locate the main
    /// OBB.
    /// </summary>
    static string s_expPath = null;
    static bool alreadyLogged;
    
    private void Update()
    {
        BrainsssAdManager.Initialize();
        
        // Create download UI
        s_expPath = GooglePlayDownloader.GetExpansionFilePath();
        // A null path is shown as missing external storage: the button is hidden and nothing loads
        // until a later frame returns a path.
        if (s_expPath == null)
        {
            if (s_cacheMode != CacheMode.NO_EXTERNAL)
            {
                s_cacheMode = CacheMode.NO_EXTERNAL;
                m_title.text = "No External Storage!";
                m_desc.text = "Add or Enable\nExternal Storage to continue";
                m_button.gameObject.SetActiveRecursively(false);
                m_buttonText.gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            string mainFileName = GooglePlayDownloader.GetMainOBBPath(s_expPath);
            string patchFileName = GooglePlayDownloader.GetPatchOBBPath(s_expPath);
            // A main OBB already present skips the prompt and loads straight away; otherwise the
            // download question is shown.
            if (mainFileName != null)
            {
                if (s_cacheMode != CacheMode.LOADING)
                {
                    s_cacheMode = CacheMode.LOADING;
                    m_title.text = "LOADING CACHE DATA";
                    m_desc.text = "PLEASE WAIT...";
                    m_button.gameObject.SetActiveRecursively(false);
                    m_buttonText.gameObject.SetActiveRecursively(false);
                    m_loadingGroup.SetActiveRecursively(true);
                    m_confirmGroup.SetActiveRecursively(false);
                    
                    // Actually load it up
                    BrainsssAdManager.CreateSmartBanner(BrainsssAdManager.AdPlacement.BottomCenter);
                    StartCoroutine(loadLevel());                    
                }
            }
            else
            {
                if (s_cacheMode != CacheMode.DOWNLOAD_QUERY)
                {
                    s_cacheMode = CacheMode.DOWNLOAD_QUERY;
                    m_title.text = "DOWNLOAD NOW?";
                    m_desc.text = "Brainsss needs to download\n85mb of game content";
                    m_button.gameObject.SetActiveRecursively(true);
                    m_buttonText.gameObject.SetActiveRecursively(true);
                    m_loadingGroup.SetActiveRecursively(false);
                    m_confirmGroup.SetActiveRecursively(true);
                    // Re-arms loadLevel's one-shot guard so a load started from the download
                    // prompt can run.
                    downloadStarted = false;
                }
                
                // On each frame this flag reads true, FetchOBB is called and another loadLevel is
                // started; only the first of those coroutines to find the main OBB performs the
                // load, because of downloadStarted.
                if (m_hitCheck.m_wasHit)
                {
                    //Call to Google Services here
                    GooglePlayDownloader.FetchOBB();
                    m_button.gameObject.SetActiveRecursively(false);
                    m_buttonText.gameObject.SetActiveRecursively(false);
                    m_loadingGroup.SetActiveRecursively(true);
                    m_confirmGroup.SetActiveRecursively(false);
                    
                    // Actually load it up
                    BrainsssAdManager.CreateSmartBanner(BrainsssAdManager.AdPlacement.BottomCenter);
                    StartCoroutine(loadLevel());                    
                }                
            }
        }                
     
        // Hack for device back button
        if( Input.GetKeyUp(KeyCode.Escape) == true )
        {
            Application.Quit();
        }        
    }
    
    /// <summary>
    /// Index-aligned pair: entry i of the name list names bundle i. Both are created together on
    /// the first successful LoadLevelBundle and stay null until then.
    /// </summary>
    private static List<AssetBundle> s_loadedLevelBundles = null;
    private static List<string> s_loadedLevelBundleStrings = null;
    
    /// <summary>
    /// Passes string.Empty as the name to skip, so every recorded bundle whose name differs from it
    /// is unloaded.
    /// </summary>
    public static void UnloadLevelBundles()
    {
        UnloadLevelBundles(string.Empty);
   }
   
    public static void UnloadLevelBundles(string p_skip)
    {
        if (s_loadedLevelBundles == null)
        {
            return;
        }
        
        // Walks backwards so RemoveAt on both lists never shifts an entry not yet visited; the
        // bundle named p_skip is kept along with its name.
        for (int i = s_loadedLevelBundles.Count - 1; i >= 0; i--)
        {
            if (s_loadedLevelBundleStrings[i] == p_skip)
            {
                continue;
            }
            
            GlobalDebug.Log("Unloading " + s_loadedLevelBundles[i].name + " bundle");
            if (s_loadedLevelBundles[i] != null)
            {
                // Unload(true) also destroys objects already loaded from the bundle, not just the
                // bundle data.
                s_loadedLevelBundles[i].Unload(true);
            }
            
            s_loadedLevelBundles.RemoveAt(i);
            s_loadedLevelBundleStrings.RemoveAt(i);
        }            
    }
    
    public static IEnumerator LoadLevelBundle(string p_levelName)
    {
        GlobalDebug.Log("[LLB] Attempting " + p_levelName);
        
        // A name is recorded only after success, so a failed load is retried on the next call
        // while a loaded one is skipped.
        if (s_loadedLevelBundleStrings != null && s_loadedLevelBundleStrings.Contains(p_levelName))
        {
            GlobalDebug.Log("[LLB] Already loaded " + p_levelName);
        }
        else
        {
            string mainPath = null;
            // Polls once per frame until GooglePlayDownloader reports a main OBB; this never ends
            // if none appears.
            do
            {
                mainPath = GooglePlayDownloader.GetMainOBBPath(s_expPath);
                GlobalDebug.Log("waiting mainPath " + mainPath);
                if (mainPath == null) yield return null;
            } while(mainPath == null);
            
            string uri = "jar:file://" + mainPath + "!/" + p_levelName + ".unity3d";
            GlobalDebug.Log("[LLB] getting Cache " + uri);        
            // The version is fixed at 1, so once Unity's cache holds this URI at version 1, that
            // cached copy is returned.
            WWW www = WWW.LoadFromCacheOrDownload(uri, 1);        
            yield return www;
        
            if (www.error != null)
            {
                GlobalDebug.Log("[LLB] wwww error " + www.error);
            }
            else
            {
                AssetBundle bundle = www.assetBundle;
        
                GlobalDebug.Log("[LLB] Loaded bundle " + bundle);
                
                if (s_loadedLevelBundles == null)
                {
                    s_loadedLevelBundles = new List<AssetBundle>();
                    s_loadedLevelBundleStrings = new List<string>();
                }
        
                s_loadedLevelBundles.Add(bundle);
                s_loadedLevelBundleStrings.Add(p_levelName);
            }
        }
    }
    
    /// <summary>
    /// A second registry, separate from the level-bundle lists. UnloadLevelBundles never touches
    /// it, so bundles loaded here stay loaded.
    /// </summary>
    private static List<AssetBundle> s_loadedBundles = null;
    private static List<string> s_loadedLevelStrings = null;
    /// <summary>
    /// Progress of the current LoadBundle in 0..1, polled by loadLevel. Being one static value, it
    /// tracks only one load at a time.
    /// </summary>
    private static float s_loadLevelBundleprogress = 0.0f;
    
    public static IEnumerator LoadBundle(string p_bundleName)
    {
        // Reset before the first yield, so it already reads 0 when StartCoroutine returns to a
        // caller that then polls it. A 1.0 left by an earlier load therefore cannot end that
        // caller's wait early.
        s_loadLevelBundleprogress = 0.0f;
        
        GlobalDebug.Log("[LLB] Attempting " + p_bundleName);
        
        if (s_loadedLevelStrings != null && s_loadedLevelStrings.Contains(p_bundleName))
        {
            GlobalDebug.Log("[LLB] Already loaded " + p_bundleName);
            // Reports completion at once so a waiting caller does not spin.
            s_loadLevelBundleprogress = 1.0f;
        }
        else
        {
            string mainPath = null;
            do
            {
                mainPath = GooglePlayDownloader.GetMainOBBPath(s_expPath);
                GlobalDebug.Log("waiting mainPath " + mainPath);
                if (mainPath == null) yield return null;
            } while(mainPath == null);
            
            string uri = "jar:file://" + mainPath + "!/" + p_bundleName + ".unity3d";
            GlobalDebug.Log("[LLB] getting Cache " + uri);        
            WWW www = WWW.LoadFromCacheOrDownload(uri, 1);        
            while (!www.isDone && www.error == null)
            {                
                yield return new WaitForSeconds(0.033f);
                s_loadLevelBundleprogress = www.progress;
            }
            // Set to 1 on success and on error alike, so loadLevel's wait loop always ends. On
            // error no bundle is recorded.
            s_loadLevelBundleprogress = 1.0f;            
            
            if (www.error != null)
            {
                GlobalDebug.Log("[LLB] wwww error " + www.error);
            }
            else
            {
                AssetBundle bundle = www.assetBundle;
        
                GlobalDebug.Log("[LLB] Loaded bundle " + bundle);
                
                if (s_loadedBundles == null)
                {
                    s_loadedBundles = new List<AssetBundle>();
                    s_loadedLevelStrings = new List<string>();
                }
        
                s_loadedBundles.Add(bundle);
                s_loadedLevelStrings.Add(p_bundleName);
            }
        }
    }
    
   private GUITexture m_loadingBar = null;
   /// <summary>
   /// Full-width inset captured the first time the bar is found; later widths are scaled against
   /// it.
   /// </summary>
   private Rect m_targetLoadingBarPixelInset;
    
   /// <summary>
   /// Looks the bar up lazily and retries on every call until it exists. Width runs from 1 pixel at
   /// 0 to the captured width at 1, so a captured width of 300 and a p_value of 0.5 give 150.5.
   /// </summary>
   private void SetProgressBar(float p_value)    // 0-1
   {
      if (m_loadingBar == null)
      {
         m_loadingBar = ObjectRegister.GetComponent<GUITexture>("AndroidDownloadGUI.LoadingBar");
         if (m_loadingBar != null)
         {
            m_targetLoadingBarPixelInset = m_loadingBar.pixelInset;
         }
         else
         {
            return;
         }
      }

      if (m_loadingBar != null)
      {
         Rect l_inset = m_loadingBar.pixelInset;
         l_inset.width = Mathf.Lerp(1, m_targetLoadingBarPixelInset.width, p_value);
         m_loadingBar.pixelInset = l_inset;
      }
    }
    
    /// <summary>
    /// One-shot guard shared by all loadLevel coroutines: the first to get past its wait claims it,
    /// and the rest end without loading.
    /// </summary>
    static bool downloadStarted = false;
    
    /// <summary>
    /// Splits the bar into thirds: OBB load from 0 to 1/3, levels_shared bundle from 1/3 to 2/3,
    /// scene 1 from 2/3 to 1.
    /// </summary>
    protected IEnumerator loadLevel()
    {
        GlobalDebug.Log("[OBB] expPath = " + s_expPath);
        string mainPath = null;
        // Waits half a second before each check, so even an OBB that already exists delays the
        // load by at least 0.5 s.
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(s_expPath);
            GlobalDebug.Log("[OBB] waiting mainPath " + mainPath);
        } while(mainPath == null);
    
        SetProgressBar(0.0f);
        
        if (!downloadStarted)
        {
            downloadStarted = true;
            
            string uri = "file://" + mainPath;
            GlobalDebug.Log("downloading " + uri);
            
            WWW www = WWW.LoadFromCacheOrDownload(uri, 1);
            while (!www.isDone && www.error == null)
            {                
                yield return new WaitForSeconds(0.1f);
                SetProgressBar(www.progress / 3.0f);
            }	     
            
            // On error the loader stops here and the bar stays where it was. downloadStarted stays
            // true, so no later loadLevel loads until the download prompt resets it.
            if (www.error != null)
            {
                GlobalDebug.Log("wwww error " + www.error);
            }
            else
            {              
                // Started rather than yielded, so this coroutine can drive the bar from
                // s_loadLevelBundleprogress while the bundle loads.
                StartCoroutine(LoadBundle("levels_shared"));
                
                while (s_loadLevelBundleprogress < 1.0f)
                {
                    yield return new WaitForSeconds(0.1f);
                    SetProgressBar(0.3333f + (s_loadLevelBundleprogress / 3.0f));
                }
             
                // Scene 1 in the build settings; its load progress fills the last third.
                AsyncOperation loadingLevel = Application.LoadLevelAsync(1);
                while (!loadingLevel.isDone)
                {
                    yield return new WaitForSeconds(0.1f);
                    SetProgressBar(0.66666f + (loadingLevel.progress / 3.0f));
                }
            }
        }
    }
}
