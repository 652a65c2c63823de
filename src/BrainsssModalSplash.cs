/*
 * Shows a full-screen banner whose image is downloaded from a URL and whose single button runs a
 * menu option, URL or action. ShowDialog queues behind an open dialog, an open splash or a level
 * load, retrying every 0.5 s. When no texture is held it first runs a download coroutine, which
 * calls ShowDialog again once the image is in. HideDialog releases the texture, so every new
 * splash downloads its image afresh. CloseDialog also destroys the banner object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MitaRa.IO;
using UnityEngine;

public static class BrainsssModalSplash
{
    #region Members

    private static LinkEnable         s_dialogLinkEnable   = null;

    private static BrainsssMenu       s_menuItem           = null;
    private static GUITexture         s_splashImage        = null;
    /// <summary>
    /// Downloaded banner image; its presence lets ShowDialog go past the download step.
    /// </summary>
    private static Texture2D          s_splashTexture      = null;

    private static Dictionary<GUIHitCheck, bool>    s_GUIHitCheckState  = null;
    #endregion

    #region Data

    /// <summary>
    /// One splash request; its hash dedupes queued copies the same way ModalData's does.
    /// </summary>
    public class SplashData
    {
        public SplashData( BrainsssMenuItem p_menuOption, string p_menuOptionParams, string p_URL, string p_splashURL, Action p_action )
        {
            m_menuOption        = p_menuOption;
            m_menuOptionParams  = p_menuOptionParams;

            m_URL           = p_URL;
            m_splashURL     = p_splashURL;

            m_action        = p_action;
        }

        /// <summary>
        /// Same fold as ModalData: x = x * 314159 + field hash from 2. The parameter and URL
        /// strings must be non-null.
        /// </summary>
        public int ConvertToHashCode()
        {
            int x = 2;

            x = x * 314159 + m_menuOption.GetHashCode();
            x = x * 314159 + m_menuOptionParams.GetHashCode();

            x = x * 314159 + m_URL.GetHashCode();
            x = x * 314159 + m_splashURL.GetHashCode();

            if( m_action != null )
                x = x * 314159 + m_action.GetHashCode();

            return x;
        }

        public BrainsssMenuItem m_menuOption;
        public string           m_menuOptionParams;
        
        public string           m_URL, m_splashURL;

        public Action           m_action;
    }
    #endregion

    #region Private Constants

    /// <summary>
    /// Column order of a splash CSV row; ENUM_SIZE is 4, the fewest columns accepted.
    /// </summary>
    private enum CSV_Splash
    {
        URL           = 0,
        MO         = 1,
        ButtonParams    = 2,

        SplashURL       = 3,

        ENUM_SIZE,
    }
    #endregion

    #region Static Accessor methods
    private static BrainsssGameState GameState
    {
        get{ return BrainsssGlobals.GameState; }
        set{ BrainsssGlobals.GameState = value; }
    }
    #endregion

    #region Initialization - instantiate the dialog box if neccesary
    private static GameObject s_existingDialog = null;
    private static bool s_visible;

    public static bool IsVisible
    {
        get { return s_visible; }
    }

    /// <summary>
    /// Instantiates the banner prefab, takes the LinkEnable from its root and finds the image and
    /// button through ObjectRegister names.
    /// </summary>
    private static void InstanceDialog()
    {
        if( s_existingDialog != null )
        {
            s_dialogLinkEnable.enabled = true;
        }

        s_existingDialog    = PrefabLoader.InstanceGameObject( "Prefabs/GUI/BannerSplashGUI" );

        s_dialogLinkEnable  = s_existingDialog.GetComponent<LinkEnable>();

        s_splashImage       = ObjectRegister.GetComponent<GUITexture>( "BannerSplashGUI.image" );

        s_menuItem          = ObjectRegister.GetComponent<BrainsssMenu>( "BannerSplashGUI.button" );
    }

    private static void SetLayerRecursively(GameObject p_gameObjectBase, int p_newLayer)
    {
        if( null == p_gameObjectBase )
        {
            return;
        }
        
        p_gameObjectBase.layer = p_newLayer;
        
        foreach( Transform child in p_gameObjectBase.transform )
        {
            if( null == child )
            {
                continue;
            }
            SetLayerRecursively( child.gameObject, p_newLayer );
        }
    }
    #endregion

    #region Image Downloader
    /// <summary>
    /// Shared host for both the retry and the download coroutines; whichever needs it first creates
    /// it.
    /// </summary>
    private static BlankMono                        s_mono  = null;
    /// <summary>
    /// Downloads the banner image and, on success, loads it into a new texture and calls ShowDialog
    /// again, which now finds the texture and shows the banner.
    /// </summary>
    private static IEnumerator<WWW>                 SplashTextureDownloader( SplashData p_data )
    {
        WWW     www         = new WWW( p_data.m_splashURL );

        yield return www;

        // A splash still open keeps its texture; this one waits its turn and downloads again then.
        if( s_visible )
        {
            ShowDialog( p_data );
            yield break;
        }

        // Cleanup old texture

        if( s_splashTexture != null )
        {
            UnityEngine.Object.Destroy( s_splashTexture );
        }

        // Create new texture

        s_splashTexture     = new Texture2D( 512, 512, TextureFormat.PVRTC_RGBA4, false );

        // A texture is created whether or not the download worked; a failed one is released, so the
        // next show downloads again.
        if( www.error != null )
        {
            // No ShowDialog call on failure, so that request ends here.
            UnityEngine.Object.Destroy( s_splashTexture );
            s_splashTexture = null;
        }
        else
        {
            www.LoadImageIntoTexture( s_splashTexture );

            ShowDialog( p_data );
        }
    }
    #endregion

    #region Dialog Control
    /// <summary>
    /// The default action closes the banner, destroying its object.
    /// </summary>
    public static void ShowDialog( BrainsssMenuItem p_menuOption, string p_menuOptionParams, string p_URL, string p_splashURL )
    {
        ShowDialog( p_menuOption, p_menuOptionParams, p_URL, p_splashURL, () => CloseDialog() );
    }
    public static void ShowDialog( BrainsssMenuItem p_menuOption, string p_menuOptionParams, string p_URL, string p_splashURL, Action p_action )
    {
        SplashData  theData = new SplashData( p_menuOption, p_menuOptionParams, p_URL, p_splashURL, p_action );

        ShowDialog( theData );
    }

    private static List<int>        s_dialogQueue   = null;
    private static int              s_currentDialog;

    /// <summary>
    /// Waits 0.5 s and removes the hash before retrying, so the retry is not dropped as a
    /// duplicate.
    /// </summary>
    private static IEnumerator<WaitForSeconds> ShowDialogWorker( SplashData p_data )
    {
        yield return new WaitForSeconds( 0.5f );

        s_dialogQueue.Remove( p_data.ConvertToHashCode() );
        ShowDialog( p_data );
    }

    /// <summary>
    /// Runs three stages in order: a blocked request is queued, a request without a texture starts
    /// a download, and only then is the banner shown.
    /// </summary>
    public static void ShowDialog( SplashData p_data )
    {
        if( null == s_dialogQueue )
        {
            s_dialogQueue   = new List<int>();
        }

        if( null == p_data )
        {
            return;
        }

        int     theHash     = p_data.ConvertToHashCode();

        // Wait for other dialogs to close before opening this one
        
        if( s_visible || BrainsssModalDialog.IsVisible || Application.isLoadingLevel )
        {
            // Dropped if already waiting or if it matches the splash last shown.
            if( s_dialogQueue.Contains( theHash ) || s_currentDialog == theHash )
            {
                GlobalDebug.Log( "Skipping " + theHash );
                return;
            }

            s_dialogQueue.Add( theHash );
            
            if( null == s_mono )
            {
                GameObject theObj = new GameObject( "_dialogWorker_" );
                // Kept through the empty scene that a level start, restart or quit clears, so a
                // waiting request is not lost with it.
                theObj.tag   = "DontDestroy";
                s_mono       = theObj.AddComponent<BlankMono>();
            }
            
            s_mono.StartCoroutine( ShowDialogWorker( p_data ) );
            return;
        }

        // Download texture if not ready

        if( s_splashTexture == null )
        {
            // Download starts even while another download may run; the visible check in the
            // downloader queues any that finish while a banner is up.
            if( null == s_mono )
            {
                GameObject theObj = new GameObject( "_splashTextureDownloader_" );
                // Kept through the empty scene that a level start, restart or quit clears, so a
                // waiting request is not lost with it.
                theObj.tag   = "DontDestroy";
                s_mono       = theObj.AddComponent<BlankMono>();
            }
            
            s_mono.StartCoroutine( SplashTextureDownloader( p_data ) );
            return;
        }
        
        // Visible is set before the GUI is built, so other requests from here on queue.
        s_currentDialog     = theHash;
        s_visible           = true;

        bool    wasBase  = GameState == BrainsssGameState.LEVEL
                        || GameState == BrainsssGameState.PAUSE_MENU
                        || GameState == BrainsssGameState.LEVEL_SUCCESS
                        || GameState == BrainsssGameState.LEVEL_FAILURE
						|| GameState == BrainsssGameState.GAME_LEVEL_UPGRAGES;

        if( GameState == BrainsssGameState.LEVEL )
        {
            BrainsssApplication.TriggerMenuOption( BrainsssMenuItem.PAUSE_LEVEL, string.Empty, string.Empty );
        }

        // Always true, so every splash snapshots and disables all hit checks.
        bool    FULL_MODAL  = true;
        if( FULL_MODAL )
        {
            s_GUIHitCheckState  = GUIHitCheck.StoreState();
            GUIHitCheck.DisableAll();
        }

        InstanceDialog();

        if( wasBase )
        {
            SetLayerRecursively( s_existingDialog, 27 );
        }
        else
        {
            SetLayerRecursively( s_existingDialog, 27 );
        }
        
        // Setup button

        s_menuItem.m_menuOption  = p_data.m_menuOption;
        // The single button takes the request's option, parameters, URL and action.
        s_menuItem.parameters    = p_data.m_menuOptionParams;
        s_menuItem.m_URL         = p_data.m_URL;

        s_menuItem.m_runAction   = p_data.m_action;
        
        // The texture is only shared with the image, so it is freed by HideDialog.
        s_splashImage.texture   = s_splashTexture;
    }
    
    /// <summary>
    /// Hides, then destroys the banner at once and clears the reference so the next show
    /// instantiates it again.
    /// </summary>
    public static void CloseDialog()
    {
        if( null == s_existingDialog )
        {
            return;
        }

        HideDialog();

        UnityEngine.Object.DestroyImmediate( s_existingDialog );
        s_existingDialog = null;
    }

    /// <summary>
    /// The texture is destroyed here before anything else, even when no splash object exists. The
    /// reference goes at once, so a splash shown later in this frame downloads its own.
    /// </summary>
    public static void HideDialog()
    {
        if( s_splashTexture != null )
        {
            UnityEngine.Object.Destroy( s_splashTexture );
            s_splashTexture = null;
        }

        if( null == s_existingDialog )
        {
            return;
        }
        
        s_dialogLinkEnable.enabled  = false;

        GUIHitCheck.RestoreState( s_GUIHitCheckState );
        s_GUIHitCheckState      = null;

        s_visible = false;
    }
    #endregion

    #region File I/O
    /// <summary>
    /// Shows each CSV row of the file as a splash.
    /// </summary>
    public static void ShowFromFile( string p_file )
    {
        List<List<string>>  theDialogList   = CSVIO.Read( p_file, 1, 1 );
        foreach( List<string> dialogData in theDialogList )
        {
            ShowFromStringList( dialogData );
        }
    }

    /// <summary>
    /// Each `*.spl` save file is decrypted, shown row by row and deleted, so each is used once.
    /// </summary>
    public static void CheckForUserDialogs()
    {
        List<string>   theFoundFiles   = SaveGameData.FindFiles( string.Empty, "*.spl" );
        if( theFoundFiles == null || theFoundFiles.Count == 0 )
        {
            return;
        }

        foreach( string fileName in theFoundFiles )
        {
            List<List<string>> theDialogs = CSVIO.ReadString( CryptoHelper.Decrypt( SaveGameData.ReadFileData( fileName, string.Empty, false ) ), 1, 1 );
            foreach( List<string> dialogData in theDialogs )
            {
                ShowFromStringList( dialogData );
            }
            
            SaveGameData.DeleteFile( fileName, false );
        }
    }

    /// <summary>
    /// Rows under 4 columns are ignored. An unparsed menu option becomes NONE, and the button
    /// closes the banner through the default action.
    /// </summary>
    public static void ShowFromStringList( List<string> p_data )
    {
        if( null == p_data || p_data.Count < (int)CSV_Splash.ENUM_SIZE )
        {
            return;
        }

        ShowDialog( CSVHelper.StringToEnum<BrainsssMenuItem>( p_data[(int)CSV_Splash.MO], true, BrainsssMenuItem.NONE ), p_data[(int)CSV_Splash.ButtonParams], p_data[(int)CSV_Splash.URL], p_data[(int)CSV_Splash.SplashURL] );
    }
    #endregion
}
