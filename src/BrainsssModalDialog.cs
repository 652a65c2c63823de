/*
 * Shows a three-button dialog built from a prefab, fed by code, by CSV files or by encrypted
 * `*.dlg` save files. Every public overload fills in defaults and ends in ShowDialog(ModalData).
 * That call either shows the request at once or, while this dialog, a splash, a level load or the
 * SPLASH game state blocks it, queues the request's hash and retries every 0.5 s through a
 * coroutine on a kept GameObject. Static fields hold the one dialog instance, the queue and the
 * saved GUI hit-check state. HideDialog clears that state and the visible flag.
 */
using System;
using System.Collections.Generic;
using MitaRa.IO;
using UnityEngine;

public static class BrainsssModalDialog
{
    #region Members

    /// <summary>
    /// Turned on by every show and off by HideDialog; the dialog GameObject itself stays
    /// instantiated between uses.
    /// </summary>
    private static LinkEnable         s_dialogLinkEnable   = null;

    private static GUIText            s_dialogTitle        = null;
    private static GUIText            s_dialogContent      = null;

    private static GUIText            s_dialogButtonLeftText   = null;
    private static GUIText            s_dialogButtonCenterText = null;
    private static GUIText            s_dialogButtonRightText  = null;

    private static GUITexture         s_dialogButtonLeft   = null;
    private static GUITexture         s_dialogButtonCenter = null;
    private static GUITexture         s_dialogButtonRight  = null;

    /// <summary>
    /// Hit-check snapshot taken only when a modal request is shown, handed back to
    /// GUIHitCheck.RestoreState on hide and then cleared.
    /// </summary>
    private static Dictionary<GUIHitCheck, bool>    s_GUIHitCheckState      = null;

    /// <summary>
    /// Host for the retry coroutines, created on the first blocked request and reused for every
    /// later one.
    /// </summary>
    private static BlankMono          s_mono               = null;
    /// <summary>
    /// Hashes of requests that are waiting to retry, so the same request asked for again while
    /// blocked is dropped instead of queued twice.
    /// </summary>
    private static List<int>          s_dialogQueue        = null;
    /// <summary>
    /// Hash of the request most recently put on screen; a blocked request with the same hash is
    /// dropped.
    /// </summary>
    private static int                s_currentDialog;
    #endregion

    #region Data

    /// <summary>
    /// One dialog request: texts, modality and, per button, a menu option with parameters, a URL
    /// and an action, all copied onto the button's BrainsssMenu when shown.
    /// </summary>
    public class ModalData
    {
        public ModalData( string p_title, string p_content,
                          string p_leftButton, string p_centerButton, string p_rightButton,
                          bool p_modal,
                          BrainsssMenuItem p_leftMenuOption, BrainsssMenuItem p_centerMenuOption, BrainsssMenuItem p_rightMenuOption,
                          string p_leftMenuOptionParams, string p_centerMenuOptionParams, string p_rightMenuOptionParams,
                          string p_leftURL, string p_centerURL, string p_rightURL,
                          Action p_leftAction, Action p_centerAction, Action p_rightAction )
        {
            m_title                 = p_title;
            m_content               = p_content;

            m_buttonLeftText        = p_leftButton;
            m_buttonCenterText      = p_centerButton;
            m_buttonRightText       = p_rightButton;
            
            m_modal                 = p_modal;

            m_leftMenuOption        = p_leftMenuOption;
            m_centerMenuOption      = p_centerMenuOption;
            m_rightMenuOption       = p_rightMenuOption;
            
            m_leftMenuOptionParams  = p_leftMenuOptionParams;
            m_centerMenuOptionParams= p_centerMenuOptionParams;
            m_rightMenuOptionParams = p_rightMenuOptionParams;

            m_leftURL               = p_leftURL;
            m_centerURL             = p_centerURL;
            m_rightURL              = p_rightURL;

            m_leftAction            = p_leftAction;
            m_centerAction          = p_centerAction;
            m_rightAction           = p_rightAction;
        }

