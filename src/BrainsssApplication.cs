#region Using
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Text.RegularExpressions;
using System.Text;
#endregion
/// <summary>
/// The static helpers below read the object passed to SetInstacnce in Awake. Until that runs, most
/// of them return neutral values or do nothing.
/// </summary>
public class BrainsssApplication : MonoBehaviour, IApplicationGlobals
{
	#region Public Settings
	/// <summary>
	/// SplashUpdate destroys these objects once splashDelay has passed since the main menu was
	/// preloaded.
	/// </summary>
	public List<GameObject> m_splashClearObjects;
	
	public bool m_casualMode;
	/// <summary>
	/// One-shot flag: Update sees it, clears it and forces the rate dialog once.
	/// </summary>
	public bool m_showRateDialog;
	public bool m_debugDraw;
	public bool m_loadUserData;
	
	public Camera m_mainMenuCamera;
	
	public bool m_clearPlayerPrefs;

	public AudioSource m_musicPlayer;
	public AudioClip m_menuMusic;
	public AudioSource m_globalSoundPlayer;
	public AudioSource m_globalDialogPlayer;
	
	/// <summary>
	/// Idle voice lines wait a random span of game time between these two values, drawn in
	/// CharacterExpressCheckIdle. Flee and attack lines use the fixed minimum gaps below.
	/// </summary>
	public float m_expressionIdleMin;
	public float m_expressionIdleMax;
	public float m_expressionFleeingMin;
	public float m_expressionAttackingMin;
	
	/// <summary>
	/// These scales multiply the user's saved volume before it reaches an AudioSource. The saved
	/// value itself stays unscaled.
	/// </summary>
	public float m_musicVolumeScale = 1.0f;
	public float m_soundVolumeScale = 1.0f;
	public float m_dialogVolumeScale = 1.0f;
	/// <summary>
	/// Extra multipliers applied on top of the sound volume for zombie selection and conversion
	/// sounds only.
	/// </summary>
	public float m_zombieSelectionVolume = 1.0f;
	public float m_convertVolume = 1.0f;
	
	public bool m_hideRadar;
	public GameObject m_audioSourcePrefab3D;
	
	/// <summary>
	/// Created in Awake and shared through GUIAudioSource.s_audioSources.
	/// </summary>
	private List<AudioSource> m_GUIAudioSources;
	
	/// <summary>
	/// Seconds after m_startTime (set when the main menu is preloaded in Start) before SplashUpdate
	/// leaves the splash state.
	/// </summary>
	public float splashDelay;
	
	public bool m_dontUseSpeechBubble;
	/// <summary>
	/// Instantiated once per voiced character line and parented to the speaker, unless
	/// m_dontUseSpeechBubble is set.
	/// </summary>
	public GameObject m_generalSpeechBubble;
	

	/// <summary>
	/// Current rage meter, kept between 0 and m_rageMaxValue by the RageValue setter. TriggerRage
	/// needs at least m_rageActivationValue, and a rage run lasts m_rageDepleteTime seconds before
	/// upgrade scaling.
	/// </summary>
	public float m_rageValue;
	public float m_rageMaxValue = 5.0f;
	public float m_rageActivationValue = 5.0f;
	public float m_rageDepleteTime = 10.0f;
	public float m_rageHealthScale = 2.0f;
	public float m_rageDamageScale = 2.0f;
	public float m_rageSpeedScale = 1.3f;
	public float m_rageHumanConvertValue = 1.0f;
	public float m_rageHumanStructureValue = 1.0f;
	
	/// <summary>
	/// Awake raises this to 1.5 when the screen width is 960 or 480.
	/// </summary>
	public float m_characterScaleMulti = 1.0f;

	/// <summary>
	/// PreLoadMainMenu instantiates one of these backdrops, picked by the current TimeOfDay,
	/// together with the matching background texture and materials.
	/// </summary>
	public GameObject m_mainMenuBackdropMorningTime;
	public GameObject m_mainMenuBackdropDayTime;
	public GameObject m_mainMenuBackdropSunsetTime;
	public GameObject m_mainMenuBackdropNightTime;
	public GameObject m_mainMenuBackdropHalloweenTime;
	
	public Texture2D m_mainMenuMorningBackground;
	public Texture2D m_mainMenuDayBackground;
	public Texture2D m_mainMenuSunsetBackground;
	public Texture2D m_mainMenuNightBackground;
	public Texture2D m_mainMenuHalloweenBackground;
	
	public Material m_morningCharacter;
	public Material m_dayCharacter;
	public Material m_sunsetCharacter;
	public Material m_nightCharacter;
	public Material m_halloweenCharacter;
	/// <summary>
	/// Set to the time-of-day material in PreLoadMainMenu and applied to the menu actors 0.2 s
	/// later.
	/// </summary>
	private Material m_menuCharacter;
	
	public Material m_morningCharOutline;
	public Material m_dayCharOutline;
	public Material m_sunsetCharOutline;
	public Material m_nightCharOutline;
	public Material m_halloweenCharOutline;
	private Material m_menuCharOutline;
	
	public bool m_leftHanded;
	
	public GUITexture m_mainMenuBackground;
	
	/// <summary>
	/// Hour thresholds handed to TimeOfDayManager.Initialize in Awake.
	/// </summary>
	public int morningStart = 5;
	public int dayStart = 11;
	public int sunsetStart = 17;
	public int nightStart = 20;
	
	public int hour = 12;
	public int m_GUIAudioSourceCount = 10;
	
	public BrainsssMenuSmokeTester m_smokeTester;
	#endregion
	#region Private Settings
	private FilterScreenshot m_menuBackdrop;
	
	/// <summary>
	/// Z positions for the blurred background: forward while a level is loading, backward once the
	/// level scene has been added.
	/// </summary>
	private float m_backgroundForward = 100.0f;
	private float m_backgroundBackward = -1001.0f;
	
	/// <summary>
	/// Replaced in Awake by the real resolution as "width x height", for example "1136x640", and
	/// passed to Scene.GetLoadName for each load.
	/// </summary>
	private string screenKey = "960x640";
	/// <summary>
	/// Filled in Awake with every string whose key matches levelTip_ followed by digits. The
	/// failure screen shows one at random.
	/// </summary>
	private List<string> m_levelTips = new List<string>();
	
	private float m_sessionTimeStarted;
	/// <summary>
	/// Real time at which the last full minute of play was credited. It is static, so it does not
	/// reset with the instance.
	/// </summary>
	private static float m_sessionUpdateTimer;
	
	/// <summary>
	/// When true, Update skips the per-state updates. It is false during the splash and while the
	/// options menu is open.
	/// </summary>
	private bool m_idle;
	private float m_startTime;
	
	private bool m_loadAdditive;
	
	/// <summary>
	/// Each flag turns true once its prefab has been instantiated and found. ClearPreloaded resets
	/// the flags before a level loads, because that load clears the scene.
	/// </summary>
	private bool m_mainMenuPreloaded;
	private bool m_optionsMenuPreloaded;
	private bool m_phaseMenuPreloaded;
	private bool m_levelMenuPreloaded;
	private bool m_confirmRestartPreloaded;
	private bool m_confirmQuitPreloaded;
	
	private bool m_levelZoomed;
	/// <summary>
	/// Set when the level upgrades menu closes, so the next EnableLevelMenu jumps straight to the
	/// level's marker instead of sliding there. It is cleared after one use.
	/// </summary>
	private static bool s_dontSnapLevelSlideCanvas;
	
	private GameObject m_mainMenuGroup;
	private LinkEnable m_mainGUIGroup;
	private LinkEnable m_mainCamerasGUIGroup;

	private GameObject m_optionsMenuGroup;
	private GameObject m_creditsGroup;
	
	private GameObject m_phaseMenuGroup;
	private LinkEnable m_starsBucksGroup;
	
	private GameObject m_levelMenuGroup;
	
	private GameObject m_restartLevelConfirmGroup;
	private GameObject m_quitLevelConfirmGroup;
	
	private GameObject m_lockedIGFGroup;
	
	private GameObject m_phaseLockedStarsGroup;
	private GameObject m_phaseComingSoonGroup;

	private LinkEnable m_comicGroup;
	private LinkEnable m_confirmComicGroup;
	
	private LinkEnable m_levelSuccessGroup;
	/// <summary>
	/// Set when the failure screen loads. The in-game upgrades menu hides this group while open and
	/// restores it on close; when it is null, the pause menu is hidden and restored instead.
	/// </summary>
	private static LinkEnable s_levelFailureGroup;
	
	/// <summary>
	/// The upgrades menu opened from the level menu and the one opened during play are kept apart,
	/// since each has its own prefab and close behaviour.
	/// </summary>
	private static LevelUpgradesMenu s_levelUpgradesMenu;
	private static LevelUpgradesMenu s_gameLevelUpgradesMenu;
	
	/// <summary>
	/// The last confirm parameters, stored lowercased so the post-load coroutines can replay the
	/// request once the dialog prefab exists.
	/// </summary>
	private string m_restartLevelConfrimParams;
	private string m_quitLevelConfrimParams;
	
	private string m_comicParams;
	
	private string m_successFailureParams;
	
	private float m_musicVolume;
	private float m_soundVolume;
	private float m_dialogVolume;

	/// <summary>
	/// Phase index of the level menu last shown. Quitting a level, or a locked next phase, returns
	/// to this phase.
	/// </summary>
	private int m_lastPhaseMask;
	
	private ScreenDraggable m_musicDrag;
	private ScreenDraggable m_soundDrag;
	private ScreenDraggable m_dialogDrag;
	
	/// <summary>
	/// Latches true once the user has dragged the matching slider, until UpdateAudioSlider applies
	/// the new value.
	/// </summary>
	private bool m_musicWasDragged;
	private bool m_soundWasDragged;
	private bool m_dialogWasDragged;
	
	private AudioClip soundClipTester;
	
	private static bool s_buyingDialog;
		
	/// <summary>
	/// Comic icon textures decoded while the options menu is open; they are destroyed when it
	/// closes.
	/// </summary>
	private List<Texture2D> m_createdTextures;
	private List<TextAsset> m_createdTextAssets;
	
	/// <summary>
	/// Comic icons cloned into the options menu; they are destroyed when it closes.
	/// </summary>
	private List<GameObject> m_optionsSpawnedComicIcons;
	#endregion
	#region Static Properties
	private static BrainsssApplication _instance;
	
	/// <summary>
	/// True until Awake has registered an instance, and again if the registered object has been
	/// destroyed, because Unity's == treats destroyed objects as null.
	/// </summary>
	public static bool IsNullInstance
	{
		get { return _instance == null; }
	}
	
	public static BrainsssApplication Instance
	{
		get
		{
			return _instance;
		}
	}
	
	/// <summary>
	/// Game times before which the next idle, flee or attack line is refused. A value of -1 marks
	/// the idle timer as not yet started. ClearPreloaded resets all of these before each level.
	/// </summary>
	private static float s_idleNext = -1.0f;
	private static float s_fleeingNext = -1.0f;
	private static float s_attackingNext = -1.0f;
	/// <summary>
	/// Countdown of idle requests that are still refused after the idle timer has expired; see
	/// CharacterExpressCheckIdle.
	/// </summary>
	private static int s_idleSourceIndex;
	
