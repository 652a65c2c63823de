/*
 * Declares the enumerations for abilities, audio clip picking, game states, menu items, powerups,
 * effects, entity types, level types, look-at and navigation modes and time of day, plus the
 * internal CSV_ enums. Members count up from zero in declaration order, so many enums end in
 * ENUM_SIZE, which then equals the number of members before it and can size arrays or bound loops.
 * Inserting a member shifts the numeric value of every member after it.
 */
using System;

//////////////////////////////////////////////////////////////////////

public enum AbilityType
{
    /// <summary>
    /// NONE is 0, so a default or unset AbilityType reads as NONE.
    /// </summary>
    NONE = 0,
    SelfAssist,
    TargetAttack,
    AreaAttack,
    TargetAssist,
};

//////////////////////////////////////////////////////////////////////

public enum AnimationActivateType
{
    ACTIVATE = 0,
    DEACTIVATE
};

//////////////////////////////////////////////////////////////////////

public enum AudioClipPickerMode
{
    RANDOM = 0,
    SEQUENTIAL,
    NO_REPEAT
};

//////////////////////////////////////////////////////////////////////

public enum BrainsssGameState
{
    NONE = 0,

    ////////////////

    SPLASH,
    MAIN_MENU,
    OPTIONS_MENU,
    PHASE_MENU,
    LEVEL_MENU,
    HERO_MENU,
    LEVEL,
    LEVEL_UPGRAGES,
    GAME_LEVEL_UPGRAGES,
    PAUSE_MENU,
    LEVEL_FAILURE,
    LEVEL_SUCCESS,
    CREDITS,
    TUTORIAL,
    /// <summary>
    /// ENUM_SIZE after COMIC is 16; new states go before it to keep it a count.
    /// </summary>
    COMIC,

    ////////////

    ENUM_SIZE
};
//////////////////////////////////////////////////////////////////////

public enum BrainsssMenuItem
{
    NONE = 0,

    //////////////////

    MAIN_MENU,
    OPTIONS_MENU,
    PHASE_MENU,
    LEVEL_MENU,

    LEVEL,
    PAUSE_LEVEL,
    RESTART_LEVEL,
    RESUME_LEVEL,
    QUIT_LEVEL,
    LEVEL_FAILURE,
    LEVEL_SUCCESS,
    LOCKED_PHASE,
    CREDITS,
    LOCKED_IGF,
    TUTORIAL_LEVEL,
    SKIP_TUTORIAL,
    COMIC,
    ZOOM_LEVEL,
    RESET_SAVES,
    NEXT_LEVEL,
    PHASE_LOCKED_STARS,
    LEVEL_UPGRADES,
    TOGGLE_LEVEL_UPGRADE,
    BUY_LEVEL_UPGRADE,
    TRIGGER_RAGE,
    GAME_LEVEL_UPGRAGES,
    BUY_BRAINSSS_BUCKS,
    CLEAR_PHASE_LOCKED_STARS,
    TWITTER_BUTTON,
    FACEBOOK_BUTTON,
    PROCESSING_PURCHASE_TOGGLE,
    GAMECENTER_BUTTON,
    PHASE_COMING_SOON,
    CLEAR_PHASE_COMING_SOON,
    SPLIT_SELECTION,
    FAST_FORWARD_GAME,
    TOGGLE_LEFT_HANDED,
    UNLOCK_ALL_PHASES,
    SELECT_ALL,
    GROUP_SELECT,
    GROUP_FOCUS,
    GROUP_SET,
    TOGGLE_CASUAL_MODE,
    HERO_MENU,
    TOGGLE_HERO,
    SAVE_TO_CLOUD,
    LOAD_FROM_CLOUD,
    TOGGLE_CLOUD_AUTO,
    TOGGLE_GROUPING_TOOLBAR,
    TOGGLE_SPEED_SLOW,
    TOGGLE_SPEED_NORMAL,
    TOGGLE_SPEED_FAST,
    BUY_PHASE_PACK,
    BANNER_SPLASH_CLOSE,
    CHOOSE_GAMEMODE_HELP_CASUAL,
    CHOOSE_GAMEMODE_HELP_STRATEGY,
    CHOOSE_GAMEMODE_CASUAL,
    CHOOSE_GAMEMODE_STRATEGY,
    SHOW_CHOOSE_GAMEMODE,
    CLOSE_CHOOSE_GAMEMODE,
    GENERAL_HELP,
    CLEAR_HERO_LOCKED_STARS,
    UNLOCK_ALL_HEROES,
    BUY_FULL_GAME,
    /// <summary>
    /// QUIT_APP is the last item, so ENUM_SIZE here equals QUIT_APP plus one.
    /// </summary>
    QUIT_APP,

    ///////////////

    ENUM_SIZE
};

//////////////////////////////////////////////////////////////////////