        /// <summary>
        /// Folds each field into x as x = x * 314159 + field hash, wrapping on int overflow. For
        /// example, x starts at 2, so after the title it is 628318 + title hash. Every string field
        /// must be non-null, or its GetHashCode call throws.
        /// </summary>
        public int ConvertToHashCode()
        {
            int x = 2;

            x = x * 314159 + m_title.GetHashCode();
            x = x * 314159 + m_content.GetHashCode();
            
            x = x * 314159 + m_buttonLeftText.GetHashCode();
            x = x * 314159 + m_buttonCenterText.GetHashCode();
            x = x * 314159 + m_buttonRightText.GetHashCode();
            
            x = x * 314159 + m_modal.GetHashCode();
            
            x = x * 314159 + m_leftMenuOption.GetHashCode();
            x = x * 314159 + m_centerMenuOption.GetHashCode();
            x = x * 314159 + m_rightMenuOption.GetHashCode();
            
            x = x * 314159 + m_leftMenuOptionParams.GetHashCode();
            x = x * 314159 + m_centerMenuOptionParams.GetHashCode();
            x = x * 314159 + m_rightMenuOptionParams.GetHashCode();
            
            x = x * 314159 + m_leftURL.GetHashCode();
            x = x * 314159 + m_centerURL.GetHashCode();
            x = x * 314159 + m_rightURL.GetHashCode();

            // A null action adds nothing, so requests differing only by a null versus a missing
            // action hash alike.
            if( m_leftAction != null )
                x = x * 314159 + m_leftAction.GetHashCode();

            if( m_centerAction != null )
                x = x * 314159 + m_centerAction.GetHashCode();

            if( m_rightAction != null )
                x = x * 314159 + m_rightAction.GetHashCode();

            return x;
        }

        public string           m_title, m_content;

        public string           m_buttonLeftText, m_buttonCenterText, m_buttonRightText;
        public bool             m_modal;

        public BrainsssMenuItem m_leftMenuOption, m_centerMenuOption, m_rightMenuOption;
        public string           m_leftMenuOptionParams, m_centerMenuOptionParams, m_rightMenuOptionParams;

        public string           m_leftURL, m_centerURL, m_rightURL;

        public Action           m_leftAction, m_centerAction, m_rightAction;
    }
    #endregion

    #region Private Constants

    /// <summary>
    /// Column positions of one CSV row. URLs come before menu options here, unlike the ModalData
    /// constructor, so ShowFromStringList must pick the overload that takes URLs first.
    /// </summary>
    private enum CSV_Dialog
    {
        Title           = 0,
        Content         = 1,

        LeftButton      = 2,
        CenterButton    = 3,
        RightButton     = 4,

        Modal           = 5,
        
        LeftURL         = 6,
        CenterURL       = 7,
        RightURL        = 8,
        
        LeftMO          = 9,
        CenterMO        = 10,
        RightMO         = 11,

        LeftButtonParams         = 12,
        CenterButtonParams       = 13,
        RightButtonParams        = 14,

        /// <summary>
        /// Equals 15, the fewest columns a row may have; shorter rows are ignored.
        /// </summary>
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
    /// <summary>
    /// Set once by InstanceDialog and never cleared in this class, so later shows reuse the same
    /// GUI objects.
    /// </summary>
    private static GameObject s_existingDialog = null;
    private static bool s_visible;

    public static bool IsVisible
    {
        get { return s_visible; }
    }

    /// <summary>
    /// Instantiates the prefab once and then looks its parts up by name in ObjectRegister, which
    /// needs the prefab to have registered them under these exact names.
    /// </summary>
    private static void InstanceDialog()
    {
        if( s_existingDialog != null )
        {
            return;
        }
        
        s_existingDialog    = PrefabLoader.InstanceGameObject( "Prefabs/GUI/ModalDialogGUI" );
        
        s_dialogLinkEnable  = ObjectRegister.GetComponent<LinkEnable>( "ModalDialogGUI.LinkEnble" );

        s_dialogTitle       = ObjectRegister.GetComponent<GUIText>( "ModalDialogGUI.Title" );
        s_dialogContent     = ObjectRegister.GetComponent<GUIText>( "ModalDialogGUI.Content" );

        s_dialogButtonLeftText      = ObjectRegister.GetComponent<GUIText>( "ModalDialogGUI.ButtonLeftText" );
        s_dialogButtonCenterText    = ObjectRegister.GetComponent<GUIText>( "ModalDialogGUI.ButtonCenterText" );
        s_dialogButtonRightText     = ObjectRegister.GetComponent<GUIText>( "ModalDialogGUI.ButtonRightText" );

        s_dialogButtonLeft      = ObjectRegister.GetComponent<GUITexture>( "ModalDialogGUI.ButtonLeft" );
        s_dialogButtonCenter    = ObjectRegister.GetComponent<GUITexture>( "ModalDialogGUI.ButtonCenter" );
        s_dialogButtonRight     = ObjectRegister.GetComponent<GUITexture>( "ModalDialogGUI.ButtonRight" );
    }
    #endregion