	/// <summary>
	/// Returns 0 without an instance, which makes the idle gap zero.
	/// </summary>
	public static float ExpressionIdleMin
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_expressionIdleMin;
		}
	}
	
	public static float ExpressionIdleMax
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_expressionIdleMax;
		}
	}
	
	public static float ExpressionFleeingMin
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_expressionFleeingMin;
		}
	}
	
	public static float ExpressionAttackingMin
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_expressionAttackingMin;
		}
	}
	
	/// <summary>
	/// Returns 1 rather than 0 without an instance, so character scaling stays neutral.
	/// </summary>
	public static float CharacterScaleMultiplier
	{
		get
		{
			if(_instance == null) { return 1.0f; }
			return _instance.m_characterScaleMulti;
		}
	}
	
	/// <summary>
	/// Plays a random selection sound from the zombie's own voice box.
	/// </summary>
	public static void Event_ZombieSelect(Zombie p_zombie)
	{
		if(_instance == null) { return; }
		PlayAudioClipPicker("ZombieSelection", p_zombie.m_voiceBox, _instance.m_zombieSelectionVolume);
	}
	#endregion
	#region Public Properties
	public bool DebugDraw
	{
		get { return m_debugDraw; }
	}
	#endregion
	#region Private Functions
	/// <summary>
	/// "EmptyScene" is never loaded as a scene. It clears the current objects in place; every other
	/// name is resolved for the current resolution.
	/// </summary>
	private void LoadLevel(string pName)
	{
		if(pName == "EmptyScene")
		{
			ClearEmptyScene();
			return;
		}
		Application.LoadLevel(Scene.GetLoadName(pName, screenKey, true));
	}
	/// <summary>
	/// Starts loading and then runs the callback once loading ends. For "EmptyScene" no scene load
	/// is started, so the callback may run immediately.
	/// </summary>
	private void LoadLevelAndWait(string p_level, SimpleDelegateIntParam p_methodWithInt, int p_intParam)
	{
		LoadLevel(p_level);
		StartCoroutine(WaitForLoadAndRun(p_methodWithInt, p_intParam));
	}
	private void LoadLevelAndWait(string p_level, SimpleDelegateNoParams p_method)
	{
		LoadLevel(p_level);
		StartCoroutine(WaitForLoadAndRun(p_method));
	}
	/// <summary>
	/// Returns the async operation so a coroutine can yield on it until the level has been added.
	/// </summary>
	private AsyncOperation LoadLevelAdditiveAsync(string pName)
	{
		return Application.LoadLevelAdditiveAsync(
			Scene.GetLoadName(pName, screenKey, true)
			);
	}
	/// <summary>
	/// A coroutine runs up to its first yield straight away, so if no load is in progress, p_method
	/// is called before StartCoroutine returns.
	/// </summary>
	private IEnumerator WaitForLoadAndRun(SimpleDelegateNoParams p_method)
	{
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		p_method();
	}
	private IEnumerator WaitForLoadAndRun(SimpleDelegateIntParam p_methodWithInt, int p_intParam)
	{
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		p_methodWithInt(p_intParam);
	}
	#endregion
	#region Static Internals
	/// <summary>
	/// Pass-throughs to BrainsssGlobals, so the current level and game state are shared with code
	/// outside this class.
	/// </summary>
	private static LevelDef CurrentLevel
	{
		get { return BrainsssGlobals.CurrentLevel; }
		set { BrainsssGlobals.CurrentLevel = value; }
	}
	private static BrainsssGameState GameState
	{
		get { return BrainsssGlobals.GameState; }
		set { BrainsssGlobals.GameState = value; }
	}
	/// <summary>
	/// Objects are looked up by registered name; lookups made before the prefab has been
	/// instantiated return nothing.
	/// </summary>
	private static GameObject GetGameObject(string pName)
	{
		return ObjectRegister.GetObject<GameObject>(pName);
	}
	#endregion
	#region Static Properties
	/// <summary>
	/// The rage multipliers below all read 0 without an instance.
	/// </summary>
	public static float RageHealthScale
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_rageHealthScale;
		}
	}
	
	public static float RageDamageScale
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_rageDamageScale;
		}
	}
	
	public static float RageSpeedScale
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_rageSpeedScale;
		}
	}
	
	public static float RageHumanConvertValue
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_rageHumanConvertValue;
		}
	}
	
	public static float RageHumanStructureValue
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_rageHumanStructureValue;
		}
	}
	
	/// <summary>
	/// Adds rage and updates conversion statistics. The statistics are counted even without an
	/// instance; only the sound needs one.
	/// </summary>
	public static void Event_HumanConverted(Human p_human)
	{
		// Upgrades increase the rage gained. For example, a RageScale of 0.5 with a convert value
		// of 1 adds 1.5 to the meter.
		float l_rageScale = 1.0f + LevelUpgradeManager.RageScale;
		RageValue += RageHumanConvertValue * l_rageScale;
		BrainsssUserStats.TotalHumansConverted += 1;
		// Conversions made while rage is active are also counted separately.
		if(BrainsssGlobals.RageActive) { BrainsssUserStats.TotalHumansConvertedRaging += 1; }
		if(p_human.IsType(EntityType.Human_Police))
		{
			BrainsssUserStats.TotalPoliceConverted += 1;
		}
		else if(p_human.IsType(EntityType.Human_Scientist))
		{
			BrainsssUserStats.TotalScientistsConverted += 1;
		}
		else if(p_human.IsType(EntityType.Human_Soldier))
		{
			BrainsssUserStats.TotalSoldiersConverted += 1;
		}
		else if(p_human.IsType(EntityType.Human_Hazmat))
		{
			BrainsssUserStats.TotalHazmatsConverted += 1;
		}
		if(_instance == null) { return; }
		// The 3D source plays where the human stood and is destroyed after 3 seconds.
		PlayAudioClipPickerAtPoint("HumanConvert", p_human.Position, _instance.m_convertVolume, 3.0f);
	}
	
	public static void Event_ZombieConverted(Zombie p_zombie)
	{
		BrainsssUserStats.TotalZombiesConverted += 1;
		if(_instance == null) { return; }
		PlayAudioClipPickerAtPoint("ZombieConvert", p_zombie.Position, _instance.m_convertVolume, 3.0f);
	}
	
	public static void Event_ZombieKilled(Zombie p_zombie)
	{
		BrainsssUserStats.TotalZombiesKilled += 1;
	}
	
	public static void Event_HumanKilled(Human p_human)
	{
		BrainsssUserStats.TotalHumansKilled += 1;
	}
	
	/// <summary>
	/// Structures flagged m_noRageValue still count toward the statistic but give no rage.
	/// </summary>
	public static void TriggerHumanStructureDestroyed(HumanStructure p_structure)
	{
		float l_rageScale = 1.0f + LevelUpgradeManager.RageScale;
		if(!p_structure.m_noRageValue)
		{
			RageValue += RageHumanStructureValue * l_rageScale;
		}
		BrainsssUserStats.TotalHumanStructuresDestroyed += 1;
	}
	#endregion
	#region Public Internals
	private delegate void SetVolumeDelegate(float p_volume);
	private delegate void SimpleDelegateNoParams();
	private delegate void SimpleDelegateIntParam(int p_intParam);
	private delegate void SimpleDelegateStringParam(string pStringParam);
	#endregion
	#region Static Internals
	/// <summary>
	/// The three volumes are stored in BrainsssUserStats and default to 1 when nothing has been
	/// saved.
	/// </summary>
	private static float MusicVolume
	{
		get
		{
			return BrainsssUserStats.GetValue(
				BrainsssUserStats.GlobalKeys.musicVolume,
				1.0f);
		}
		set
		{
			BrainsssUserStats.SetValue(
				BrainsssUserStats.GlobalKeys.musicVolume,
				value);
		}
	}
	
	private static float SoundVolume
	{
		get
		{
			return BrainsssUserStats.GetValue(
				BrainsssUserStats.GlobalKeys.soundVolume,
				1.0f);
		}
		set
		{
			BrainsssUserStats.SetValue(
				BrainsssUserStats.GlobalKeys.soundVolume,
				value);
		}
	}
	
	private static float DialogVolume
	{
		get
		{
			return BrainsssUserStats.GetValue(
				BrainsssUserStats.GlobalKeys.dialogVolume,
				1.0f);
		}
		set
		{
			BrainsssUserStats.SetValue(
				BrainsssUserStats.GlobalKeys.dialogVolume,
				value);
		}
	}
	#endregion
	#region Static Properties
	/// <summary>
	/// Reads 0 and ignores writes when there is no instance.
	/// </summary>
	public static float RageValue
	{
		get
		{
			if(_instance == null) { return 0.0f; }
			return _instance.m_rageValue;
		}
		set
		{
			if(_instance == null) { return; }
			// While rage runs, only decreases are accepted, so converting humans cannot refill a
			// meter that is already draining.
			if(BrainsssGlobals.RageActive && value > _instance.m_rageValue) { return; }
			// Clamped to the meter range. With a max of 5, a request of 6 stores 5 and a request
			// of -1 stores 0.
			_instance.m_rageValue = Mathf.Clamp(value, 0.0f, _instance.m_rageMaxValue);
			// The level receives the fill fraction; for example, 2.5 of 5 passes 0.5.
			BrainsssLevel.ApplyRageTime(_instance.m_rageValue / _instance.m_rageMaxValue);
		}
	}
	#endregion
	#region Static Internals
	/// <summary>
	/// Spawns a temporary 3D audio source at a world point and plays a picked clip from it.
	/// </summary>
	public static void PlayAudioClipPickerAtPoint(
		string p_pickerID, Vector3 p_point, float p_volume, float p_destoryTime)
	{
		if(_instance == null) { return; }
		GameObject l_audioSource = (GameObject)Object.Instantiate(
			_instance.m_audioSourcePrefab3D,
			p_point,
			Quaternion.identity);
		// Names the object after the picker and the point, formatted to two decimals; for example,
		// "HumanConvert_1.50_0.00_-3.25".
		l_audioSource.name = p_pickerID + "_" +
			string.Format("{0, 2:f}_{1, 2:f}_{2, 2:f}",
				p_point.x, p_point.y, p_point.z);

		AudioSource l_source = l_audioSource.audio;
		// A time of zero or less leaves the spawned source in place.
		if(p_destoryTime > 0.0f)
		{
			Object.Destroy(l_audioSource, p_destoryTime);
		}
		PlayAudioClipPicker(p_pickerID, l_source, p_volume);
	}
	
	/// <summary>
	/// Waits p_delay seconds and then plays through the global sound player.
	/// </summary>
	private static IEnumerator PlayAudioClipPickerDelayed(string p_UID, float p_delay, float p_volumeScale)
	{
		yield return new WaitForSeconds(p_delay);
		PlayAudioClipPicker(p_UID.ToLower(), p_volumeScale);
	}
	
	public static void PlayAudioClipPickerDelay(string p_UID, float p_delay)
	{
		PlayAudioClipPickerDelay(p_UID, p_delay, 1.0f);
	}
	
	/// <summary>
	/// Needs an instance, because the coroutine runs on it.
	/// </summary>
	public static void PlayAudioClipPickerDelay(string p_UID, float p_delay, float p_volumeScale)
	{
		if(_instance == null) { return; }
		_instance.StartCoroutine(PlayAudioClipPickerDelayed(p_UID, p_delay, p_volumeScale));
	}
	
	public static void PlayAudioClipPicker(string p_UID)
	{
		PlayAudioClipPicker(p_UID, 1.0f);
	}
	
	public static void PlayAudioClipPicker(string p_UID, float p_volumeScale)
	{
		if(_instance == null) { return; }
		PlayAudioClipPicker(p_UID, _instance.m_globalSoundPlayer, p_volumeScale);
	}
	
	public static void PlayAudioClipPicker(string p_UID, AudioSource p_fromSource)
	{
		PlayAudioClipPicker(p_UID, p_fromSource, 1.0f);
	}
	
	/// <summary>
	/// Every picker overload ends here. The id is lowercased before lookup, and nothing plays if no
	/// clip is returned or the source is missing or disabled.
	/// </summary>
	public static void PlayAudioClipPicker(string p_UID, AudioSource p_fromSource, float p_volumeScale)
	{
		AudioClip l_clip = AudioClipPicker.GetNextCached(p_UID.ToLower());
		if(l_clip == null) { return; }
		if(p_fromSource == null || !p_fromSource.enabled) { return; }
		// Pitch follows Time.timeScale, so sounds speed up and slow down with the game speed.
		p_fromSource.pitch = Time.timeScale;
		// Volume is the saved sound volume times the sound scale times p_volumeScale; for example,
		// 0.5 × 1 × 0.8 = 0.4.
		p_fromSource.PlayOneShot(l_clip, (SoundVolume * _instance.m_soundVolumeScale) * p_volumeScale);
	}
	
	/// <summary>
	/// Plays one clip at the given volume, with pitch following the game's time scale.
	/// </summary>
	public static void PlayAudioClip(
		AudioClip p_clip, AudioSource p_source, float p_volume)
	{
		p_source.pitch = Time.timeScale;
		p_source.PlayOneShot(p_clip, p_volume);
	}
	
	public static void PlayAudioClip(
		AudioClip p_clip, AudioSource p_source)
	{
		PlayAudioClip(p_clip, p_source, SoundVolume * _instance.m_soundVolumeScale);
	}
	
	public static void PlayExpressionAudioClip(
		AudioClip p_clip, AudioSource p_source)
	{
		PlayAudioClip(p_clip, p_source, DialogVolume * _instance.m_soundVolumeScale);
	}
	
	/// <summary>
	/// One throttle is shared by all characters. When the timer expires, it restarts with a random
	/// gap and draws a random count below the entity count; that many further callers are refused
	/// before one is allowed. For example, with 30 entities and a count of 7, the eighth caller
	/// after expiry speaks. The first call after a reset only starts the timer and returns false.
	/// </summary>
	private static bool CharacterExpressCheckIdle()
	{
		bool l_randomInit = s_idleNext < 0.0f;
		if(BrainsssLevel.GameTime < s_idleNext) { return false; }
		if(s_idleSourceIndex > 0) { s_idleSourceIndex--; return false; }
		s_idleNext = BrainsssLevel.GameTime + Random.Range(ExpressionIdleMin, ExpressionIdleMax);
		s_idleSourceIndex = Random.Range(0, BrainsssLevel.EntityManger.Entities.Count);
		if(l_randomInit) { return false; }
		return true;
	}
	
	/// <summary>
	/// Allows one flee line per ExpressionFleeingMin seconds of game time across all characters.
	/// </summary>
	private static bool CharacterExpressCheckFleeing()
	{
		if(BrainsssLevel.GameTime < s_fleeingNext) { return false; }
		s_fleeingNext = BrainsssLevel.GameTime + ExpressionFleeingMin;
		return true;
	}
	
	/// <summary>
	/// Allows one attack line per ExpressionAttackingMin seconds of game time across all
	/// characters.
	/// </summary>
	private static bool CharacterExpressCheckAttacking()
	{
		if(BrainsssLevel.GameTime < s_attackingNext) { return false; }
		s_attackingNext = BrainsssLevel.GameTime + ExpressionAttackingMin;
		return true;
	}
	
	/// <summary>
	/// Plays a voice line for a character when the character can speak, is visible and has the
	/// expression, and the shared throttle for that expression allows it.
	/// </summary>
	public static void CharacterExpress(Character p_char, string p_expression)
	{
		if(p_char == null || p_char.m_voiceBox == null || _instance == null) { return; }
		// Characters whose renderer is not visible stay silent; characters without a renderer
		// check are not filtered.
		if(p_char.m_rendererCheck != null && !p_char.m_rendererCheck.isVisible) { return; }
		string l_voiceBoxChar = p_char.m_voiceBoxCharacter;
		if(!VoiceBox.HasExpression(l_voiceBoxChar, p_expression)) { return; }
		bool l_voiceExpressionOk = false;
		// "patrol" shares the idle throttle, so idle and patrol lines count against the same
		// timer.
		if(p_expression.Equals("idle"))
		{
			l_voiceExpressionOk = CharacterExpressCheckIdle();
		}
		else if(p_expression.Equals("flee"))
		{
			l_voiceExpressionOk = CharacterExpressCheckFleeing();
		}
		else if(p_expression.Equals("attack"))
		{
			l_voiceExpressionOk = CharacterExpressCheckAttacking();
		}
		else if(p_expression.Equals("patrol"))
		{
			l_voiceExpressionOk = CharacterExpressCheckIdle();
		}
		// Expression names other than the four above never play, because the flag stays false.
		if(!l_voiceExpressionOk) { return; }
		
		AudioClip l_expressionClip = VoiceBox.Get(l_voiceBoxChar, p_expression);
		if(l_expressionClip != null)
		{
			// The clip is also assigned to the voice box, and the voice box is enabled before
			// PlayOneShot, since PlayAudioClipPicker refuses disabled sources.
			p_char.m_voiceBox.clip = l_expressionClip;
			p_char.m_voiceBox.enabled = true;
			PlayExpressionAudioClip(l_expressionClip, p_char.m_voiceBox);
			// The option drops only the bubble; the line is still voiced.
			if(!_instance.m_dontUseSpeechBubble)
			{
				GameObject l_speechBubble = (GameObject)Object.Instantiate(
					_instance.m_generalSpeechBubble, Vector3.zero, Quaternion.identity);
				l_speechBubble.GetComponent<SpeechBubble>().m_target = p_char.gameObject;
				l_speechBubble.transform.parent = p_char.transform;
			}
		}
	}
	
	/// <summary>
	/// Ends any rage run: it clears the active flag, empties the meter and resets the meter GUI.
	/// </summary>
	public static void ResetRage()
	{
		if(_instance == null) { return; }
		BrainsssGlobals.RageActive = false;
		RageValue = 0.0f;
		BrainsssLevel.RageMeterGUIReset();
	}
	
	/// <summary>
	/// Starts rage only when none is running and the meter has reached the activation value. It
	/// records usage and then starts both the timer coroutine and the level's depletion effect.
	/// </summary>
	public static void TriggerRage()
	{
		if(_instance == null || BrainsssGlobals.RageActive) { return; }
		if(_instance.m_rageValue < _instance.m_rageActivationValue) { return; }
		BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.rageUsed);
		BrainsssUserStats.TotalRageUsed++;
		
		_instance.StartCoroutine(_instance.RageWorker());
		// Upgrades extend the rage duration; for example, a deplete time of 10 with a
		// RageTimeScale of 0.2 gives 12 seconds.
		float l_rageScale = 1.0f + LevelUpgradeManager.RageTimeScale;
		GlobalDebug.Log("Time Scale " + _instance.m_rageDepleteTime * l_rageScale);
		BrainsssLevel.DoRageDeplete(
			_instance.m_rageDepleteTime * l_rageScale);
	}
	
	public static void SkipTutorial()
	{
		BrainsssLevel.EndStartPaused();
	}
	
	/// <summary>
	/// Times one rage run in fixed steps and calls ResetRage at the end.
	/// </summary>
	private IEnumerator RageWorker()
	{
		// The coroutine runs to its first yield inside TriggerRage, so this check sees the same
		// state that TriggerRage just checked, and it sets the active flag straight away.
		if(BrainsssGlobals.RageActive || m_rageValue < m_rageActivationValue) { yield break; }
		BrainsssGlobals.RageActive = true;
		float l_rageTimeScale = 1.0f + LevelUpgradeManager.RageTimeScale;
		float l_depleteValue = m_rageDepleteTime * l_rageTimeScale;
		GlobalDebug.Log("Time Scale " + _instance.m_rageDepleteTime * l_rageTimeScale);
		// Counts down in fixed-update steps; 12 seconds at a 0.02 fixed delta takes 600 steps.
		while(l_depleteValue > 0.0f)
		{
			yield return new WaitForFixedUpdate();
			l_depleteValue -= Time.fixedDeltaTime;
		}
		ResetRage();
	}
	
	/// <summary>
	/// Sets the player volume to the level times the music scale and saves the unscaled level. For
	/// example, 0.5 with a scale of 0.8 plays at 0.4 and stores 0.5.
	/// </summary>
	private static void ApplyMusicVolume(float pLevel)
	{
		if(_instance == null) { return; }
		_instance.m_musicPlayer.volume = pLevel * _instance.m_musicVolumeScale;
		MusicVolume = pLevel;
	}
	
	private static void ApplySoundVolume(float pLevel)
	{
		if(_instance == null) { return; }
		_instance.m_globalSoundPlayer.volume = pLevel * _instance.m_soundVolumeScale;
		SoundVolume = pLevel;
	}
	
	private static void ApplyDialogVolume(float pLevel)
	{
		if(_instance == null) { return; }
		_instance.m_globalDialogPlayer.volume = pLevel * _instance.m_dialogVolumeScale;
		DialogVolume = pLevel;
	}
	
	/// <summary>
	/// Called once from Awake; all static helpers read the instance stored here.
	/// </summary>
	private static void SetInstacnce(BrainsssApplication instance)
	{
		_instance = instance;
	}
	
	/// <summary>
	/// Forwards a menu component's option, parameters and sound picker id.
	/// </summary>
	public static void TriggerMenuOption(BrainsssMenu p_menu)
	{
		TriggerMenuOption(p_menu.m_menuOption, p_menu.parameters, p_menu.m_audioClipPicker);
	}
	
	/// <summary>
	/// Central dispatcher for menu actions. p_params carries a phase index, level id, group number,
	/// product suffix or sub-command, depending on the option.
	/// </summary>
	public static void TriggerMenuOption(BrainsssMenuItem p_menuOption, string p_params, string p_pickerID)
	{
		// The button sound plays before the instance check, so it still plays when no instance
		// exists.
		if(!string.IsNullOrEmpty(p_pickerID))
		{
			PlayAudioClipPicker(p_pickerID);
		}
		
		if(_instance == null) { return; }
		int l_gameSpeed = 0;
		switch(p_menuOption)
		{
		case BrainsssMenuItem.OPTIONS_MENU:
			_instance.DoOptionsMenu();
			break;
		case BrainsssMenuItem.CREDITS:
			_instance.DoCredits();
			break;
		case BrainsssMenuItem.MAIN_MENU:
			_instance.DoMainMenu();
			break;
		case BrainsssMenuItem.PHASE_MENU:
			_instance.DoPhaseMenu();
			break;
		case BrainsssMenuItem.GENERAL_HELP:
			BrainsssHelpDialog.Show(p_params);
			break;
		case BrainsssMenuItem.BUY_PHASE_PACK:
			if(BrainsssGlobals.BrainsssFree)
			{
			}
			break;
		case BrainsssMenuItem.BUY_FULL_GAME:
			if(BrainsssGlobals.BrainsssFree)
			{
				BrainsssIAP.BuyIAP(BrainsssGlobals.ProductPrefix + ".unlockAll");
			}
			break;
		case BrainsssMenuItem.LEVEL_MENU:
			_instance.DoLevelMenu(p_params);
			break;
		case BrainsssMenuItem.HERO_MENU:
			_instance.DoHeroMenu();
			break;
		case BrainsssMenuItem.TOGGLE_HERO:
			HeroManager.ToggleHero(p_params);
			break;
		case BrainsssMenuItem.CLEAR_HERO_LOCKED_STARS:
			HeroManager.HideHeroLockedStars();
			break;
		case BrainsssMenuItem.UNLOCK_ALL_HEROES:
			HeroManager.UnlockAllHeroes();
			break;
		case BrainsssMenuItem.LOAD_FROM_CLOUD:
			// Without cloud access, an error is shown and nothing is loaded or saved.
			if(!Cloud.IsCloudAvailable()) { Cloud.ShowCloudError(); break; }
			Cloud.Load();
			break;
		case BrainsssMenuItem.SAVE_TO_CLOUD:
			if(!Cloud.IsCloudAvailable()) { Cloud.ShowCloudError(); break; }
			Cloud.Save();
			break;
		case BrainsssMenuItem.LEVEL:
			_instance.EnableLevel(true, p_params);
			break;
		case BrainsssMenuItem.PAUSE_LEVEL:
			BrainsssPauseMenu.EnablePauseMenu(true);
			break;
		case BrainsssMenuItem.SPLIT_SELECTION:
			BrainsssLevel.SplitSelection();
			BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.splitUsed);
			break;
		case BrainsssMenuItem.SELECT_ALL:
			BrainsssLevel.SelectAll();
			BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.selectAllUsed);
			break;
		case BrainsssMenuItem.GROUP_SELECT:
			// The parameter must be a numeric string that fits in 16 bits, because Convert.ToInt16
			// throws on anything else.
			BrainsssLevel.GroupSelect(System.Convert.ToInt16(p_params));
			BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.groupSelectUsed);
			break;
		case BrainsssMenuItem.GROUP_SET:
			BrainsssLevel.GroupSet(System.Convert.ToInt16(p_params));
			BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.groupSetUsed);
			break;
		case BrainsssMenuItem.FAST_FORWARD_GAME:
			BrainsssFastForward.Toggle();
			break;
		// The flag is toggled in the saved stats and then read back into GUIResManager, so the GUI
		// uses the stored value.
		case BrainsssMenuItem.TOGGLE_LEFT_HANDED:
			BrainsssUserStats.ToggleValue(BrainsssUserStats.GlobalKeys.leftHanded, false);
			GUIResManager.s_leftHanded = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.leftHanded, false);
			break;
		case BrainsssMenuItem.TOGGLE_GROUPING_TOOLBAR:
			BrainsssUserStats.ToggleValue(BrainsssUserStats.GlobalKeys.groupingToolbar, false);
			break;
		case BrainsssMenuItem.TOGGLE_CLOUD_AUTO:
			BrainsssUserStats.ToggleValue(BrainsssUserStats.GlobalKeys.cloudAuto, false);
			break;
		// The definitions are reparsed because they are loaded under the current mode.
		case BrainsssMenuItem.TOGGLE_CASUAL_MODE:
			BrainsssGlobals.CasualMode = !BrainsssGlobals.CasualMode;
			ReprocessDefs();
			break;
		// Game speed steps between -1 and 1. SLOW from 0 stores -1, SLOW again keeps -1, and FAST
		// from 1 keeps 1.
		case BrainsssMenuItem.TOGGLE_SPEED_SLOW:
			l_gameSpeed = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.gameSpeed, 0);
			BrainsssUserStats.SetValue(BrainsssUserStats.GlobalKeys.gameSpeed, Mathf.Max(-1, l_gameSpeed - 1));
			break;
		case BrainsssMenuItem.TOGGLE_SPEED_FAST:
			l_gameSpeed = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.gameSpeed, 0);
			BrainsssUserStats.SetValue(BrainsssUserStats.GlobalKeys.gameSpeed, Mathf.Min(1, l_gameSpeed + 1));
			break;
		case BrainsssMenuItem.SHOW_CHOOSE_GAMEMODE:
			BrainsssChooseGameMode.ShowDialog();
			break;
		case BrainsssMenuItem.CLOSE_CHOOSE_GAMEMODE:
			BrainsssChooseGameMode.CloseDialog();
			break;
		case BrainsssMenuItem.CHOOSE_GAMEMODE_HELP_CASUAL:
			// Closed first, so the help dialog keeps the buttons under it off.
			BrainsssChooseGameMode.CloseDialog();
			BrainsssModalDialog.ShowDialog(
				"CASUAL",
				"MANAGE A SINGLE GROUP of\nZombies to chase and Convert\nthe HUMANS\n(one finger touch, AUTO CAMERA)",
				"OK",
				BrainsssMenuItem.SHOW_CHOOSE_GAMEMODE,
				true
				);
			break;
		case BrainsssMenuItem.CHOOSE_GAMEMODE_HELP_STRATEGY:
			// Closed first, so the help dialog keeps the buttons under it off.
			BrainsssChooseGameMode.CloseDialog();
			BrainsssModalDialog.ShowDialog(
				"STRATEGY",
				"MANAGE MULTIPLE GROUPS of\nZombies to chase, TRAP\nand Convert the HUMANS\n(ADVANCED controls, lite RTS)",
				"OK",
				BrainsssMenuItem.SHOW_CHOOSE_GAMEMODE,
				true
				);
			break;
		// After the mode is set, the phase menu opens through this same dispatcher with an empty
		// picker id, so no second button sound plays.
		case BrainsssMenuItem.CHOOSE_GAMEMODE_CASUAL:
			BrainsssGlobals.CasualMode = true;
			BrainsssChooseGameMode.CloseDialog();
			TriggerMenuOption(BrainsssMenuItem.PHASE_MENU, string.Empty, string.Empty);
			break;
		case BrainsssMenuItem.CHOOSE_GAMEMODE_STRATEGY:
			BrainsssGlobals.CasualMode = false;
			BrainsssChooseGameMode.CloseDialog();
			TriggerMenuOption(BrainsssMenuItem.PHASE_MENU, string.Empty, string.Empty);
			break;
		case BrainsssMenuItem.BANNER_SPLASH_CLOSE:
			BrainsssModalSplash.CloseDialog();
			break;
		case BrainsssMenuItem.RESUME_LEVEL:
			BrainsssPauseMenu.EnablePauseMenu(false);
			break;
		// Quit and restart go through confirm dialogs; p_params is empty to open the dialog,
		// "cancel" to close it, or "activate" to carry out the action.
		case BrainsssMenuItem.QUIT_LEVEL:
			_instance.QuitConfirm(p_params);
			break;
		case BrainsssMenuItem.RESTART_LEVEL:
			_instance.RestartConfirm(p_params);
			break;
		case BrainsssMenuItem.NEXT_LEVEL:
			_instance.NextLevel();
			break;
		case BrainsssMenuItem.LEVEL_FAILURE:
			_instance.EnableLevelFailure(true, p_params);
			break;
		case BrainsssMenuItem.LEVEL_SUCCESS:
			_instance.EnableLevelSuccess(true, p_params);
			break;
		// Each opening of an upgrades menu is counted against the current level.
		case BrainsssMenuItem.LEVEL_UPGRADES:
			DoLevelUpgradesMenu(p_params);
			BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.powerupMenus);
			break;
		case BrainsssMenuItem.GAME_LEVEL_UPGRAGES:
			DoGameLevelUpgradesMenu(p_params);
			BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.levelPowerupMenus);
			break;
		case BrainsssMenuItem.TOGGLE_LEVEL_UPGRADE:
			_instance.ToggleLevelUpgrade(p_params);
			break;
		case BrainsssMenuItem.PROCESSING_PURCHASE_TOGGLE:
			BrainsssIAP.ToggleProcessingPurchase();
			break;
		case BrainsssMenuItem.BUY_LEVEL_UPGRADE:
			_instance.BuyLevelUpgrade(p_params);
			break;
		case BrainsssMenuItem.PHASE_LOCKED_STARS:
			_instance.ShowPhaseLockedStars(p_params);
			break;
		case BrainsssMenuItem.CLEAR_PHASE_LOCKED_STARS:
			_instance.HidePhaseLockedStars();
			break;
		case BrainsssMenuItem.UNLOCK_ALL_PHASES:
			_instance.UnlockAllPhases();
			break;
		case BrainsssMenuItem.PHASE_COMING_SOON:
			_instance.ShowPhaseComingSoon();
			break;
		case BrainsssMenuItem.CLEAR_PHASE_COMING_SOON:
			_instance.HidePhaseComingSoon();
			break;
		case BrainsssMenuItem.COMIC:
			_instance.Comic(true, p_params);
			break;
		case BrainsssMenuItem.RESET_SAVES:
			break;
		case BrainsssMenuItem.TRIGGER_RAGE:
			TriggerRage();
			break;
		case BrainsssMenuItem.SKIP_TUTORIAL:
			SkipTutorial();
			break;
		case BrainsssMenuItem.BUY_BRAINSSS_BUCKS:
			// The product id is the product prefix followed by the suffix passed as the parameter.
			BrainsssIAP.BuyIAP(BrainsssGlobals.ProductPrefix + p_params);
			break;
		case BrainsssMenuItem.TWITTER_BUTTON:
			Application.OpenURL("http://www.twitter.com/example_studio");
			BrainsssUserStats.TotalTwitterMenu++;
			break;
		case BrainsssMenuItem.FACEBOOK_BUTTON:
			Application.OpenURL("http://www.facebook.com/example_studio");
			BrainsssUserStats.TotalFacebookMenu++;
			break;
		case BrainsssMenuItem.GAMECENTER_BUTTON:
			Social.ShowAchievementsUI();
			BrainsssUserStats.TotalAchievementsMenu++;
			break;
		// Quitting is honoured only from the main menu; in any other state the option does
		// nothing.
		case BrainsssMenuItem.QUIT_APP:
			if(GameState == BrainsssGameState.MAIN_MENU)
			{
				Application.Quit();
				GlobalDebug.LogWarning("Quitting Application");
			}
			break;
		}
	}
	
	/// <summary>
	/// Does not restart the clip already playing unless p_force is set. The saved music volume is
	/// applied before every start.
	/// </summary>
	public static void PlayMusic(AudioClip pClip, bool p_force)
	{
		if(_instance == null)
		{
			GlobalDebug.Log("No instance to play music");
			return;
		}
		
		if(pClip == null) { return; }
		if(!p_force && _instance.m_musicPlayer.clip == pClip) { return; }
		ApplyMusicVolume(MusicVolume);
		_instance.m_musicPlayer.clip = pClip;
		_instance.m_musicPlayer.Play();
	}
	#endregion
	#region More public internals
	/// <summary>
	/// Static entry point so other classes can close whatever screen the current state owns.
	/// </summary>
	public static void DoDisableCurrent()
	{
		if(_instance == null) { return; }
		_instance.DisableCurrent();
	}
	
	/// <summary>
	/// Turns off the screen that belongs to the current GameState. States not listed, such as
	/// SPLASH, PAUSE_MENU and NONE, are left as they are.
	/// </summary>
	private void DisableCurrent()
	{
		switch(GameState)
		{
		case BrainsssGameState.MAIN_MENU:
			EnableMainMenu(false);
			break;
		case BrainsssGameState.OPTIONS_MENU:
			EnableOptionsMenu(false);
			break;
		case BrainsssGameState.CREDITS:
			EnableCredits(false);
			break;
		case BrainsssGameState.PHASE_MENU:
			EnablePhaseMenu(false);
			break;
		case BrainsssGameState.LEVEL_MENU:
			EnableLevelMenu(false, 0);
			break;
		case BrainsssGameState.HERO_MENU:
			HeroManager.EnableHeroMenu(false);
			break;
		case BrainsssGameState.LEVEL:
			EnableLevel(false, string.Empty);
			break;
		case BrainsssGameState.LEVEL_UPGRAGES:
			DisableLevelUpgradesMenu();
			break;
		case BrainsssGameState.GAME_LEVEL_UPGRAGES:
			DisableGameLevelUpgradesMenu();
			break;
		case BrainsssGameState.COMIC:
			this.Comic(false, string.Empty);
			break;
		case BrainsssGameState.LEVEL_SUCCESS:
			EnableLevelSuccess(false, string.Empty);
			break;
		case BrainsssGameState.LEVEL_FAILURE:
			EnableLevelFailure(false, string.Empty);
			break;
		}
	}
	#endregion
	#region More private internals
	/// <summary>
	/// Called before a level loads. The scene clear has destroyed the menu groups, so they must be
	/// rebuilt; the voice throttles also restart.
	/// </summary>
	private void ClearPreloaded()
	{
		m_levelMenuPreloaded = false;
		m_mainMenuPreloaded = false;
		m_optionsMenuPreloaded = false;
		m_phaseMenuPreloaded = false;
		m_confirmRestartPreloaded = false;
		m_confirmQuitPreloaded = false;
		s_idleNext = -1.0f;
		s_idleSourceIndex = 0;
		s_attackingNext = -1.0f;
		s_fleeingNext = -1.0f;
	}
	
	/// <summary>
	/// The dialog is built on first use; the post-load coroutine then calls this method again with
	/// the stored parameters.
	/// </summary>
	private void QuitConfirm(string pParameters)
	{	
		m_quitLevelConfrimParams = pParameters.ToLower();
		if(!m_confirmQuitPreloaded)
		{
			PreloadQuitConfirm();
			return;
		}
		// An empty parameter opens the dialog over a hidden pause menu.
		if(pParameters == string.Empty)
		{
			BrainsssPauseMenu.ShowPauseMenu(false, false);
			GameState = BrainsssGameState.PAUSE_MENU;
			m_quitLevelConfirmGroup.GetComponent<LinkEnable>().enabled = true;
			return;
		}
		if(pParameters == "cancel")
		{
			m_quitLevelConfirmGroup.GetComponent<LinkEnable>().enabled = false;
			BrainsssPauseMenu.ShowPauseMenu(true);
			return;
		}
		// Confirmed quit: it counts the quit, and also counts a mid-level quit unless a result
		// screen was showing. It then clears the scene and opens the level menu for the last
		// phase.
		if(pParameters == "activate")
		{
			m_quitLevelConfirmGroup.GetComponent<LinkEnable>().enabled = false;
			BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.quits);
			if(GameState != BrainsssGameState.LEVEL_FAILURE && GameState != BrainsssGameState.LEVEL_SUCCESS)
			{
				BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.midLevelQuits);
			}
			GameState = BrainsssGameState.NONE;
			LoadLevelAndWait("EmptyScene", DoLevelMenu, m_lastPhaseMask);
			return;
		}
	}
	
	/// <summary>
	/// Instantiates the dialog prefab; the coroutine finds its group and replays the request.
	/// </summary>
	private void PreloadQuitConfirm()
	{
		PrefabLoader.InstanceGameObject("Prefabs/GUI/ConfirmQuitLevelGUI");
		StartCoroutine(PostLoadConfirmQuit());
	}
	
	private IEnumerator PostLoadConfirmQuit()
	{
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		// The group is looked up only if it has not been stored already.
		if(m_quitLevelConfirmGroup == null)
		{
			m_quitLevelConfirmGroup = GetGameObject("ConfirmQuitLevelGroup");
		}
		m_confirmQuitPreloaded = true;
		QuitConfirm(m_quitLevelConfrimParams);
	}
	
	/// <summary>
	/// Works like QuitConfirm, except that a confirmed restart reloads the current level.
	/// </summary>
	private void RestartConfirm(string pParameters)
	{
		m_restartLevelConfrimParams = pParameters.ToLower();
		if(!m_confirmRestartPreloaded)
		{
			PreloadRestartConfirm();
			return;
		}
		if(pParameters == string.Empty)
		{
			BrainsssPauseMenu.ShowPauseMenu(false, false);
			GameState = BrainsssGameState.PAUSE_MENU;
			m_restartLevelConfirmGroup.GetComponent<LinkEnable>().enabled = true;
			return;
		}	
		if(pParameters == "cancel")
		{
			m_restartLevelConfirmGroup.GetComponent<LinkEnable>().enabled = false;
			BrainsssPauseMenu.ShowPauseMenu(true);
			return;
		}
		
		if(pParameters == "activate")
		{
			m_restartLevelConfirmGroup.GetComponent<LinkEnable>().enabled = false;
			BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.retries);
			// A retry from anywhere but the failure screen is also counted as a mid-level retry.
			if(GameState != BrainsssGameState.LEVEL_FAILURE)
			{
				BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.midLevelRetries);
			}
			EnableLevel(true, CurrentLevel.UID);
			return;
		}
	}
	
	private void PreloadRestartConfirm()
	{
		PrefabLoader.InstanceGameObject("Prefabs/GUI/ConfirmRestartLevelGUI");
		StartCoroutine(PostLoadConfirmRestart());
	}
	
	private IEnumerator PostLoadConfirmRestart()
	{
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		if(m_restartLevelConfirmGroup == null)
		{
			m_restartLevelConfirmGroup = GetGameObject("ConfirmRestartLevelGroup");
		}
		m_confirmRestartPreloaded = true;
		RestartConfirm(m_restartLevelConfrimParams);
	}
	
	/// <summary>
	/// Opens the hero menu and points its back button at the menu it was opened from, if that was
	/// the level or phase menu.
	/// </summary>
	private void DoHeroMenu()
	{
		// The state is read before DisableCurrent changes it, so the back target is still known.
		BrainsssGameState l_currentState = GameState;
		DisableCurrent();
		PlayMusic(m_menuMusic, false);
		SetBluredBackground(true);
		GameState = BrainsssGameState.HERO_MENU;
		HeroManager.EnableHeroMenu(true);
		BrainsssUserStats.TotalHeroes++;
		if(HeroManager.s_backButton != null)
		{
			if(l_currentState == BrainsssGameState.LEVEL_MENU)
			{
				HeroManager.s_backButton.m_menuOption = BrainsssMenuItem.LEVEL_MENU;
			}
			else if(l_currentState == BrainsssGameState.PHASE_MENU)
			{
				HeroManager.s_backButton.m_menuOption = BrainsssMenuItem.PHASE_MENU;
			}
		}
	}
	
	/// <summary>
	/// Moves to the next level in the phase or, after the last level, to the first level of the
	/// next phase. If that phase is locked or has no levels, it returns to the level menu.
	/// </summary>
	private void NextLevel()
	{
		DisableCurrent();
		int l_nextLevelIndex = CurrentLevel.PhaseIndex + 1;
		PhaseDef l_currentPhaseDef = PhaseDef.Get(CurrentLevel.Phase);
		LevelDef l_nextLevel = l_currentPhaseDef.GetLevel(l_nextLevelIndex);
		if(!l_nextLevel.IsValid)
		{
			// Last level in phase, move on to the next phase
			PhaseDef l_nextPhaseDef = PhaseDef.Get(CurrentLevel.Phase + 1);
			// Locks are refreshed before the check, so stars just earned can open the next phase.
			BrainsssGlobals.UpdatePhaseLocks();
			l_nextLevel = l_nextPhaseDef.GetLevel(0);
			bool l_phaseLocked = BrainsssGlobals.IsPhaseLocked(l_nextPhaseDef.m_index);
			
			if(l_phaseLocked || !l_nextLevel.IsValid)
			{
				LoadLevelAndWait("EmptyScene", DoLevelMenu, m_lastPhaseMask);
				return;
			}
			// Remembers the new phase so a later quit returns to its level menu.
			m_lastPhaseMask = l_nextPhaseDef.m_index;
		}
		EnableLevel(true, l_nextLevel.UID);
	}

	/// <summary>
	/// Runs level scoring and returns the star score for the current attempt.
	/// </summary>
	public static int GetCurrentLevelStars()
	{
		BrainsssGlobals.DoLevelScoring(true);
		return BrainsssGlobals.UserLevelScoreStatus.m_thisStarScore;
	}
	
	/// <summary>
	/// Shows the success screen. If a comic has just unlocked, the comic prompt appears first; its
	/// "No" button triggers LEVEL_SUCCESS again to reach the normal screen.
	/// </summary>
	private void EnableLevelSuccess(bool pValue, string pParams)
	{
		m_successFailureParams = pParams;
		GameObject l_pauseButton = GetGameObject("GameGUIPauseButton");
		if(pValue)
		{
			BrainsssFastForward.Reset();
			BrainsssLevel.PauseGame(true, true);
			ResetRage();
			// The comic confirm's "No" comes back here for the same finish, which is scored once.
			if(GameState != BrainsssGameState.LEVEL_SUCCESS) { BrainsssGlobals.DoLevelScoring(); }
			GameState = BrainsssGameState.LEVEL_SUCCESS;
			l_pauseButton.active = false;
			// -1 means no newly unlocked comic.
			int l_comicIndex = BrainsssGlobals.GetUnlockedComicIndex();
			if(l_comicIndex != -1)
			{
				ComicConfirm(l_comicIndex);
			}
			else
			{
				HideConfirmComic();
				PrefabLoader.InstanceGameObject("Prefabs/GUI/LevelSuccessGUI");
				StartCoroutine(PostLevelSuccessLoad());
			}
		}
		else
		{
			if(m_levelSuccessGroup != null)
			{
				Object.DestroyImmediate(m_levelSuccessGroup.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Counts the bucks display up from the old total, at 25 bucks per new star. A popup spawns at
	/// each multiple of 25.
	/// </summary>
	private IEnumerator WobbleNewBucks()
	{
		yield return new WaitForSeconds(0.5f);
		GUIWobble bucksWobble = ObjectRegister.GetComponent<GUIWobble>("LevelSuccess.BucksWobble");
		GUIText bucksCount = ObjectRegister.GetComponent<GUIText>("LevelSuccess.BrainsssBucksCount");
		GameObject BBsPopUpPrefab = ObjectRegister.GetObject<GameObject>("LevelSuccess.BBsPopUpGUI");
		bucksWobble.enabled = true;
		// For example, 2 new stars give 50 bucks, counted from total minus 50 up to the total.
		int newBucksAdded = BrainsssGlobals.NewStarsAdded * 25;
		int curBucks = BrainsssUserStats.TotalBrainsssBucks - newBucksAdded;
		bucksCount.text = string.Format("{0, 2:00}", curBucks);
		// The whole count takes about half a second; 50 bucks give 0.01 s per step. This coroutine
		// is started only when new stars exist, so the divisor is never zero.
		float delay = 0.5f / newBucksAdded;
		for(int i = 0; i < newBucksAdded; i++)
		{
			// True at i = 0, 25, 50 and so on: one popup per star.
			if(i % 25f <= 0.001f)
			{
				Instantiate(BBsPopUpPrefab);
			}
			yield return new WaitForSeconds(delay);
			curBucks++;
			// Stops if the screen was destroyed while counting.
			if(bucksCount == null) { break; }
			bucksCount.text = string.Format("{0, 2:00}", curBucks);
		}
	}
	
	/// <summary>
	/// Counts the star display up by one every 0.2 s, restarting the wobble and spawning a popup
	/// for each new star.
	/// </summary>
	private IEnumerator WobbleNewStars()
	{
		yield return new WaitForSeconds(0.5f);
		GUIWobble starWobble = ObjectRegister.GetComponent<GUIWobble>("LevelSuccess.StarWobble");
		GUIText starsCount = ObjectRegister.GetComponent<GUIText>("LevelSuccess.StarCount");
		GameObject starPopUpPrefab = ObjectRegister.GetObject<GameObject>("LevelSuccess.StarPopUpGUI");
		starWobble.enabled = true;
		
		int curStars = BrainsssUserStats.TotalStarsCollected - BrainsssGlobals.NewStarsAdded;
		starsCount.text = string.Format("{0, 2:00}", curStars);
		for(int i = 0; i < BrainsssGlobals.NewStarsAdded; i++)
		{
			Instantiate(starPopUpPrefab);
			yield return new WaitForSeconds(0.2f);
			if(starsCount == null || starWobble == null) { break; }
			starWobble.m_reset = true;
			curStars++;
			starsCount.text = string.Format("{0, 2:00}", curStars);
		}
	}
	
	/// <summary>
	/// Fills the success screen once its prefab has registered. New totals are first shown minus
	/// this level's gains, so the count-up coroutines can add them back.
	/// </summary>
	private IEnumerator PostLevelSuccessLoad()
	{
		GUIText successHeading = ObjectRegister.GetComponent<GUIText>("SuccessHeadingGUIText");
		// Polls each frame until the heading text has been registered.
		while(successHeading == null)
		{
			yield return new WaitForEndOfFrame();
			successHeading = ObjectRegister.GetComponent<GUIText>("SuccessHeadingGUIText");
		}
		BrainsssAdManager.CreateSmartBanner(BrainsssAdManager.AdPlacement.BottomCenter);
		successHeading.text = CurrentLevel.GetLevelNumberString() + " " + StringDef.GetString("levelSuccess_heading");
		m_levelSuccessGroup = ObjectRegister.GetComponent<LinkEnable>("LevelSuccessGroup");
		GUIText successDescription = ObjectRegister.GetComponent<GUIText>("SuccessDescriptionGUIText");
		
		GUIText starsCount = ObjectRegister.GetComponent<GUIText>("LevelSuccess.StarCount");
		// Totals already include this level's reward, so the display starts from the earlier
		// values.
		starsCount.text = string.Format("{0, 2:00}", (BrainsssUserStats.TotalStarsCollected - BrainsssGlobals.NewStarsAdded));
		GUIText brainsssBucksCount = ObjectRegister.GetComponent<GUIText>("LevelSuccess.BrainsssBucksCount");
		brainsssBucksCount.text = string.Format("{0, 2:00}", (BrainsssUserStats.TotalBrainsssBucks - (BrainsssGlobals.NewStarsAdded * 25)));
		
		GUIText scoreSlot = ObjectRegister.GetComponent<GUIText>("LevelSuccess.ScoreSlot");
		int starCount = BrainsssGlobals.UserLevelScoreStatus.m_thisStarScore;
		
		GUIText timerScoreDesc = ObjectRegister.GetComponent<GUIText>("LevelSuccess.TimerScoreDescription");
		GUIText escapeScoreDesc = ObjectRegister.GetComponent<GUIText>("LevelSuccess.EscapeScoreDescription");
		GUIText scoreNeededLine01 = ObjectRegister.GetComponent<GUIText>("LevelSuccess.ScoreNeededLine01");
		GUIText scoreNeededLine02 = ObjectRegister.GetComponent<GUIText>("LevelSuccess.ScoreNeededLine02");
		if(BrainsssGlobals.NewStarsAdded > 0)
		{
			StartCoroutine(WobbleNewStars());
			StartCoroutine(WobbleNewBucks());
		}
		// Zero or one star both show the one-star group.
		if(starCount >= 3)
		{
			ObjectRegister.GetComponent<LinkEnable>("LevelSuccess.3StarsGroup").enabled = true;
		}
		else if(starCount == 2)
		{
			ObjectRegister.GetComponent<LinkEnable>("LevelSuccess.2StarsGroup").enabled = true;
		}
		else
		{
			ObjectRegister.GetComponent<LinkEnable>("LevelSuccess.1StarsGroup").enabled = true;
		}
		
		
		bool personalBest = false;
		string neededLine01Prefix = string.Empty;
		string neededLine01Suffix = string.Empty;
		string neededLine01Score = string.Empty;
		scoreNeededLine02.text = StringDef.GetString("levelSuccess_nextStar");
		// Picks the score and next-star text for the level type. A negative next-target value
		// means no higher star threshold is left to reach, which is treated as a personal best.
		switch(CurrentLevel.Type)
		{
		case LevelType.TimeTrial:
			successDescription.text = CurrentLevel.Success;
			scoreSlot.text = BrainsssLevelStateManager.TimeToString(
				BrainsssGlobals.UserLevelScoreStatus.m_thisTimer
				);
			timerScoreDesc.gameObject.SetActiveRecursively(true);
			escapeScoreDesc.gameObject.SetActiveRecursively(false);
			
			timerScoreDesc.text = " " + StringDef.GetString("levelSuccess_timeTrialScoreSuffix");

			neededLine01Prefix = StringDef.GetString("levelSuccess_timeTrialNeededLine01Prefix") + " ";
			neededLine01Score = BrainsssLevelStateManager.TimeToString(BrainsssGlobals.UserLevelScoreStatus.m_nextTimer);
			neededLine01Suffix = " " + StringDef.GetString("levelSuccess_timeTrialNeededLine01Suffix");
			
			if(BrainsssGlobals.UserLevelScoreStatus.m_nextTimer < 0.0f)
			{
				personalBest = true;
			}
			break;
		case LevelType.Survival:
			successDescription.text = CurrentLevel.Success;
			scoreSlot.text = string.Format(
				"{0, 2:00}", BrainsssGlobals.UserLevelScoreStatus.m_thisCounterScore);
			timerScoreDesc.gameObject.SetActiveRecursively(false);
			escapeScoreDesc.gameObject.SetActiveRecursively(true);
			escapeScoreDesc.text = " " + StringDef.GetString("levelSuccess_survivalScoreSuffix");
			
			neededLine01Prefix = StringDef.GetString("levelSuccess_survivalNeededLine01Prefix") + " ";
			neededLine01Score = string.Format(
				"{0, 2:00}", BrainsssGlobals.UserLevelScoreStatus.m_nextCounterScore);
			neededLine01Suffix = " " + StringDef.GetString("levelSuccess_survivalNeededLine01Suffix");
			if(BrainsssGlobals.UserLevelScoreStatus.m_nextCounterScore < 0)
			{
				personalBest = true;
			}
			break;
		case LevelType.TowerDefense:
			successDescription.text = CurrentLevel.Success;
			scoreSlot.text = string.Format(
				"{0, 2:00}", BrainsssGlobals.UserLevelScoreStatus.m_thisCounterScore);
			timerScoreDesc.gameObject.SetActiveRecursively(false);
			escapeScoreDesc.gameObject.SetActiveRecursively(true);
			escapeScoreDesc.text = " " + StringDef.GetString("levelSuccess_towerDefenseScoreSuffix");
			
			neededLine01Prefix = StringDef.GetString("levelSuccess_towerDefenseNeededLine01Prefix") + " ";
			neededLine01Score = string.Format(
				"{0, 2:00}", BrainsssGlobals.UserLevelScoreStatus.m_nextCounterScore);
			neededLine01Suffix = " " + StringDef.GetString("levelSuccess_towerDefenseNeededLine01Suffix");
			
			// A tower defense target of exactly 0 shows the "none" text instead of a number.
			if(BrainsssGlobals.UserLevelScoreStatus.m_nextCounterScore == 0)
			{
				neededLine01Score = string.Empty;
				neededLine01Suffix = StringDef.GetString("levelSuccess_towerDefenseNeededLine01PrefixNone");
			}
			
			if(BrainsssGlobals.UserLevelScoreStatus.m_nextCounterScore < 0)
			{
				personalBest = true;
			}
			break;
		}
		scoreNeededLine01.text = neededLine01Prefix + neededLine01Score + neededLine01Suffix;
		// Message priority: earning the third star for the first time beats a personal best, which
		// beats a level that already had three stars from an earlier attempt.
		if(starCount >= 3 && BrainsssGlobals.UserLevelScoreStatus.m_lastStarScore < 3)
		{
			scoreNeededLine01.text = StringDef.GetString("levelSuccess_youGotAllTheStars");
			scoreNeededLine02.text = StringDef.GetString("levelSuccess_congratulations");
		}
		else if(personalBest)
		{
			scoreNeededLine01.text = StringDef.GetString("levelSuccess_newPersonalBest");
			scoreNeededLine02.text = StringDef.GetString("levelSuccess_congratulations");
		}
		else if(BrainsssGlobals.UserLevelScoreStatus.m_lastStarScore >= 3)
		{
			scoreNeededLine01.text += " " + StringDef.GetString("levelSuccess_toBeat");
			scoreNeededLine02.text = StringDef.GetString("levelSuccess_yourPersonalBest");
		}
		m_levelSuccessGroup.enabled = true;
	}
	
	/// <summary>
	/// Shows the failure screen: it pauses, ends rage, hides the pause button and loads the failure
	/// prefab.
	/// </summary>
	private void EnableLevelFailure(bool pValue, string pParams)
	{
		m_successFailureParams = pParams;
		GameObject l_pauseButton = GetGameObject("GameGUIPauseButton");
		if(pValue)
		{
			BrainsssFastForward.Reset();
			BrainsssLevel.PauseGame(true, true);
			ResetRage();
			GameState = BrainsssGameState.LEVEL_FAILURE;
			l_pauseButton.active = false;
			PrefabLoader.InstanceGameObject("Prefabs/GUI/LevelFailureGUI");
			StartCoroutine(PostLevelFailureLoad());
		}
		else
		{
			if(m_levelSuccessGroup != null)
			{
				Object.DestroyImmediate(m_levelSuccessGroup.gameObject);
			}
		}
	}
	
	
	/// <summary>
	/// Fills the failure screen once its heading has registered. Failure screens show totals
	/// unchanged, since nothing was earned.
	/// </summary>
	private IEnumerator PostLevelFailureLoad()
	{
		GUIText failureHeading = ObjectRegister.GetComponent<GUIText>("FailureHeadingGUIText");
		while(failureHeading == null)
		{
			yield return new WaitForEndOfFrame();
			failureHeading = ObjectRegister.GetComponent<GUIText>("FailureHeadingGUIText");
		}
		BrainsssAdManager.CreateSmartBanner(BrainsssAdManager.AdPlacement.BottomCenter);
		failureHeading.text = CurrentLevel.GetLevelNumberString() + " FAILED!";
		s_levelFailureGroup = ObjectRegister.GetComponent<LinkEnable>("LevelFailureGroup");
		GUIText failureDescription = ObjectRegister.GetComponent<GUIText>("FailureDescriptionGUIText");
		
		GUIText starsCount = ObjectRegister.GetComponent<GUIText>("LevelFailure.StarCount");
		starsCount.text = string.Format("{0, 2:00}", (BrainsssUserStats.TotalStarsCollected));
		GUIText brainsssBucksCount = ObjectRegister.GetComponent<GUIText>("LevelFailure.BrainsssBucksCount");
		brainsssBucksCount.text = string.Format("{0, 2:00}", BrainsssUserStats.TotalBrainsssBucks);
		
		GUIText tipGUIText = ObjectRegister.GetComponent<GUIText>("LevelFailure.TipText");
		// Shows one level tip, chosen at random.
		tipGUIText.text = m_levelTips[Random.Range(0, m_levelTips.Count)];
		
		// Zombie deaths pick a random line from the level's list; the timer, must-live and escape
		// failures share the level's single failure text.
		if(m_successFailureParams == BrainsssLevelStateResult.FailureZombiesDead.m_name)
		{
			failureDescription.text = CurrentLevel.FailureZombiesDead[Random.Range(0, CurrentLevel.FailureZombiesDead.Count)];
		}
		else if(m_successFailureParams == BrainsssLevelStateResult.FailureTimer.m_name)
		{
			failureDescription.text = CurrentLevel.Failure;
		}
		else if(m_successFailureParams == BrainsssLevelStateResult.FailureMustLive.m_name)
		{
			failureDescription.text = CurrentLevel.Failure;
		}
		else if(m_successFailureParams == BrainsssLevelStateResult.FailureMaxHumansEscaped.m_name)
		{
			failureDescription.text = CurrentLevel.Failure;
		}
		BrainsssUserStats.IncLevelCounter(CurrentLevel.UID, 1, BrainsssUserStats.LevelKeys.failure);
		s_levelFailureGroup.enabled = true;
	}
	/// <summary>
	/// Destroys each non-null element of the array immediately and logs how many were passed. Null
	/// and empty arrays do nothing.
	/// </summary>
	public static void DestroyNavElements<T>(T[] p_elements)
		where T : ScriptableObject
	{
		if(p_elements == null || p_elements.Length == 0) { return; }
		GlobalDebug.LogWarning(p_elements.Length + " - " + typeof(T).ToString() + " manually destroyed!");
		foreach(T element in p_elements)
		{
			if(element == null) { continue; }
			Object.DestroyImmediate(element);
		}
	}
	/// <summary>
	/// Starting a level brings the blurred background forward and runs PostLevelLoadingScreen.
	/// Stopping a level clears the scene.
	/// </summary>
	private void EnableLevel(bool pValue, string pParams)
	{
		SetBluredBackground(true, m_backgroundForward);
		
		if(pValue)
		{
			ResetRage();
			BrainsssLevel.PauseGame(false);
			StartCoroutine(PostLevelLoadingScreen(pParams));
			// CurrentLevel is set after the coroutine has started, but the coroutine reads it only
			// after a yield, so it is already set by then.
			CurrentLevel = LevelDef.Get(pParams);
			GameState = BrainsssGameState.LEVEL;
			BrainsssUserStats.SetPhaseEntered(CurrentLevel.Phase, true);
			BrainsssUserStats.IncLevelCounter(pParams, 1, BrainsssUserStats.LevelKeys.playCount);
		}
		else
		{
			LoadLevel("EmptyScene");
			ObjectFinder.ForceClean();
		}
	}
	
	/// <summary>
	/// Destroys every object except those tagged DontDestroy or MainCamera. Object.Destroy takes
	/// effect at the end of the frame, so the objects still exist until then.
	/// </summary>
	private void ClearEmptyScene()
	{
		Transform[] l_transforms = FindObjectsOfType(typeof(Transform)) as Transform[];
		foreach(Transform l_transform in l_transforms)
		{
			if(l_transform == null || l_transform.gameObject == null) { continue; }
			if(l_transform.gameObject.tag == "DontDestroy" || l_transform.gameObject.tag == "MainCamera") 
				{ continue; }
			Object.Destroy(l_transform.gameObject);
		}
	}
	
	/// <summary>
	/// Resets the pause menu and navigation data, then collects garbage and unloads unused assets.
	/// </summary>
	private void ClearLevelData()
	{
		BrainsssPauseMenu.Reset();
		NavManager.Clear();
		
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	/// <summary>
	/// Level load sequence: clear the scene, show a loading screen with a random tip and icon, load
	/// the level bundle and scene additively, add the game GUI, then wait for the level object to
	/// register before starting its music.
	/// </summary>
	private IEnumerator PostLevelLoadingScreen(string pParams)
	{
		// The level's bundles are unloaded before the clear.
		BrainsssOBBLoader.UnloadLevelBundles(pParams);
		LoadLevel("EmptyScene");
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		SetBluredBackground(true, m_backgroundForward);
		ObjectFinder.ForceClean();
		ClearLevelData();
		// Waits until unused assets have actually been unloaded before the loading screen is
		// built.
		yield return Resources.UnloadUnusedAssets();
		
		// Set Loading Icon and Info	
		PrefabLoader.InstanceGameObject("Prefabs/GUI/LoadingScreenGUI");
		GameObject loadingGroup = ObjectRegister.GetObject<GameObject>("LoadingScreenGUI");
		GUITexture loadingIcon = ObjectRegister.GetComponent<GUITexture>("LoadingScreenGUI.LoadingIcon");
		GUIText loadingLevelTitle = ObjectRegister.GetComponent<GUIText>("LoadingScreenGUI.LevelTitle");
		GameObject powerupsGroup = ObjectRegister.GetObject<GameObject>("LoadingScreenGUI.PowerupsGroup");
		GameObject pauseMenuGroup = ObjectRegister.GetObject<GameObject>("LoadingScreenGUI.PauseMenuGroup");
		GameObject zoomMenuGroup = ObjectRegister.GetObject<GameObject>("LoadingScreenGUI.ZoomMenuGroup");
		BrainsssAdManager.CreateSmartBanner(BrainsssAdManager.AdPlacement.BottomLeft);
		// Assign Tip
		float showPauseMenuTip = Random.value;
		// Random.value splits into thirds: below 0.333 shows the pause menu tip, below 0.6666 the
		// powerups tip, and anything else the zoom tip.
		if(showPauseMenuTip < 0.333f)
		{
			pauseMenuGroup.SetActiveRecursively(true);
		}
		else if(showPauseMenuTip < 0.6666f)
		{
			powerupsGroup.SetActiveRecursively(true);
		}
		else
		{
			zoomMenuGroup.SetActiveRecursively(true);
		}
		
		if(loadingLevelTitle != null)
		{
			loadingLevelTitle.text = "LEVEL " + CurrentLevel.GetLevelNumberString();
		}
			
		// One icon path is chosen at random.
		string[] loadingIcons = {
			"Images/Loading/Loading_Scientist",
			"Images/Loading/Loading_Fireman",
			"Images/Loading/Loading_Turret",
			"Images/Loading/Loading_Hazmat",
			"Images/Loading/Loading_Medic",
			"Images/Loading/Loading_Police",
			"Images/Loading/Loading_Rick",
			"Images/Loading/Loading_ZombieBoy1",
			"Images/Loading/Loading_ZombieMan1",
			"Images/Loading/Loading_ZombieMan2",
			"Images/Loading/Loading_ZombieWoman1"
		};
		string iconSuffix = string.Empty;
		if(loadingIcon != null)
		{
			string texturePath = loadingIcons[Random.Range(0, loadingIcons.Length)] + iconSuffix;
			loadingIcon.texture = PrefabLoader.Get<Texture>(texturePath);
			
			// The icon is decoded from the bytes of a text asset into a new texture, and the asset
			// is then unloaded.
			Texture2D loadingTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			TextAsset loadingTextureAsset = PrefabLoader.Get<TextAsset>(texturePath);
			loadingTexture.LoadImage(loadingTextureAsset.bytes);
			Resources.UnloadAsset(loadingTextureAsset);
			loadingTextureAsset = null;
			
			loadingIcon.texture = loadingTexture;
			Resources.UnloadUnusedAssets();
		}
		
		float loadTimeStart = Time.realtimeSinceStartup;
		// The menus will need rebuilding after this load, and the voice throttles start afresh for
		// the new level.
		ClearPreloaded();
		
		yield return StartCoroutine(BrainsssOBBLoader.LoadLevelBundle(pParams));
		yield return LoadLevelAdditiveAsync(pParams);
		yield return new WaitForFixedUpdate();
		// Once the level scene has been added, the background drops behind it and the loading
		// screen is removed.
		SetBluredBackground(false, m_backgroundBackward);
		Object.DestroyImmediate(loadingGroup);
		
		// Level GUI load
		PrefabLoader.InstanceGameObject("Prefabs/GUI/GameGUI");
		PrefabLoader.InstanceGameObject("Prefabs/GUI/PauseGUI");
		BrainsssFastForward.FastForwardOnButton = ObjectRegister.GetComponent<LinkEnable>("GameGUI.FastForwardOnButton");
		BrainsssFastForward.FastForwardOffButton = ObjectRegister.GetComponent<LinkEnable>("GameGUI.FastForwardOffButton");
		// Handle Extra buttons
		bool l_groupingToolbar = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.groupingToolbar, false);
		bool l_casualMode = BrainsssGlobals.CasualMode;
		// Casual mode always hides the grouping toolbar and also hides the split and select-all
		// buttons. In other modes the toolbar follows the saved setting.
		if(l_casualMode || !l_groupingToolbar)
		{
			ObjectRegister.GetComponent<LinkEnable>("GameGUI.GroupingToolbar").enabled = false;
		}
		if(l_casualMode)
		{
			ObjectRegister.GetComponent<LinkEnable>("GameGUI.SplitButton").enabled = false;
			ObjectRegister.GetComponent<LinkEnable>("GameGUI.SelectAllButton").enabled = false;
		}
		
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		// Waits for the level scene's BrainsssLevel to exist before handing it this instance and
		// using its music.
		while(BrainsssLevel.IsNullInstance)
		{
			yield return new WaitForEndOfFrame();
		}
		BrainsssLevel.ApplicationInstance = this;
		if(m_hideRadar)
		{
			Object.DestroyImmediate(((CharacterRadar)Object.FindObjectOfType(typeof(CharacterRadar))).gameObject);
		}
		PlayMusic(BrainsssLevel.Music, false);
		BrainsssAdManager.DestroyBanner();
	}
	
	/// <summary>
	/// Closes the in-game upgrades menu and brings back the failure group if one exists, or the
	/// pause menu otherwise.
	/// </summary>
	private static void DisableGameLevelUpgradesMenu()
	{
		if(s_gameLevelUpgradesMenu != null)
		{
			s_gameLevelUpgradesMenu.gameObject.GetComponent<LinkEnable>().enabled = false;
		}
		s_gameLevelUpgradesMenu.Clear();
		if(s_levelFailureGroup != null)
		{
			s_levelFailureGroup.enabled = true;
		}
		else
		{
			BrainsssPauseMenu.ShowPauseMenu(true);
		}
	}
	
	/// <summary>
	/// Opens the in-game upgrades menu over the failure group or the pause menu, then sets it up
	/// for the current level. State changes even before the menu exists.
	/// </summary>
	private static void EnableGameLevelUpgradesMenu()
	{
		if(s_levelFailureGroup != null)
		{
			s_levelFailureGroup.enabled = false;
		}
		else
		{
			BrainsssPauseMenu.ShowPauseMenu(false, false);
		}
		GameState = BrainsssGameState.GAME_LEVEL_UPGRAGES;
		if(s_gameLevelUpgradesMenu != null)
		{
			s_gameLevelUpgradesMenu.gameObject.GetComponent<LinkEnable>().enabled = true;
		}
		else { return; }
		s_gameLevelUpgradesMenu.DoSetup(CurrentLevel);
	}
	
	/// <summary>
	/// "back" closes the menu. The first opening instantiates the prefab and waits in a coroutine
	/// to find it; later openings refresh products and reopen directly.
	/// </summary>
	private static void DoGameLevelUpgradesMenu(string p_parameters)
	{
		if(p_parameters == "back")
		{
			DisableGameLevelUpgradesMenu();
			return;
		}
		if(s_gameLevelUpgradesMenu == null)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/GameLevelUpgradesGUI");
			_instance.StartCoroutine(PostLoadGameLevelUpgradesMenu());
		}
		else
		{
			BrainsssIAP.UpdateProducts();
			EnableGameLevelUpgradesMenu();
		}
	}
	
	private static IEnumerator PostLoadGameLevelUpgradesMenu()
	{
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		s_gameLevelUpgradesMenu = ObjectRegister.GetComponent<LevelUpgradesMenu>("GameLevelUpgradesMenu");
		if(s_gameLevelUpgradesMenu == null) { GlobalDebug.LogWarning("Failed to find GameLevelUpgradesMenu"); }
		else
		{
			EnableGameLevelUpgradesMenu();
		}
	}
	
	/// <summary>
	/// Closing the level-menu upgrades screen sets the flag that makes the level menu jump, not
	/// slide, to the level's marker.
	/// </summary>
	private static void DisableLevelUpgradesMenu()
	{
		if(s_levelUpgradesMenu != null)
		{
			s_levelUpgradesMenu.gameObject.GetComponent<LinkEnable>().enabled = false;
		}
		s_levelUpgradesMenu.Clear();
		s_dontSnapLevelSlideCanvas = true;
	}
	
	/// <summary>
	/// Also called by RefreshLevelUpgragesMenu to redraw the menu after a change.
	/// </summary>
	private static void EnableLevelUpgradesMenu()
	{
		GameState = BrainsssGameState.LEVEL_UPGRAGES;
		if(s_levelUpgradesMenu != null)
		{
			s_levelUpgradesMenu.gameObject.GetComponent<LinkEnable>().enabled = true;
		}
		else { return; }
		s_levelUpgradesMenu.DoSetup(CurrentLevel);
	}
	
	/// <summary>
	/// p_parameters is the level id. It becomes CurrentLevel before the menu is set up.
	/// </summary>
	private static void DoLevelUpgradesMenu(string p_parameters)
	{
		DoDisableCurrent();
		CurrentLevel = LevelDef.Get(p_parameters);
		BrainsssIAP.UpdateProducts();
		S_SetBluredBackground(true);
		if(s_levelUpgradesMenu == null)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/LevelUpgradesGUI");
			s_levelUpgradesMenu = ObjectRegister.GetComponent<LevelUpgradesMenu>("LevelUpgradesMenu");
			if(s_levelUpgradesMenu == null) { GlobalDebug.LogWarning("Failed to find LevelUpgradesMenu"); }
			else
			{
				EnableLevelUpgradesMenu();
			}
			
		}
		else
		{
			EnableLevelUpgradesMenu();
		}
	}
	
	/// <summary>
	/// Parameters are "levelId;powerupId". Fewer than two parts does nothing, and extra parts are
	/// ignored. The upgrade's on/off status is flipped and the open menu redrawn.
	/// </summary>
	private void ToggleLevelUpgrade(string p_parameters)
	{
		string[] l_parms = p_parameters.Split(';');
		if(l_parms.Length < 2) { return; }
		LevelDef l_level = LevelDef.Get(l_parms[0]);
		LevelPowerupDef l_levelPowerupDef = LevelPowerupDef.Get(l_parms[1]);
		bool l_status = !LevelUpgradeManager.GetLevelUpgradeStatus(l_level, l_levelPowerupDef);
		LevelUpgradeManager.SetLevelUpgradeStatus(l_level, l_levelPowerupDef, l_status);
		RefreshLevelUpgragesMenu();
	}
	
	/// <summary>
	/// Redraws whichever upgrades menu matches the current state; in any other state it does
	/// nothing.
	/// </summary>
	public static void RefreshLevelUpgragesMenu()
	{
		if(GameState == BrainsssGameState.LEVEL_UPGRAGES)
		{
			EnableLevelUpgradesMenu();
		}
		else if(GameState == BrainsssGameState.GAME_LEVEL_UPGRAGES)
		{
			EnableGameLevelUpgradesMenu();
		}
	}
	
	/// <summary>
	/// Parameters are "levelId;powerupId". If the player cannot afford the upgrade, the unavailable
	/// sound plays.
	/// </summary>
	private void BuyLevelUpgrade(string p_parameters)
	{
		string[] l_parms = p_parameters.Split(';');
		if(l_parms.Length < 2) { return; }
		LevelDef l_level = LevelDef.Get(l_parms[0]);
		LevelPowerupDef l_powerupDef = LevelPowerupDef.Get(l_parms[1]);
		int l_cost = l_level.GetPowerupCost(l_powerupDef);
		int l_currency = BrainsssUserStats.TotalBrainsssBucks;
		if(l_currency < l_cost)
		{
			PlayAudioClipPicker("MenuUnavailable");
			return;
		}
		LevelUpgradeManager.SetLevelUpgradeUnlocked(l_level, l_powerupDef, true);
		// Bucks are taken only if the unlock is confirmed; for example, a cost of 100 from 250
		// leaves 150, and the upgrade is switched on.
		if(LevelUpgradeManager.GetLevelUpgradeUnlocked(l_level, l_powerupDef))
		{
			BrainsssUserStats.TotalBrainsssBucks += -l_cost;
			LevelUpgradeManager.SetLevelUpgradeStatus(l_level, l_powerupDef, true);
		}
		RefreshLevelUpgragesMenu();
	}
	
	/// <summary>
	/// Shows or hides the level list for a phase together with the stars/bucks bar and the hero
	/// chooser. Hiding clears the list and frees textures.
	/// </summary>
	private void EnableLevelMenu(bool p_value, int pPhaseMask)
	{
		FillLevelMenu l_fillLevelMenu = m_levelMenuGroup.GetComponent<FillLevelMenu>();
		m_levelMenuGroup.GetComponent<LinkEnable>().enabled = p_value;
		SetBluredBackground(p_value);
		ShowStarsBucks(p_value);
		ShowChooseHero(p_value);
		if(p_value)
		{
			l_fillLevelMenu.phaseMask = pPhaseMask;
			l_fillLevelMenu.slideCanvas.Reset();
			l_fillLevelMenu.Reset();
			// Jump to correct marker if level is valid
			if(CurrentLevel != null && CurrentLevel.IsValid)
			{
				// The snap index is negative; a level at PhaseIndex 3 snaps to -3.
				if(s_dontSnapLevelSlideCanvas)
				{
					l_fillLevelMenu.slideCanvas.SetSnappedPosition(-CurrentLevel.PhaseIndex);
				}
				else
				{
					l_fillLevelMenu.slideCanvas.SetSnappedSlidePosition(-CurrentLevel.PhaseIndex);
				}
			}
			m_lastPhaseMask = pPhaseMask;
			BrainsssUserStats.SetPhaseEntered(m_lastPhaseMask, true);
			// Cleared after one use, so only the opening that follows the upgrades menu jumps.
			s_dontSnapLevelSlideCanvas = false;
		}
		else
		{
			m_levelMenuGroup.GetComponent<FillLevelMenu>().ClearFill();
			// garbage collect textures, do this now so the loadup time is fast
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Opens the level menu for a phase index. On first use it builds the menu and then re-enters
	/// this method.
	/// </summary>
	private void DoLevelMenu(int pPhaseMask)
	{
		ObjectFinder.ForceClean();
		// An index past the last phase opens the phase menu instead; for example, the comic after
		// the final phase returns here with phase + 1.
		if(pPhaseMask >= PhaseDef.s_phaseDefs.Count)
		{
			DoPhaseMenu();
			return;
		}
		DisableCurrent();
		PlayMusic(m_menuMusic, false);
		SetBluredBackground(true);
		if(!m_levelMenuPreloaded)
		{
			PreloadLevelMenu(pPhaseMask);
			return;
		}
		GameState = BrainsssGameState.LEVEL_MENU;
		EnableLevelMenu(true, pPhaseMask);
	}
	
	/// <summary>
	/// Non-numeric parameters fall back to the last phase shown.
	/// </summary>
	private void DoLevelMenu(string pParameters)
	{
		int l_phaseMask = 0;
		if(!int.TryParse(pParameters, out l_phaseMask))
		{
			l_phaseMask = m_lastPhaseMask;
		}
		DoLevelMenu(l_phaseMask);
	}
	
	/// <summary>
	/// Instantiation is synchronous here, so PostLoadLevelMenu runs straight away.
	/// </summary>
	private void PreloadLevelMenu(int pPhaseMask)
	{
		if(!m_levelMenuPreloaded)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/LevelsGUI");
			PostLoadLevelMenu(pPhaseMask);
		}
	}
	
	private void PostLoadLevelMenu(int pPhaseMask)
	{
		m_levelMenuGroup = ObjectRegister.GetObject<GameObject>("LevelsGUI");
		m_levelMenuPreloaded = true;
		DoLevelMenu(pPhaseMask);
	}

	/// <summary>
	/// int.MinValue marks that no slide position has been saved yet.
	/// </summary>
	private int m_phaseSlidePos = int.MinValue;
	/// <summary>
	/// Shows or hides the phase menu. Hiding saves the slide position and destroys the menu, so the
	/// next DoPhaseMenu rebuilds it from the prefab.
	/// </summary>
	private void EnablePhaseMenu(bool p_value)
	{
		if(!p_value)
		{
			m_phaseSlidePos = m_phaseMenuGroup.GetComponent<BrainsssFillPhaseMenu>().slideCanvas.GetSnappedPosition();
		}
		ShowStarsBucks(p_value);
		ShowChooseHero(p_value);
		// The menu is switched off first and switched back on at the end only when it still
		// exists.
		m_phaseMenuGroup.GetComponent<LinkEnable>().enabled = false;
		if(p_value)
		{
			BrainsssGlobals.UpdatePhaseLocks();
			m_phaseMenuGroup.GetComponent<BrainsssFillPhaseMenu>().DoReset();
			m_phaseMenuGroup.GetComponent<BrainsssFillPhaseMenu>().slideCanvas.Reset();
			SlideCanvas l_slideCanvas = m_phaseMenuGroup.GetComponent<BrainsssFillPhaseMenu>().slideCanvas;
			if(CurrentLevel != null && CurrentLevel.IsValid)
			{
				// Integer division by 4 selects the page of the current level's phase; phase 6
				// gives -1.
				l_slideCanvas.SetSnappedPosition(-(CurrentLevel.Phase / 4));
				l_slideCanvas.SetSnappedSlidePosition(-(CurrentLevel.Phase / 4));
			}
			else if(m_phaseSlidePos != int.MinValue)
			{
				l_slideCanvas.SetSnappedPosition(m_phaseSlidePos);
				l_slideCanvas.SetSnappedSlidePosition(m_phaseSlidePos);
			}
			// Cleared so later menus do not snap to this level again.
			CurrentLevel = LevelDef.None;
		}
		else
		{
			GameState = BrainsssGameState.NONE;
			m_phaseMenuGroup.GetComponent<BrainsssFillPhaseMenu>().ClearFill();
			Object.DestroyImmediate(m_phaseMenuGroup);
			m_phaseMenuGroup = null;
			m_phaseMenuPreloaded = false;
		}
		SetBluredBackground(p_value);
		// After hiding, the group has been destroyed, so there is nothing left to toggle.
		if(m_phaseMenuGroup == null) { return; }
		m_phaseMenuGroup.GetComponent<LinkEnable>().enabled = p_value;
	}
	
	/// <summary>
	/// Definitions are reparsed each time the phase menu opens, so mode changes take effect.
	/// </summary>
	private void DoPhaseMenu()
	{
		DisableCurrent();
		SetBluredBackground(true);
		ReprocessDefs();
		if(!m_phaseMenuPreloaded)
		{
			PreloadPhaseMenu();
			return;
		}
		GameState = BrainsssGameState.PHASE_MENU;
		EnablePhaseMenu(true);
	}
	
	private void PreloadPhaseMenu()
	{
		if(!m_phaseMenuPreloaded)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/PhasesGUI");
			StartCoroutine(PostLoadPhaseMenu());
		}
	}
	
	private IEnumerator PostLoadPhaseMenu()
	{
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		m_phaseMenuGroup = ObjectRegister.GetObject<GameObject>("PhaseMenu");
		m_phaseMenuPreloaded = true;
		DoPhaseMenu();
	}
	
	/// <summary>
	/// Builds the stars/bucks bar on first use and refreshes its totals on every call.
	/// </summary>
	private void ShowStarsBucks(bool p_value)
	{
		if(m_starsBucksGroup == null)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/StarsBucksGUI");
			m_starsBucksGroup = ObjectRegister.GetComponent<LinkEnable>("StarsBucksGUI");
		}
		
		GUIText starsTotal = ObjectRegister.GetComponent<GUIText>("StarsBucksGUI.StarsTotalText");
		GUIText brainsssBucksTotal = ObjectRegister.GetComponent<GUIText>("StarsBucksGUI.BrainsssBucksTotalText");
		starsTotal.text = string.Format("{0, 2:00}", BrainsssUserStats.TotalStarsCollected);
		brainsssBucksTotal.text = string.Format("{0, 2:00}", BrainsssUserStats.TotalBrainsssBucks);
		m_starsBucksGroup.enabled = p_value;
	}
	
	/// <summary>
	/// Hiding never instantiates the chooser. Showing creates it if needed and swaps the hero
	/// placeholder for the current hero's GUI prefab.
	/// </summary>
	private void ShowChooseHero(bool p_value)
	{
		LinkEnable l_chooseHeroGroup = ObjectRegister.GetComponent<LinkEnable>("ChooseHeroGUI.Group");
		if(l_chooseHeroGroup == null && !p_value) { return; }
		if(l_chooseHeroGroup == null)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/ChooseHeroGUI");
			l_chooseHeroGroup = ObjectRegister.GetComponent<LinkEnable>("ChooseHeroGUI.Group");
		}
		l_chooseHeroGroup.enabled = p_value;
		if(p_value)
		{
			GameObject l_heroGUIObject = ObjectRegister.GetObject<GameObject>("ChooseHeroGUI.HeroGUI");
			GameObject l_currentHeroGUIPrefab = PrefabLinks.Get("heroesGUI", BrainsssGlobals.Hero.UID) as GameObject;
			if(l_currentHeroGUIPrefab != null)
			{
				GameObject l_replacementObject = Instantiate(l_currentHeroGUIPrefab) as GameObject;
				// The registry is pointed at the replacement before the placeholder is destroyed,
				// and the replacement takes over the placeholder's parent and local transform.
				ObjectRegister.ReplaceObject("ChooseHeroGUI.HeroGUI", l_replacementObject);
				l_replacementObject.transform.parent = l_heroGUIObject.transform.parent;
				l_replacementObject.transform.localPosition = l_heroGUIObject.transform.localPosition;
				l_replacementObject.transform.localRotation = l_heroGUIObject.transform.localRotation;
				l_replacementObject.transform.localScale = l_heroGUIObject.transform.localScale;
				Object.DestroyImmediate(l_heroGUIObject);
			}
		}
	}
	
	/// <summary>
	/// Opening pushes the saved volumes to the players and sliders and builds one comic icon per
	/// phase that has a comic. Closing destroys those icons and textures.
	/// </summary>
	private void EnableOptionsMenu(bool pValue)
	{
		SetBluredBackground(pValue);
		m_optionsMenuGroup.GetComponent<LinkEnable>().enabled = pValue;
		// Options is the state that needs per-frame updates, so m_idle is cleared while the menu
		// is open.
		m_idle = !pValue;
		if(pValue)
		{
			if(m_optionsSpawnedComicIcons == null)
			{
				m_optionsSpawnedComicIcons = new List<GameObject>();
			}
			ScreenDraggable l_soundDraggable = ObjectRegister.GetComponent<ScreenDraggable>("OptionsMenuSoundDrag");
			ApplySoundVolume(SoundVolume);
				
			ScreenDraggable l_musicDraggable = ObjectRegister.GetComponent<ScreenDraggable>("OptionsMenuMusicDrag");
			ApplyMusicVolume(MusicVolume);
				
			ScreenDraggable l_dialogDraggable = ObjectRegister.GetComponent<ScreenDraggable>("OptionsMenuDialogDrag");
			ApplyDialogVolume(DialogVolume);
			
			// Sliders are set through the inverse of the slider curve, so a saved volume shows at
			// the matching position.
			l_musicDraggable.SetCanvasValue(GetVolumeToLinear(MusicVolume, 0.95f, 0.01f), 1);
			l_dialogDraggable.SetCanvasValue(GetVolumeToLinear(DialogVolume, 0.95f, 0.01f), 1);
			
			l_soundDraggable.SetCanvasValue(GetVolumeToLinear(SoundVolume, 0.95f, 0.01f), 1);
			
			// Comic
			BrainsssGlobals.UpdateComicLocks();
			SlideCanvas l_slideCanvas = ObjectRegister.GetComponent<SlideCanvas>("Options.ComicSlideCanvas");
			GUITexture l_comicIconBlank = ObjectRegister.GetComponent<GUITexture>("Options.ComicLocked");
			l_comicIconBlank.gameObject.active = false;
			BrainsssMenu l_comicButton = ObjectRegister.GetComponent<BrainsssMenu>("Options.ComicButton");
			int unlockedCount = 0;
			GUIWobble iconWobble = l_comicIconBlank.GetComponent<GUIWobble>();
			float wobbleDelay = 0.0f;
			if(iconWobble != null)
			{
				wobbleDelay = iconWobble.m_delay;
			}
			// A locked comic still gets a blank icon; an unlocked one also gets a cloned button
			// that carries its phase index.
			for(int i = 0; i < BrainsssGlobals.ComicLocks.Length; i++)
			{
				PhaseDef l_phase = PhaseDef.Get(i);
				if(l_phase.m_comic == null) { continue; }
				Vector3 l_newIconPosition = l_comicButton.transform.position;
				// Icons are placed one snap step apart, starting one step in; phase 0 sits at
				// SnapX() + totalSlideX.
				l_newIconPosition.x = (i + 1) * l_slideCanvas.SnapX() + l_slideCanvas.totalSlideX;
				// Counts every phase that has a comic, locked or not.
				unlockedCount++;
				GameObject l_comicIconBlankInstance = Instantiate(l_comicIconBlank.gameObject) as GameObject;
				l_comicIconBlankInstance.transform.position = l_newIconPosition;
				m_optionsSpawnedComicIcons.Add(l_comicIconBlankInstance);
				if(!BrainsssGlobals.ComicLocks[i])
				{
					GameObject l_comicButtonInstance = Instantiate(l_comicButton.gameObject) as GameObject;
					l_comicButtonInstance.transform.position = l_newIconPosition;
					l_comicButtonInstance.transform.parent = l_comicIconBlankInstance.transform;
					l_comicButtonInstance.GetComponent<BrainsssMenu>().parameters = string.Format("{0, 1:0}", i);
					
					l_comicIconBlankInstance.guiTexture.texture = PrefabLoader.Get<Texture>(l_phase.m_comic.ComicUnlockIcon);
					Texture2D l_comicTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
					TextAsset l_comicTextureAsset = PrefabLoader.Get<TextAsset>(l_phase.m_comic.ComicUnlockIcon);
					l_comicTexture.LoadImage(l_comicTextureAsset.bytes);
					l_comicIconBlankInstance.guiTexture.texture = l_comicTexture;
					Resources.UnloadAsset(l_comicTextureAsset);
					l_comicTextureAsset = null;
					
					l_comicIconBlankInstance.gameObject.active = true;
					
					iconWobble = l_comicIconBlankInstance.GetComponent<GUIWobble>();
					if(iconWobble != null)
					{
						// Wobble delays are staggered by phase index.
						iconWobble.m_delay = wobbleDelay * i;
					}
					if(m_createdTextures == null)
					{
						m_createdTextures = new List<Texture2D>();
					}
					m_createdTextures.Add(l_comicTexture);
				}
				l_slideCanvas.m_attachedGUIs.Add(l_comicIconBlankInstance);
			}
			// Limits sliding so the last icons can scroll into view. With snapX 0.25, 6 comics and
			// maxX 0, minX is -0.5.
			l_slideCanvas.minX = -(l_slideCanvas.snapX * (unlockedCount - 4)) - l_slideCanvas.maxX;
			l_comicButton.gameObject.active = false;
			GameState = BrainsssGameState.OPTIONS_MENU;
		}
		else
		{
			// Spawned icons and decoded textures are destroyed immediately, then unused assets are
			// unloaded.
			if(m_optionsSpawnedComicIcons != null)
			{
				foreach(GameObject spawned in m_optionsSpawnedComicIcons)
				{
					Object.DestroyImmediate(spawned);
				}
				m_optionsSpawnedComicIcons.Clear();
			}
			if(m_createdTextures != null)
			{
				foreach(Texture2D texture in m_createdTextures)
				{
					Object.DestroyImmediate(texture);
				}
				m_createdTextures.Clear();
			}
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// The first call builds the menu; PreloadOptionsMenu then calls this method again.
	/// </summary>
	private void DoOptionsMenu()
	{
		SetBluredBackground(true);
		DisableCurrent();
		if(!m_optionsMenuPreloaded)
		{
			PreloadOptionsMenu();
			return;
		}
		EnableOptionsMenu(true);
		BrainsssUserStats.TotalOptions++;
	}
	
	/// <summary>
	/// DoOptionsMenu runs before the slider references are cached, so they are filled only after
	/// the menu has first opened.
	/// </summary>
	private void PreloadOptionsMenu()
	{
		if(!m_optionsMenuPreloaded)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/OptionsGUI");
			m_optionsMenuGroup = ObjectRegister.GetObject<GameObject>("OptionsMenu");
			m_optionsMenuPreloaded = true;
			DoOptionsMenu();
			m_musicDrag = ObjectRegister.GetComponent<ScreenDraggable>("OptionsMenuMusicDrag");
			m_soundDrag = ObjectRegister.GetComponent<ScreenDraggable>("OptionsMenuSoundDrag");
			m_dialogDrag = ObjectRegister.GetComponent<ScreenDraggable>("OptionsMenuDialogDrag");
			soundClipTester = ObjectRegister.GetObject<AudioClip>("OptionsMenuSoundTestSound");
		}
	}
	
	/// <summary>
	/// Maps a slider position to a volume with (0.7 × x + 0.3)⁴, snapping below pMin to 0 and above
	/// pMax to 1. For example, 0.5 gives 0.65⁴ ≈ 0.1785, and 0 gives 0.0081, which snaps to 0.
	/// </summary>
	private static float GetLinearToVolume(float pValue, float pMax, float pMin)
	{
		// Linear to Volume / Sliding scale
		
		float t_retVal = Mathf.Pow(pValue * 0.7f + 0.3f, 4.0f);
		if(t_retVal < pMin) { t_retVal = 0.0f; }
		if(t_retVal > pMax) { t_retVal = 1.0f; }
		return t_retVal;
	}
	
	private static float GetVolumeToLinear(float pValue, float pMax, float pMin)
	{
		// Volume to Linear / Sling scale
		if(pValue > pMax) { return 1.0f; }
		if(pValue < pMin) { return 0.0f; }
		// Inverse of the curve: 0.1785 → 0.1785^0.25 = 0.65 → (0.65 − 0.3) / 0.7 = 0.5.
		float t_retVal = (Mathf.Pow(pValue, 1.0f / 4.0f) - 0.3f) / 0.7f;
		return t_retVal;
	}
	
	/// <summary>
	/// Each frame, compares the slider's volume with the saved one. After a drag, the new value is
	/// applied and the optional test clip plays. Without a drag, the slider is moved back to the
	/// saved value.
	/// </summary>
	private void UpdateAudioSlider(
		float p_volumeValue,
		ScreenDraggable p_drag,
		ref bool p_wasDragged,
		SetVolumeDelegate p_setVolume,
		AudioSource p_audioSource,
		AudioClip p_clip)
	{
		if(p_drag != null)
		{
			// The drag flag latches, so a drag that ends between frames is still applied.
			if(!p_wasDragged) { p_wasDragged = p_drag.Dragging; }
			float l_newVolume = GetLinearToVolume(p_drag.GetXScaled(true), 0.95f, 0.01f);
			if(!Mathf.Approximately(p_volumeValue, l_newVolume))
			{
				if(p_wasDragged)
				{
					p_setVolume(l_newVolume);
					if(p_audioSource != null && p_clip != null)
					{
						p_audioSource.clip = p_clip;
						p_audioSource.Play();
					}
					p_wasDragged = false;
				}
				else
				{
					p_setVolume(p_volumeValue);
					p_drag.SetCanvasValue(GetVolumeToLinear(p_volumeValue, 0.95f, 0.01f), 1);
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the three volume sliders, the option check marks and the speed label in line with the
	/// saved settings each frame.
	/// </summary>
	private void OptionsMenuUpdate()
	{
		UpdateAudioSlider(MusicVolume, m_musicDrag, ref m_musicWasDragged, ApplyMusicVolume, null, null);
		
		UpdateAudioSlider(SoundVolume, m_soundDrag, ref m_soundWasDragged, ApplySoundVolume, m_globalSoundPlayer, soundClipTester);
		
		UpdateAudioSlider(DialogVolume, m_dialogDrag, ref m_dialogWasDragged, ApplyDialogVolume, null, null);
			
		bool l_leftHanded = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.leftHanded, false);
		bool l_casualMode = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.casualMode, false);
		bool l_groupingToolbar = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.groupingToolbar, false);
		bool l_cloudAuto = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.cloudAuto, false);
		
		GUIText l_leftHandedXText = ObjectRegister.GetComponent<GUIText>("Options.LeftHandedX");
		// Texts are written only when they differ from the stored values.
		if(l_leftHandedXText != null && l_leftHanded != l_leftHandedXText.enabled)
		{
			l_leftHandedXText.enabled = l_leftHanded;
		}
		
		GUIText l_casualModeXText = ObjectRegister.GetComponent<GUIText>("Options.CasualModeX");
		if(l_casualModeXText != null && l_casualMode != l_casualModeXText.enabled)
		{
			l_casualModeXText.enabled = l_casualMode;
		}
		
		GUIText l_groupingToolbarXText = ObjectRegister.GetComponent<GUIText>("Options.GroupingToolbarX");
		if(l_groupingToolbarXText != null && l_groupingToolbar != l_groupingToolbarXText.enabled)
		{
			l_groupingToolbarXText.enabled = l_groupingToolbar;
		}
		
		GUIText l_cloudAutoXText = ObjectRegister.GetComponent<GUIText>("Options.CloudAutoX");
		if(l_cloudAutoXText != null && l_cloudAuto != l_cloudAutoXText.enabled)
		{
			l_cloudAutoXText.enabled = l_cloudAuto;
		}
		
		int l_gameSpeed = BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.gameSpeed, 0);
		GUIText l_gameSpeedText = ObjectRegister.GetComponent<GUIText>("Options.SpeedText");
		if(l_gameSpeedText != null)
		{
			// Speed values outside -1 to 1 leave the label unchanged.
			switch(l_gameSpeed)
			{
			case -1:
				if(l_gameSpeedText.text != "SLOW") { l_gameSpeedText.text = "SLOW"; }
				break;
			case 0:
				if(l_gameSpeedText.text != "NORMAL") { l_gameSpeedText.text = "NORMAL"; }
				break;
			case 1:
				if(l_gameSpeedText.text != "FAST") { l_gameSpeedText.text = "FAST"; }
				break;
			}
		}
	}
	private void HideConfirmComic()
	{
		if(m_confirmComicGroup == null) { return; }
		m_confirmComicGroup.enabled = false;
	}
	/// <summary>
	/// The prompt is built only when it does not yet exist. Its Yes button carries the phase index
	/// (3 becomes "3") to open that comic, and its No button triggers LEVEL_SUCCESS.
	/// </summary>
	private void ComicConfirm(int p_phaseIndex)
	{
		if(m_confirmComicGroup == null)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/ConfirmComicGUI");
			m_confirmComicGroup = ObjectRegister.GetComponent<LinkEnable>("ConfirmComic.BaseGroup");
			BrainsssMenu l_confirmYesButton = ObjectRegister.GetComponent<BrainsssMenu>("ConfirmComic.YesButton");
			BrainsssMenu l_confirmNoButton = ObjectRegister.GetComponent<BrainsssMenu>("ConfirmComic.NoButton");
			l_confirmYesButton.parameters = string.Format("{0, 1:0}", p_phaseIndex);
			l_confirmNoButton.m_menuOption = BrainsssMenuItem.LEVEL_SUCCESS;
		}
	}
	
	/// <summary>
	/// Used after a level success. The comic's quit button is pointed at the level menu for the
	/// following phase; after the last phase, DoLevelMenu turns that into the phase menu.
	/// </summary>
	private void ComicFill(int p_returnPhaseIndex)
	{
		ComicFill();
		BrainsssMenu l_comicOKButton = ObjectRegister.GetComponent<BrainsssMenu>("Comic.QuitButton");
		l_comicOKButton.m_menuOption = BrainsssMenuItem.LEVEL_MENU;
		l_comicOKButton.parameters = string.Format("{0, 1:0}", p_returnPhaseIndex + 1);
		CurrentLevel = LevelDef.None;
	}
	
	/// <summary>
	/// Builds the comic screen on first use and loads the four pages of the comic for
	/// m_comicFillPhaseIndex, decoding each page from text-asset bytes into a new texture.
	/// </summary>
	private void ComicFill()
	{
		ObjectFinder.ForceClean();
		if(m_comicGroup == null)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/ComicGUI");
			m_comicGroup = ObjectRegister.GetComponent<LinkEnable>("Comic.BaseGroup");
		}
		
		GUITexture l_comicPage01 = ObjectRegister.GetComponent<GUITexture>("Comic.Page01");
		GUITexture l_comicPage02 = ObjectRegister.GetComponent<GUITexture>("Comic.Page02");
		GUITexture l_comicPage03 = ObjectRegister.GetComponent<GUITexture>("Comic.Page03");
		GUITexture l_comicPage04 = ObjectRegister.GetComponent<GUITexture>("Comic.Page04");

		
		Comic l_comic = PhaseDef.Get(m_comicFillPhaseIndex).m_comic;
		if(l_comic != null)
		{
			l_comicPage01.texture = PrefabLoader.Get<Texture>(l_comic.ComicImages[0]);
			l_comicPage02.texture = PrefabLoader.Get<Texture>(l_comic.ComicImages[1]);
			l_comicPage03.texture = PrefabLoader.Get<Texture>(l_comic.ComicImages[2]);
			l_comicPage04.texture = PrefabLoader.Get<Texture>(l_comic.ComicImages[3]);
			
			TextAsset l_comicAsset = null;
			
			// Each page is decoded into its own texture, and the source asset is then unloaded.
			Texture2D l_comicTexture01 = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			Texture2D l_comicTexture02 = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			Texture2D l_comicTexture03 = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			Texture2D l_comicTexture04 = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			
			l_comicAsset = PrefabLoader.Get<TextAsset>(l_comic.ComicImages[0]);
			l_comicTexture01.LoadImage(l_comicAsset.bytes);
			l_comicPage01.texture = l_comicTexture01;
			Resources.UnloadAsset(l_comicAsset);
			l_comicAsset = null;
			
			l_comicAsset = PrefabLoader.Get<TextAsset>(l_comic.ComicImages[1]);
			l_comicTexture02.LoadImage(l_comicAsset.bytes);
			l_comicPage02.texture = l_comicTexture02;
			Resources.UnloadAsset(l_comicAsset);
			l_comicAsset = null;
			
			l_comicAsset = PrefabLoader.Get<TextAsset>(l_comic.ComicImages[2]);
			l_comicTexture03.LoadImage(l_comicAsset.bytes);
			l_comicPage03.texture = l_comicTexture03;
			Resources.UnloadAsset(l_comicAsset);
			l_comicAsset = null;
			
			l_comicAsset = PrefabLoader.Get<TextAsset>(l_comic.ComicImages[3]);
			l_comicTexture04.LoadImage(l_comicAsset.bytes);
			l_comicPage04.texture = l_comicTexture04;
			Resources.UnloadAsset(l_comicAsset);
			l_comicAsset = null;
		}
		
		m_comicGroup.enabled = true;
	}
	
	/// <summary>
	/// Phase whose comic is shown; it is set by Comic before any fill.
	/// </summary>
	private int m_comicFillPhaseIndex;
	private void Comic(bool p_value, string p_paramaters)
	{
		if(p_value)
		{
			// The parameter must be a numeric phase index.
			m_comicFillPhaseIndex = System.Convert.ToInt16(p_paramaters);
			// Comic has to be filled after the levelsuccess mask has cleared
			if(GameState == BrainsssGameState.LEVEL_SUCCESS)
			{
				LoadLevelAndWait("EmptyScene", ComicFill, m_comicFillPhaseIndex);
			}
			else
			{
				DisableCurrent();
				ComicFill();
			}
			GameState = BrainsssGameState.COMIC;
			
		}
		else
		{
			if(m_comicGroup != null)
			{
				m_comicGroup.enabled = false;
				Object.DestroyImmediate(m_comicGroup.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Does nothing until DoCredits has built the credits group.
	/// </summary>
	private void EnableCredits(bool pValue)
	{
		if(m_creditsGroup == null) { return; }
		m_creditsGroup.GetComponent<LinkEnable>().enabled = pValue;
	}
	
	/// <summary>
	/// Builds the credits on first use and shows the user's ID in them.
	/// </summary>
	private void DoCredits()
	{
		if(m_creditsGroup == null)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/CreditsGUI");
			m_creditsGroup = ObjectRegister.GetObject<GameObject>("CreditsGroup");
			GUIText l_IDGUIText = ObjectRegister.GetComponent<GUIText>("CreditsGUI.IDText");
			l_IDGUIText.text = BrainsssUserStats.ID;
		}
		DisableCurrent();
		GameState = BrainsssGameState.CREDITS;
		EnableCredits(true);
	}
	
	/// <summary>
	/// Stores the main menu groups and starts the splash timer and menu music. The main GUI stays
	/// off until DoMainMenu runs, and only when switchAfter is set.
	/// </summary>
	private void PostLoadMainMenu(bool switchAfter)
	{
		m_mainMenuPreloaded = true;
		m_mainMenuGroup = ObjectRegister.GetObject<GameObject>("MainMenu");
		m_mainGUIGroup = ObjectRegister.GetComponent<LinkEnable>("MainGUI");
		m_mainCamerasGUIGroup = ObjectRegister.GetComponent<LinkEnable>("MainCamerasGUI");
		GameObject l_actorsGroup = ObjectRegister.GetObject<GameObject>("MainMenuGUI.Actors");
		if(l_actorsGroup != null)
		{
			// The actors are moved under the main menu and linked to it, so they switch on and off
			// with the menu.
			l_actorsGroup.transform.parent = m_mainMenuGroup.transform;
		}
		if(m_mainMenuGroup != null)
		{
			m_mainMenuGroup.GetComponent<LinkEnable>().linkedObjects.Add(l_actorsGroup);
		}
		m_startTime = Time.time;
		if(m_musicPlayer != null)
		{
			m_musicPlayer.Play();
		}
		if(m_mainGUIGroup != null)
		{
			m_mainGUIGroup.enabled = false;
		}
		if(switchAfter)
		{
			DoMainMenu();
		}
	}
	
	/// <summary>
	/// Builds the main menu for the current time of day: backdrop, background, actor materials and
	/// outlines, and one of three random actor animations.
	/// </summary>
	private void PreLoadMainMenu(bool switchAfter)
	{
		TimeOfDay l_time = TimeOfDayManager.Get();
		
		switch(l_time)
		{
		case TimeOfDay.NIGHT:
			GameObject.Instantiate(m_mainMenuBackdropNightTime);
			m_mainMenuBackground.texture = m_mainMenuNightBackground;
			m_menuCharacter = m_nightCharacter;
			m_menuCharOutline = m_nightCharOutline;
			break;
		case TimeOfDay.SUNSET:
			GameObject.Instantiate(m_mainMenuBackdropSunsetTime);
			m_mainMenuBackground.texture = m_mainMenuSunsetBackground;
			m_menuCharacter = m_sunsetCharacter;
			m_menuCharOutline = m_sunsetCharOutline;
			break;
		case TimeOfDay.DAY:
			GameObject.Instantiate(m_mainMenuBackdropDayTime);
			m_mainMenuBackground.texture = m_mainMenuDayBackground;
			m_menuCharacter = m_dayCharacter;
			m_menuCharOutline = m_dayCharOutline;
			break;
		case TimeOfDay.MORNING:
			GameObject.Instantiate(m_mainMenuBackdropMorningTime);
			m_mainMenuBackground.texture = m_mainMenuMorningBackground;
			m_menuCharacter = m_morningCharacter;
			m_menuCharOutline = m_morningCharOutline;
			break;
		case TimeOfDay.HALLOWEEN:
			GameObject.Instantiate(m_mainMenuBackdropHalloweenTime);
			m_mainMenuBackground.texture = m_mainMenuHalloweenBackground;
			m_menuCharacter = m_halloweenCharacter;
			m_menuCharOutline = m_halloweenCharOutline;
			break;
		}
		
		PrefabLoader.InstanceGameObject("Prefabs/GUI/MainGUI");
		GlobalDebug.Log("Loading!");
		PrefabLoader.InstanceGameObject("Prefabs/GUI/MainCamerasGUI");
		string[] l_mainMenuAnim = {
			"Prefabs/GUI/MainMenuAnimations/Anim_AA",
			"Prefabs/GUI/MainMenuAnimations/Anim_AB",
			"Prefabs/GUI/MainMenuAnimations/Anim_AC"
		};
		
		PrefabLoader.InstanceGameObject(l_mainMenuAnim[Random.Range(0, l_mainMenuAnim.Length)]);
		ConstrainPos l_actorsConstraint = ObjectRegister.GetComponent<ConstrainPos>("MainMenuGUI.PosConstraint");
		GameObject l_posConstraint = ObjectRegister.GetObject<GameObject>("MainMenu.AnimPosTarget");
		l_actorsConstraint.m_sourceTransform = l_posConstraint.transform;
		// Looks for registered actors "MainMenuGUI.Actor01" up to "Actor20" and stops at the first
		// one missing.
		for(int i = 0; i < 20; i++)
		{
			GameObject l_actor = ObjectRegister.GetObject<GameObject>(
				"MainMenuGUI.Actor" + string.Format("{0, 2:00}", i + 1));
			if(l_actor == null) { break; }
			CharacterVariations l_actorVariations = l_actor.GetComponent<CharacterVariations>();
			l_actorVariations.Update();
			// The body material is assigned 0.2 s later by DelayUpdateMainMenuMaterials; the
			// outline is set straight away.
			StartCoroutine(DelayUpdateMainMenuMaterials(l_actorVariations));
			l_actor.GetComponent<OutlineMesh>().outlineMaterial = m_menuCharOutline;
		}
		PostLoadMainMenu(switchAfter);
	}
	
	private IEnumerator DelayUpdateMainMenuMaterials(CharacterVariations p_cv)
	{
		yield return new WaitForSeconds(0.2f);
		p_cv.AssignMaterial(m_menuCharacter);
	}
	
	/// <summary>
	/// Disables each actor group's DisableOnPlay component before switching the menu groups.
	/// </summary>
	private void EnableMainMenu(bool p_value)
	{
		GameObject l_actors = ObjectRegister.GetObject<GameObject>("MainMenuGUI.Actors");
		if(l_actors != null && l_actors.GetComponent<DisableOnPlay>() != null)
		{
			l_actors.GetComponent<DisableOnPlay>().enabled = false;
		}
		
		m_mainMenuGroup.GetComponent<LinkEnable>().enabled = p_value;
		m_mainGUIGroup.enabled = p_value;
		m_mainCamerasGUIGroup.enabled = p_value;
	}
	
	/// <summary>
	/// The first call builds the menu; PostLoadMainMenu then calls this method again.
	/// </summary>
	private void DoMainMenu()
	{
		DisableCurrent();
		if(!m_mainMenuPreloaded)
		{
			PreLoadMainMenu(true);
			return;
		}
		GameState = BrainsssGameState.MAIN_MENU;
		EnableMainMenu(true);
		BrainsssAdManager.DestroyBanner();
	}
	
	/// <summary>
	/// Costs 2000 bucks. Refused with the unavailable sound if the player has too few bucks or all
	/// phases are already unlocked.
	/// </summary>
	private void UnlockAllPhases()
	{
		int l_cost = 2000;
		int l_brainsssBucks = BrainsssUserStats.TotalBrainsssBucks;
		if(l_brainsssBucks < l_cost || BrainsssUserStats.UnlockAllPhases)
		{
			PlayAudioClipPicker("MenuUnavailable");
			return;
		}
		BrainsssUserStats.TotalBrainsssBucks -= l_cost;
		
		BrainsssUserStats.UnlockAllPhases = true;
		HidePhaseLockedStars();
		DoPhaseMenu();
	}
	
	/// <summary>
	/// Hit-check state saved when the locked-stars popup opens and restored when it closes.
	/// </summary>
	private Dictionary<GUIHitCheck, bool> m_phaseLockedStarsState;
	/// <summary>
	/// Restores the saved hit checks and destroys the popup, so the next one is built afresh.
	/// </summary>
	private void HidePhaseLockedStars()
	{
		if(m_phaseLockedStarsGroup == null) { return; }
		if(m_phaseLockedStarsState != null)
		{
			GUIHitCheck.RestoreState(m_phaseLockedStarsState);
		}
		PlayAudioClipPicker("MenuForward");
		Object.DestroyImmediate(m_phaseLockedStarsGroup);
		m_phaseLockedStarsGroup = null;
	}
	
	/// <summary>
	/// The first call loads the popup and replays through PreloadPhaseLockedStars. The popup
	/// disables all hit checks, saving the previous state first.
	/// </summary>
	private void ShowPhaseLockedStars(string p_parameters)
	{
		if(m_phaseLockedStarsGroup == null)
		{
			StartCoroutine(PreloadPhaseLockedStars(p_parameters));
			return;
		}
		m_phaseLockedStarsState = GUIHitCheck.StoreState();
		GUIHitCheck.DisableAll();
		LinkEnable l_phaseLockedStarsLE = m_phaseLockedStarsGroup.GetComponent<LinkEnable>();
		if(l_phaseLockedStarsLE != null)
		{
			l_phaseLockedStarsLE.enabled = true;
		}
		GUIText l_lockedText = ObjectRegister.GetComponent<GUIText>("PhaseLockedStarsText");
		int l_requiredStars = -1;
		// A numeric parameter shows how many more stars are needed; for example, "30" with 22
		// collected shows 8.
		if(l_lockedText != null && int.TryParse(p_parameters, out l_requiredStars))
		{
			l_lockedText.text = (l_requiredStars - BrainsssUserStats.TotalStarsCollected).ToString();
		}
	}
	
	private IEnumerator PreloadPhaseLockedStars(string p_parameters)
	{
		PrefabLoader.InstanceGameObject("Prefabs/GUI/PhaseLockedStarsGUI");
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		if(m_phaseLockedStarsGroup == null)
		{
			m_phaseLockedStarsGroup = GetGameObject("PhaseLockedStarsGroup");
		}
		if(m_phaseLockedStarsGroup == null)
		{
			m_phaseLockedStarsGroup = new GameObject("PhaseLockedStarsGroupFailed!");
		}
		ShowPhaseLockedStars(p_parameters);
	}
	
	private void HidePhaseComingSoon()
	{
		if(m_phaseComingSoonGroup == null) { return; }
		
		LinkEnable l_phaseComingSoonLE = m_phaseComingSoonGroup.GetComponent<LinkEnable>();
		if(l_phaseComingSoonLE != null)
		{
			l_phaseComingSoonLE.enabled = false;
		}
	}
	
	/// <summary>
	/// Same pattern as the locked-stars popup, but without a coroutine or hit-check changes.
	/// </summary>
	private void ShowPhaseComingSoon()
	{
		if(m_phaseComingSoonGroup == null)
		{
			PrefabLoader.InstanceGameObject("Prefabs/GUI/PhaseComingSoonGUI");
			if(m_phaseComingSoonGroup == null)
			{
				m_phaseComingSoonGroup = GetGameObject("PhaseComingSoonGroup");
			}
			if(m_phaseComingSoonGroup == null)
			{
				m_phaseComingSoonGroup = new GameObject("PhaseComingSoonGroupFailed!");
			}
		}
		LinkEnable l_phaseComingSoonLE = m_phaseComingSoonGroup.GetComponent<LinkEnable>();
		if(l_phaseComingSoonLE != null)
		{
			l_phaseComingSoonLE.enabled = true;
		}
	}
	
	private void ShowBackground()
	{
		SetBluredBackground(true);
	}
	
	private static void S_SetBluredBackground(bool p_value, float p_zPos)
	{
		if(_instance == null) { return; }
		_instance.SetBluredBackground(p_value, p_zPos);
	}
	
	/// <summary>
	/// Moves the background to the given depth before switching it and the menu camera on or off.
	/// </summary>
	private void SetBluredBackground(bool p_value, float p_zPos)
	{
		Vector3 l_position = m_mainMenuBackground.transform.localPosition;
		l_position.z = p_zPos;
		m_mainMenuBackground.transform.localPosition = l_position;
		SetBluredBackground(p_value);
		m_mainMenuCamera.gameObject.active = p_value;
	}
	private static void S_SetBluredBackground(bool p_value)
	{
		if(_instance == null) { return; }
		_instance.SetBluredBackground(p_value);
	}
	/// <summary>
	/// The background and the menu camera are switched on and off together.
	/// </summary>
	private void SetBluredBackground(bool p_value)
	{
		m_mainMenuBackground.gameObject.active = p_value;
		m_mainMenuCamera.gameObject.active = p_value;
	}
	#endregion
	#region Static Internals
	/// <summary>
	/// Clears the definition caches and parses them again; the saved patch is loaded last, on top
	/// of the fresh data.
	/// </summary>
	public static void ReprocessDefs()
	{
		LevelDef.Clear();
		CharacterDef.Clear();
		HeroDef.Clear();
		AudioClipPicker.Clear();
		GlobalsDef.Clear();
		GlobalsDef.ParseGameData();
		LevelDef.ParseGameData();
		AudioClipPicker.ParseGameData();
		SaveGameData.LoadPatch();
	}
	
	/// <summary>
	/// Handheld devices append a tab and the model name to the device type.
	/// </summary>
	private static void SetDeviceTypeAndName()
	{
		string l_deviceType = SystemInfo.deviceType.ToString();
		if(SystemInfo.deviceType == DeviceType.Handheld)
		{
			l_deviceType = l_deviceType + "\t" + SystemInfo.deviceModel;
		}
		BrainsssUserStats.DeviceType = l_deviceType;
		BrainsssUserStats.DeviceName = SystemInfo.deviceName;
	}
	
	/// <summary>
	/// Startup order matters: the stats are initialised before anything reads saved values such as
	/// the volumes, and the instance is registered before ReprocessDefs and the other static
	/// helpers use it.
	/// </summary>
	private void Awake()
	{
		GlobalDebug.Log("[DPI] = " + Screen.dpi);
		ApplicationGlobals.Set(this);
		TimeOfDayManager.Initialize(
			morningStart,
			dayStart,
			sunsetStart,
			nightStart
			);
		BrainsssUserStats.Initialize();
		GlobalDebug.Log("Init Cloud "+name);
		Cloud.Initialize(name);
		BrainsssAdManager.Initialize();
		HeroDef.ParseGameData();
		
		SetInstacnce(this);
		ScreenRes l_currentScreenRes = ScreenHelper.Get();
		// For example, a 960×640 screen gives "960x640" and sets the character scale to 1.5.
		screenKey = l_currentScreenRes.m_width + "x" + l_currentScreenRes.m_height;
		if(l_currentScreenRes.m_width == 960 || l_currentScreenRes.m_width == 480)
		{
			m_characterScaleMulti = 1.5f;
		}
		// The object, the background and the menu camera persist across Application.LoadLevel.
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(this);
		DontDestroyOnLoad(m_mainMenuBackground.gameObject);
		DontDestroyOnLoad(m_mainMenuCamera.gameObject);
		
		BrainsssGlobals.UpdateComicLocks();
		GameState = BrainsssGameState.SPLASH;
		BrainsssUserStats.AppVersion = BrainsssGlobals.Version();
		BrainsssUserStats.SuperStar = AntiCrackBinding.IsCracked();
		BrainsssUserStats.FreeBird = FreeBirdBinding.IsFreeBird();
		m_GUIAudioSources = new List<AudioSource>();
		GUIAudioSource.s_audioSources = m_GUIAudioSources;
		SetDeviceTypeAndName();
		
		BrainsssIAP.Initialize();
		GUIResManager.s_leftHanded = BrainsssUserStats.LeftHanded;
		// Pushes the saved volumes to the players at launch.
		ApplySoundVolume(
			SoundVolume);
		ApplyMusicVolume(
			MusicVolume);
		ApplyDialogVolume(
			DialogVolume);
		
		BrainsssUserStats.TotalLaunches++;
		
		UpdateSessionStartTime();
		
		ReprocessDefs();

		GlobalDebug.Log("adding tips.." + m_levelTips);
		m_levelTips = new List<string>();
		// Collects every string key that starts with "levelTip_" followed by digits.
		m_levelTips.AddRange(StringDef.GetMatchingStrings(@"levelTip_[0-9]*"));
	}
	/// <summary>
	/// Counts sessions by local hour: 4–9 morning, 10–15 midday, 16–21 evening, and all other hours
	/// (22–3) early morning; for example, 2 a.m. counts as early morning.
	/// </summary>
	private void UpdateSessionStartTime()
	{
		int l_hour = System.DateTime.Now.Hour;
		if(l_hour > 3 && l_hour <= 9)
		{
			BrainsssUserStats.TotalMorningSessions++;
		}
		else if(l_hour > 9 && l_hour <= 15)
		{
			BrainsssUserStats.TotalMidDaySessions++;
		}
		else if(l_hour > 15 && l_hour <= 21)
		{
			BrainsssUserStats.TotalEveningSessions++;
		}
		else
		{
			BrainsssUserStats.TotalEarlyMorningSessions++;
		}
	}
	
	private void OnApplicationPause(bool p_pause)
	{
		GlobalDebug.Log("[OAP] " + p_pause);
		// The system may end a paused app, so changes not yet saved are written now.
		if(p_pause) { SaveGameData.ForceSave(); }
		// On resume, the stats are reloaded and re-queried and the session counters updated; a
		// level in progress returns with the pause menu open.
		if(!p_pause)
		{
			// We got resumed
			BrainsssUserStats.Initialize();
			BrainsssUserStats.AppVersion = BrainsssGlobals.Version();
			
			BrainsssUserStats.SuperStar = AntiCrackBinding.IsCracked();
			BrainsssUserStats.FreeBird = FreeBirdBinding.IsFreeBird();
			BrainsssBuyApp.Query();
			BrainsssRateApp.Query();
			BrainsssServerQuery.Force();
			BrainsssModalDialog.CheckForUserDialogs();
			BrainsssModalSplash.CheckForUserDialogs();
			BrainsssUserStats.TotalResumes++;
			UpdateSessionStartTime();
			BrainsssAchievements.ReportCompleted();
			BrainsssServerQuery.SendData();
			if(GameState == BrainsssGameState.LEVEL)
			{
				BrainsssPauseMenu.EnablePauseMenu(true);
			}
		}
	}
	
	/// <summary>
	/// Builds the main menu without showing it; SplashUpdate switches to it after the splash delay.
	/// </summary>
	private void Start()
	{
		BrainsssBuyApp.Query();
		BrainsssRateApp.Query();
		BrainsssServerQuery.Force();
		PreLoadMainMenu(false);
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	#endregion
	#region Update Section
	/// <summary>
	/// Waits splashDelay seconds, removes the splash objects and opens the main menu. Setting
	/// m_idle stops this method from being called again.
	/// </summary>
	private void SplashUpdate()
	{
		if(Time.time - m_startTime < splashDelay) { return; }
		for(int i = 0; i < m_splashClearObjects.Count; ++i)
		{
			Object.DestroyImmediate(m_splashClearObjects[i]);
		}
		m_mainMenuCamera.gameObject.active = false;
		// The menu camera stops rendering layers 27, 28 and 29.
		m_mainMenuCamera.cullingMask = ~((1 << 27) | (1 << 28) | (1 << 29));
		DoMainMenu();
		m_idle = true;
	}
	
	/// <summary>
	/// Handles the rate flag, camera following, server queries, session time and orientation every
	/// frame; per-state updates run only when not idle.
	/// </summary>
	private void Update()
	{
		if(m_showRateDialog)
		{
			m_showRateDialog = false;
			BrainsssRateApp.Force();
		}
		if(!BrainsssLevel.IsNullInstance)
		{
			// While a level exists, this object follows the level's camera pan transform.
			transform.position = BrainsssLevel.CameraPanTransform.position;
		}
		
		BrainsssServerQuery.Query();
		
		// The first frame starts the session timer.
		if(m_sessionUpdateTimer <= 0.0f) { m_sessionUpdateTimer = Time.realtimeSinceStartup; }
		
		// Session time is credited in whole minutes, so any partial minute at exit is not added.
		if(Time.realtimeSinceStartup - m_sessionUpdateTimer >= 60.0f)
		{
			// minute has passed, update total time
			BrainsssUserStats.TotalSessionTime += 60;
			m_sessionUpdateTimer = Time.realtimeSinceStartup;
		}
		
		ScreenOrientationManager.UpdateOrientation();
		if(m_idle) { return; }
		switch(GameState)
		{
		case BrainsssGameState.OPTIONS_MENU:
			OptionsMenuUpdate();
			break;
		case BrainsssGameState.SPLASH:
			SplashUpdate();
			break;
		}
	}
	#endregion
}