public enum BrainsssPowerupType
{
    /// <summary>
    /// NONE is implicitly 0 here as well, making ENUM_SIZE 4.
    /// </summary>
    NONE,
    HealthScale,
    DamageScale,
    SpeedScale,

    ENUM_SIZE
};

//////////////////////////////////////////////////////////////////////

internal enum CSV_AbilityDef
{
    /// <summary>
    /// Values run from UID at 0 to AnimationName at 13 with ENUM_SIZE at 14, so each member works
    /// as a zero-based index into fourteen entries, and reordering members changes the index each
    /// name maps to.
    /// </summary>
    UID = 0,
    CoolDown,
    StaminaCost,
    Type,
    TargetFilter,
    MinDistance,
    MaxDistance,
    MaxEffectDistance,
    StateFilter,
    Effects,
    Simultaneous,
    EffectSpawners,
    AudioClips,
    AnimationName,

    ENUM_SIZE
}

//////////////////////////////////////////////////////////////////////

internal enum CSV_AudioClipPicker
{
    /// <summary>
    /// ENUM_SIZE is 5, one past AudioClips.
    /// </summary>
    UID = 0,
    VoiceBox,
    Mode,
    MinTimeBetween,
    AudioClips,

    ENUM_SIZE
}

//////////////////////////////////////////////////////////////////////

internal enum CSV_Comic
{
    UID = 0,
    Phase,
    ComicImages,
    ComicUnlockIcon,

    ENUM_SIZE
}

//////////////////////////////////////////////////////////////////////

internal enum CSV_EffectSpawnerDef
{
    /// <summary>
    /// ENUM_SIZE is 9, one past DestLookatSource.
    /// </summary>
    UID = 0,
    SourceSpawn,
    DestSpawn,
    DelaySourceDist,
    DelayDestDist,
    LifetimeSourceDist,
    LifetimeDestDist,
    SourceLookatDest,
    DestLookatSource, 

    ENUM_SIZE
}

//////////////////////////////////////////////////////////////////////

internal enum CSV_Globals
{
    /// <summary>
    /// Unlike the other CSV_ enums this one has no UID; DropMin is 0 and ENUM_SIZE is 4.
    /// </summary>
    DropMin = 0,
    DropMax,
    DropPickup,
    DropRange,

    ENUM_SIZE
}

//////////////////////////////////////////////////////////////////////

internal enum CSV_LevelPowerupDef
{
    UID = 0,
    Description,
    Attribute,
    Amount,
    Icon,

    ENUM_SIZE
}

//////////////////////////////////////////////////////////////////////

public enum EffectArea
{
    NONE = 0,
    Target,
    Self
};

//////////////////////////////////////////////////////////////////////

public enum EffectAttribute
{
    /// <summary>
    /// Health is 1 and Pull is 17, making ENUM_SIZE 18.
    /// </summary>
    NONE = 0,
    Health,
    MaxHealth,
    Speed,
    MaxSpeed,
    Stamina,
    MaxStamina,
    Awareness,
    MaxAwareness,
    Scared,
    Flee,
    Move,
    Stun,
    KnockDown,
    DamageScale,
    RageScale,
    RageTimeScale,
    Pull,
    ENUM_SIZE
};

//////////////////////////////////////////////////////////////////////

public enum EntityType
{
    NONE = 0,
    Entity,
    StaticCharacterCollision,
    StaticCameraCollision,
    Character,
    /// <summary>
    /// Zombie is 5 in this list, and Zombie.Initialize tags each zombie with it through AddType.
    /// </summary>
    Zombie,
    Human,
    HumanStructure,
    Human_Hazmat,
    Human_Police,
    Human_Scientist,
    Human_Soldier,
    BrainsssBucksCoin,
    ENUM_SIZE
};

//////////////////////////////////////////////////////////////////////

public enum LevelType
{
    NONE = 0,

    /// <summary>
    /// ENUM_SIZE here is 4, one past TimeTrial.
    /// </summary>
    Survival,
    TowerDefense,
    TimeTrial,

    ENUM_SIZE
};

//////////////////////////////////////////////////////////////////////

public enum LookatType
{
    /// <summary>
    /// LookatType and NavMovementType have no ENUM_SIZE member, so they carry no built-in count.
    /// </summary>
    None = 0,
    Initial,
    Continious,
}

//////////////////////////////////////////////////////////////////////

public enum NavMovementType
{
    /// <summary>
    /// NOT_SET is 0, so a NavMovementType left at its default reads as NOT_SET.
    /// </summary>
    NOT_SET = 0,
    WALK,
    RUN,
    PATROL
}

//////////////////////////////////////////////////////////////////////

public enum TimeOfDay
{
    /// <summary>
    /// MORNING through HALLOWEEN run from 1 to 5, making ENUM_SIZE 6.
    /// </summary>
    NONE = 0,

    MORNING,
    DAY,
    SUNSET,
    NIGHT,
    HALLOWEEN,

    ENUM_SIZE
};