    #region Dialog Control

    /// <summary>
    /// Single-button form: left and right labels are empty, so those buttons get hidden, and
    /// through the 230 overload every button's action is HideDialog.
    /// </summary>
    public static void ShowDialog( string p_title, string p_content, string p_centerButton, bool p_modal )
    {
        ShowDialog( p_title, p_content, string.Empty, p_centerButton, string.Empty, p_modal, 
                    BrainsssMenuItem.NONE, BrainsssMenuItem.NONE, BrainsssMenuItem.NONE, string.Empty, string.Empty, string.Empty );
    }
    public static void ShowDialog( string p_title, string p_content, string p_centerButton, BrainsssMenuItem p_centerMenuOption, bool p_modal )
    {
        ShowDialog( p_title, p_content, string.Empty, p_centerButton, string.Empty, p_modal,
                    BrainsssMenuItem.NONE, p_centerMenuOption, BrainsssMenuItem.NONE, string.Empty, string.Empty, string.Empty );
    }
    /// <summary>
    /// Takes caller actions as given; menu options are NONE and URLs are empty.
    /// </summary>
    public static void ShowDialog( string p_title, string p_content,
                                   string p_leftButton, string p_centerButton, string p_rightButton,
                                   bool p_modal, Action p_leftAction, Action p_centerAction, Action p_rightAction )
    {
        ShowDialog( p_title, p_content,
                    p_leftButton, p_centerButton, p_rightButton,
                    p_modal,
                    BrainsssMenuItem.NONE, BrainsssMenuItem.NONE, BrainsssMenuItem.NONE,
                    string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty,
                    p_leftAction, p_centerAction, p_rightAction );
    }
    /// <summary>
    /// URL-only form; each button also gets a HideDialog action, so pressing it closes the dialog.
    /// </summary>
    public static void ShowDialog( string p_title, string p_content,
                                   string p_leftButton, string p_centerButton, string p_rightButton,
                                   bool p_modal,
                                   string p_leftURL, string p_centerURL, string p_rightURL )
    {
        ShowDialog( p_title, p_content,
                    p_leftButton, p_centerButton, p_rightButton,
                    p_modal,
                    BrainsssMenuItem.NONE, BrainsssMenuItem.NONE, BrainsssMenuItem.NONE,
                    string.Empty, string.Empty, string.Empty,
                    p_leftURL, p_centerURL, p_rightURL,
                    () => HideDialog(),
                    () => HideDialog(),
                    () => HideDialog() );
    }

    /// <summary>
    /// Menu-option form with empty URLs; a HideDialog action is added for each button.
    /// </summary>
    public static void ShowDialog( string p_title, string p_content,
                                   string p_leftButton, string p_centerButton, string p_rightButton,
                                   bool p_modal,
                                   BrainsssMenuItem p_leftMenuOption, BrainsssMenuItem p_centerMenuOption, BrainsssMenuItem p_rightMenuOption,
                                   string p_leftMenuOptionParams, string p_centerMenuOptionParams, string p_rightMenuOptionParams)
    {
        ShowDialog( p_title, p_content,
                    p_leftButton, p_centerButton, p_rightButton,
                    p_modal,
                    p_leftMenuOption, p_centerMenuOption, p_rightMenuOption,
                    p_leftMenuOptionParams, p_centerMenuOptionParams, p_rightMenuOptionParams,
                    string.Empty, string.Empty, string.Empty,
                    () => HideDialog(),
                    () => HideDialog(),
                    () => HideDialog()
                    );
    }
    public static void ShowDialog( string p_title, string p_content,
                                   string p_leftButton, string p_centerButton, string p_rightButton,
                                   bool p_modal,
                                   BrainsssMenuItem p_leftMenuOption, BrainsssMenuItem p_centerMenuOption, BrainsssMenuItem p_rightMenuOption,
                                   string p_leftMenuOptionParams, string p_centerMenuOptionParams, string p_rightMenuOptionParams,
                                   Action p_leftAction, Action p_centerAction, Action p_rightAction)
    {
        ShowDialog( p_title, p_content,
                    p_leftButton, p_centerButton, p_rightButton,
                    p_modal,
                    p_leftMenuOption, p_centerMenuOption, p_rightMenuOption,
                    p_leftMenuOptionParams, p_centerMenuOptionParams, p_rightMenuOptionParams,
                    string.Empty, string.Empty, string.Empty,
                    p_leftAction, p_centerAction, p_rightAction
            );
    }
    /// <summary>
    /// URLs with caller actions; menu options are NONE and their parameters are empty.
    /// </summary>
    public static void ShowDialog( string p_title, string p_content,
                                   string p_leftButton, string p_centerButton, string p_rightButton,
                                   bool p_modal,
                                   string p_leftURL, string p_centerURL, string p_rightURL,
                                   Action p_leftAction, Action p_centerAction, Action p_rightAction )
    {
        ShowDialog( p_title, p_content,
                    p_leftButton, p_centerButton, p_rightButton,
                    p_modal,
                    BrainsssMenuItem.NONE, BrainsssMenuItem.NONE, BrainsssMenuItem.NONE,
                    string.Empty, string.Empty, string.Empty,
                    p_leftURL, p_centerURL, p_rightURL,
                    p_leftAction, p_centerAction, p_rightAction );
    }
    
    /// <summary>
    /// URLs come before menu options in this signature, matching the CSV column order used by
    /// ShowFromStringList.
    /// </summary>
    public static void ShowDialog( string p_title, string p_content,
                                   string p_leftButton, string p_centerButton, string p_rightButton,
                                   bool p_modal,
                                   string p_leftURL, string p_centerURL, string p_rightURL, 
                                   BrainsssMenuItem p_leftMenuOption, BrainsssMenuItem p_centerMenuOption, BrainsssMenuItem p_rightMenuOption,
                                   string p_leftMenuOptionParams, string p_centerMenuOptionParams, string p_rightMenuOptionParams )
    {
        ShowDialog( p_title, p_content,
                    p_leftButton, p_centerButton, p_rightButton,
                    p_modal,
                    p_leftMenuOption, p_centerMenuOption, p_rightMenuOption,
                    p_leftMenuOptionParams, p_centerMenuOptionParams, p_rightMenuOptionParams,
                    p_leftURL, p_centerURL, p_rightURL,
                    () => HideDialog(),
                    () => HideDialog(),
                    () => HideDialog()
            );
    }

    /// <summary>
    /// Depth-first walk that sets the layer on the object and on every descendant; a null root does
    /// nothing.
    /// </summary>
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

    /// <summary>
    /// Wraps all arguments in a ModalData and hands it to the queue-aware ShowDialog.
    /// </summary>
    public static void ShowDialog( string p_title, string p_content,
                                   string p_leftButton, string p_centerButton, string p_rightButton,
                                   bool p_modal,
                                   BrainsssMenuItem p_leftMenuOption, BrainsssMenuItem p_centerMenuOption, BrainsssMenuItem p_rightMenuOption,
                                   string p_leftMenuOptionParams, string p_centerMenuOptionParams, string p_rightMenuOptionParams,
                                   string p_leftURL, string p_centerURL, string p_rightURL,
                                   Action p_leftAction, Action p_centerAction, Action p_rightAction )
    {
        ModalData theData = new ModalData(p_title, p_content,
                                          p_leftButton, p_centerButton, p_rightButton,
                                          p_modal,
                                          p_leftMenuOption, p_centerMenuOption, p_rightMenuOption,
                                          p_leftMenuOptionParams, p_centerMenuOptionParams, p_rightMenuOptionParams,
                                          p_leftURL, p_centerURL, p_rightURL,
                                          p_leftAction, p_centerAction, p_rightAction );

        ShowDialog( theData );
    }

    /// <summary>
    /// Retry step: waits 0.5 s and removes the hash before calling ShowDialog again, or the
    /// Contains check would drop the retry. If still blocked, the call queues it again for another
    /// wait.
    /// </summary>
    private static IEnumerator<WaitForSeconds> ShowDialogWorker( ModalData p_data )
    {
        yield return new WaitForSeconds( 0.5f );

        s_dialogQueue.Remove( p_data.ConvertToHashCode() );
        ShowDialog( p_data );
    }
    /// <summary>
    /// Entry point for every overload. It either queues a blocked request or shows it at once by
    /// copying its data into the GUI and the three buttons.
    /// </summary>
    public static void ShowDialog( ModalData p_data )
    {
        if( null == s_dialogQueue )
        {
            s_dialogQueue   = new List<int>();
        }
        
        // The queue exists before this check, so it is never null for the coroutine even after an
        // early null return.
        if( null == p_data )
        {
            return;
        }

        int     theHash     = p_data.ConvertToHashCode();

        // A splash or a level load also blocks the dialog, so the two kinds never overlap; so does
        // the start screen, which would bring the main menu up live under a modal dialog.
        if( s_visible || BrainsssModalSplash.IsVisible || Application.isLoadingLevel || GameState == BrainsssGameState.SPLASH )
        {
            // Only identical requests are dropped; two with the same hash count as identical.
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

            // Each queued request runs its own coroutine, so several waiting dialogs retry on
            // their own 0.5 s timers.
            s_mono.StartCoroutine( ShowDialogWorker( p_data ) );
            return;
        }

        // Marked visible before anything else, so any show requested during the following steps is
        // queued.
        s_currentDialog = theHash;
        s_visible = true;

        bool    wasBase  = GameState == BrainsssGameState.LEVEL
                        || GameState == BrainsssGameState.PAUSE_MENU
                        || GameState == BrainsssGameState.LEVEL_SUCCESS
                        || GameState == BrainsssGameState.LEVEL_FAILURE
						|| GameState == BrainsssGameState.GAME_LEVEL_UPGRAGES;

        // A level in play is paused by the menu option before the dialog appears.
        if( GameState == BrainsssGameState.LEVEL )
        {
            BrainsssApplication.TriggerMenuOption( BrainsssMenuItem.PAUSE_LEVEL, string.Empty, string.Empty );
        }

        // Only modal requests snapshot and disable all hit checks; non-modal ones leave other GUI
        // buttons live.
        if( p_data.m_modal )
        {
            s_GUIHitCheckState  = GUIHitCheck.StoreState();
            GUIHitCheck.DisableAll();
        }

        InstanceDialog();

        // Both branches put the whole dialog tree on layer 27.
        if( wasBase )
        {
            SetLayerRecursively( s_existingDialog, 27 );
        }
        else
        {
            SetLayerRecursively( s_existingDialog, 27 );
        }

        s_dialogTitle.text      = p_data.m_title;
        s_dialogContent.text    = p_data.m_content;

        s_dialogButtonLeftText.text    = p_data.m_buttonLeftText;
        s_dialogButtonCenterText.text  = p_data.m_buttonCenterText;
        s_dialogButtonRightText.text   = p_data.m_buttonRightText;

        // Each button texture is expected to carry a BrainsssMenu, which receives the option,
        // parameters, URL and action for its click.
        BrainsssMenu    theLeftMenu     = s_dialogButtonLeft.GetComponent<BrainsssMenu>();
        BrainsssMenu    theCenterMenu   = s_dialogButtonCenter.GetComponent<BrainsssMenu>();
        BrainsssMenu    theRightMenu    = s_dialogButtonRight.GetComponent<BrainsssMenu>();

        theLeftMenu.m_menuOption    = p_data.m_leftMenuOption;
        theCenterMenu.m_menuOption  = p_data.m_centerMenuOption;
        theRightMenu.m_menuOption   = p_data.m_rightMenuOption;

        theLeftMenu.parameters      = p_data.m_leftMenuOptionParams;
        theCenterMenu.parameters    = p_data.m_centerMenuOptionParams;
        theRightMenu.parameters     = p_data.m_rightMenuOptionParams;

        theLeftMenu.m_URL     = p_data.m_leftURL;
        theCenterMenu.m_URL   = p_data.m_centerURL;
        theRightMenu.m_URL    = p_data.m_rightURL;

        theLeftMenu.m_runAction   = p_data.m_leftAction;
        theCenterMenu.m_runAction = p_data.m_centerAction;
        theRightMenu.m_runAction  = p_data.m_rightAction;
        
        // The LinkEnable object is activated as well as enabled, since HideDialog only disables
        // the component.
        s_dialogLinkEnable.gameObject.SetActive( true );
        s_dialogLinkEnable.enabled = true;

        // An empty label deactivates that button's GameObject; a null label throws on Length.
        if( p_data.m_buttonLeftText.Length == 0 )
        {
            s_dialogButtonLeft.gameObject.SetActive( false );
        }

        if( p_data.m_buttonCenterText.Length == 0 )
        {
            s_dialogButtonCenter.gameObject.SetActive( false );
        }

        if( p_data.m_buttonRightText.Length == 0 )
        {
            s_dialogButtonRight.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Hides without destroying: the component is disabled, hit checks come back from the snapshot
    /// and the visible flag clears, which lets queued requests through on their next retry.
    /// </summary>
    public static void HideDialog()
    {
        if( null == s_existingDialog )
        {
            return;
        }

        s_dialogLinkEnable.enabled  = false;

        GUIHitCheck.RestoreState( s_GUIHitCheckState );
        s_GUIHitCheckState      = null;
        
        s_visible   = false;
    }
    #endregion

    #region File I/O
    /// <summary>
    /// Shows every row of a CSV file; rows that are too short are skipped by ShowFromStringList.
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
    /// Each `*.dlg` save file is decrypted, parsed as CSV and shown row by row, then deleted.
    /// </summary>
    public static void CheckForUserDialogs()
    {
        List<string>   theFoundFiles   = SaveGameData.FindFiles( string.Empty, "*.dlg" );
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
			
			// Deleted after its rows are handed over, even if they were only queued, so each file
			// is used once.
			SaveGameData.DeleteFile( fileName, false );
		}
    }

    /// <summary>
    /// Turns one CSV row into a dialog. Rows with fewer than 15 columns or a null row are ignored.
    /// </summary>
    public static void ShowFromStringList( List<string> p_data )
    {
        if( null == p_data || p_data.Count < (int)CSV_Dialog.ENUM_SIZE )
        {
            return;
        }

        // A ";" in a text column stands for a line break, for example "Hi;there" shows on two
        // lines; URL and parameter columns keep ";" as is.
        string  l_title = p_data[(int)CSV_Dialog.Title].Replace( ";", "\n" );
        string  l_content = p_data[(int)CSV_Dialog.Content].Replace( ";", "\n" );

        string  l_leftButton = p_data[(int)CSV_Dialog.LeftButton].Replace( ";", "\n" );
        string  l_centerButton = p_data[(int)CSV_Dialog.CenterButton].Replace( ";", "\n" );
        string  l_rightButton = p_data[(int)CSV_Dialog.RightButton].Replace( ";", "\n" );

        // Menu options that do not parse fall back to NONE, and the buttons get HideDialog actions
        // from the 278 overload.
        ShowDialog( l_title, l_content,
            l_leftButton, l_centerButton, l_rightButton,
            CSVHelper.ParseBool( p_data[(int)CSV_Dialog.Modal] ),
            p_data[(int)CSV_Dialog.LeftURL], p_data[(int)CSV_Dialog.CenterURL], p_data[(int)CSV_Dialog.RightURL],
            CSVHelper.StringToEnum<BrainsssMenuItem>( p_data[(int)CSV_Dialog.LeftMO], true, BrainsssMenuItem.NONE ),
            CSVHelper.StringToEnum<BrainsssMenuItem>( p_data[(int)CSV_Dialog.CenterMO], true, BrainsssMenuItem.NONE ),
            CSVHelper.StringToEnum<BrainsssMenuItem>( p_data[(int)CSV_Dialog.RightMO], true, BrainsssMenuItem.NONE ),
            p_data[(int)CSV_Dialog.LeftButtonParams], p_data[(int)CSV_Dialog.CenterButtonParams], p_data[(int)CSV_Dialog.RightButtonParams] );
    }
    #endregion
}
