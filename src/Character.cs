/*
 * Drives one game character. Initialize looks up its CharacterDef by the character string, copies
 * the def's stats, abilities, effects and voice-box pick onto the entity through SetCharacter, and
 * registers the character states on the state machine. Each SimulationUpdate forces the user-path
 * or stunned state when those flags are set, re-evaluates attack targets at most once per
 * BrainsssLevel.CacheUpdate, and raises the scared and flee values from nearby enemies. Effects
 * landing on the character go through EvalEffect, which writes stamina, scared, flee, stun and
 * pull state. DoAttack walks the abilities against the cached AttackTargets and sends each usable
 * one to DoTargetAttack or DoAreaAttack, which apply effects, spawn particles, play the clip and
 * spend stamina.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MitaRa.IO;

public class Character : Entity
{
    // public accessor, arrays
    public string character;

    public bool   m_attackAllCharacters = false;
    /// <summary>
    /// Picked once in SetCharacter from the def's weighted list; keeps whatever it held before when
    /// the def lists no voice-box characters.
    /// </summary>
    public string m_voiceBoxCharacter;
    /// <summary>
    /// Overwritten in Initialize with this object's own AudioSource, which is enabled there if it
    /// was found disabled.
    /// </summary>
    public AudioSource m_voiceBox;

    // one off stuff
    public bool m_skipRadar = false;
    public Texture m_radarOverride;
    public bool m_radarKeep = false;
    /// <summary>
    /// SetCharacter passes the def's m_maxChaseDistance to TryGet on this value and stores the
    /// result as maxChaseDistance.
    /// </summary>
    public BoolFloat overrideMaxChaseDistance;

    /// <summary>
    /// GetClip asks this picker for a clip by name; without a picker GetClip returns null and
    /// PlayAnimation then does nothing.
    /// </summary>
    public AnimationClipPicker m_animClipPicker;
    /// <summary>
    /// PlayAnimation returns early while this renderer is unset or not visible, unless its caller
    /// skips the render check.
    /// </summary>
    public Renderer m_rendererCheck;

    //state machine info
    private bool m_inFleeState = false;
    private bool m_inChaseState = false;
    private bool m_inPathState = false;
    private bool m_inStunState = false;
    public int m_fleeCount  = 0;
    /// <summary>
    /// Reads m_characterDef on every access, so it throws if Initialize found no def at all.
    /// </summary>
    public int  MaxFleeCount { get { return m_characterDef.m_maxFleeCount; } }

    // stuff from Def
    private float patrolMulti;
    private float fleeMulti;
    private float runMulti;
    private float chaseMulti;
    /// <summary>
    /// Copied from the def in SetCharacter, except damageMulti, which holds the zombie damage
    /// upgrade factor used to scale damaging health effects.
    /// </summary>
    private float damageMulti;
    private int   m_brainsssBucksValue;

    /// <summary>
    /// Set together with m_stunDuration by a Stun effect in EvalEffect; SimulationUpdate sets the
    /// duration to float.MaxValue when m_forceStunned forces the stunned state.
    /// </summary>
    [SerializeField][HideInInspector]
    public bool m_stunned = false;
    
    [HideInInspector][SerializeField]
    public float m_stunDuration = 0.0f;

    // moved status variables
    [HideInInspector][SerializeField]
    public bool   m_moved = false;

    [SerializeField][HideInInspector]
    public float  m_movedDuration = 0.0f;
    
    /// <summary>
    /// Set together with m_moved and m_movedDuration by a Pull effect: the effect source becomes
    /// the target, and the source's direction to this character becomes the offset.
    /// </summary>
    [SerializeField][HideInInspector]
    public Entity  m_movedTarget;

    [HideInInspector][SerializeField]
    public Vector3 m_movedTargetOffset;
    
    /// <summary>
    /// Do not change this to a struct!
    /// </summary>
    private EntityAttribute stamina;
    private EntityAttribute scared;
    private EntityAttribute flee;
    /// <summary>
    /// Built by SetCharacter; stays null if Initialize found no valid def.
    /// </summary>
    private List<Ability> m_abilities;

    // nav and state variables
    private Vector3 homeLocation;
    private float chaseDistance;
    /// <summary>
    /// SetCharacter starts these at float.MaxValue and float.MinValue and widens them per attack
    /// ability, so a character with no attack abilities keeps those extremes.
    /// </summary>
    private float maxAttackDistance;
    private float minAttackDistance;
    private float maxChaseDistance;
    public float m_idleWanderDistance;

    [SerializeField]
    public Vector3 m_newPathEnd; // for pushback

    //Possible targets
    private AttackTargets attackTargets;
    /// <summary>
    /// Time.time of the last EvalTargets call; SimulationUpdate compares against it to throttle
    /// target evaluation.
    /// </summary>
    private float t_attackTargets = 0.0f;

    /// <summary>
    /// Found among the children in Initialize; every animation method returns early while it is
    /// null.
    /// </summary>
    private Animation m_animation;
    private AnimationClip m_curAnimClip;
    
    private CharacterDef m_characterDef;

    // Settle point for leaving the level
    public int m_settleIndex = -1;

    // Extended path
    public bool m_extendPath = false;

    // My way out of the level
    public NavNode       m_fleeTargetOverride;
    /// <summary>
    /// While set, SimulationUpdate forces the userPath state whenever another state is current.
    /// </summary>
    public NavUserNodeGUI m_userPathStart;
    /// <summary>
    /// While set, SimulationUpdate forces the stunned state with an unlimited duration.
    /// </summary>
    public bool           m_forceStunned = false;

    // Controlling flags
    public bool  m_unselectable   = false;
    public bool  m_stopWander     = false;
    
    // Entity that I am alerted to.  Happens when the Mole gives an alert.
    public Character m_alerted = null;

    // Helper animations
    public AnimationState m_curAnimState;

    public bool InFleeState
    {
        get{ return m_inFleeState; }
        set{ m_inFleeState = value; }
    }

    public bool InPathState
    {
        get{ return m_inPathState; }
        set{ m_inPathState = value; }
    }

    public bool InChaseState
    {
        get{ return m_inChaseState; }
        set{ m_inChaseState = value; }
    }
        
    public bool InStunState
    {
        get{ return m_inStunState; }
        set{ m_inStunState = value; }
    }

    /// <summary>
    /// StartUp, so the character can access the global
    /// data on instance of game.  Only works with Player, Boss, and Enemy, 
    /// Items shouldn't work with this.
    /// </summary>
    public override void Initialize()
    {
        // Repeat calls return here, so the state machine, attributes and abilities are built only
        // once.
        if (Initialized)
        {
            return;
        }
                
        base.Initialize();

        // DoEffectSpawners adds the source particles it spawns on this character to this list.
        m_addedEffects = new List<GameObject>();
      
        AddType(EntityType.Character);
        // The character states are registered before SetCharacter runs.
        this.StartStateMachine();
        
        m_animation = GetComponentInChildren<Animation>();
        
        // Must be this way, since attackTargets uses a pool, and, needs a new instance.
        // DO NOT MAKE THIS A STRUCT
        attackTargets = new AttackTargets();
        
        // Assign Character Defined Attributes
        stamina = new EntityAttribute(0.000f, 1.000f, 0.000f ,1.000f);
        scared  = new EntityAttribute(0.000f, float.MaxValue, 0.000f, 0.000f, 1.0f);
        flee    = new EntityAttribute(0.000f, float.MaxValue, 0.000f, 0.000f, 1.0f);
        
        // Voice Box
        m_voiceBox = audio;
        if (m_voiceBox != null && m_voiceBox.enabled == false )
        {
            m_voiceBox.enabled = true;
        }

        // A missing or invalid def only logs an error: SetCharacter is skipped, so stats and
        // attack ranges keep their prior values and m_abilities stays null.
        m_characterDef = BrainsssLevel.GetCharacterDef(character);
        if (m_characterDef == null || m_characterDef.IsValid == false)
        {
            GlobalDebug.LogError("Invalid character \"" + character + "\" on object:\"" + name + "\"");
        }
        else
        {
            SetCharacter(m_characterDef);
        }
        
        Initialized          = true;
    }

    // PUBLIC ACCESSORS
    public AttackTargets AttackTargets
    { get{ return attackTargets; } }

    public float T_AttackTargets
    {
        get{ return t_attackTargets; }
        set{ t_attackTargets = value; }
    }

    public float MaxChaseDistance
    { get{ return maxChaseDistance; } }

    public float MaxAttackDistance
    { get{ return maxAttackDistance; } }

    public float MinAttackDistance
    { get{ return minAttackDistance; } }

    public float PatrolMulti
    { get{ return patrolMulti; } }

    public float FleeMulti
    { get{ return fleeMulti; } }

    public float RunMulti
    { get{ return runMulti; } }

    public float ChaseMulti
    { get{ return chaseMulti; } }

    public EntityAttribute Stamina
    { get{ return stamina; } }

    public EntityAttribute Scared
    { get{ return scared; } }

    public EntityAttribute Flee
    { get{ return flee; } }

    public int BrainsssBucksValue
    { get { return m_brainsssBucksValue; } }
    
    // PUBLIC FUNCTIONS
    public void SetMaxStamina(float inVal)
    {
        // Replaces the attribute object instead of editing it, so a reference taken earlier
        // through Stamina keeps the old object; the two tolerance setters below work the same way.
        stamina  = new EntityAttribute(float.MinValue, inVal, inVal,1.000f);
    }
    
    public void SetFleeTolerance(float inVal)
    {
        flee  = new EntityAttribute(0.000f, float.MaxValue, 0.000f, 0.000f, inVal);
    }

    public void SetScaredTolerance(float inVal)
    {    
        scared = new EntityAttribute(0.000f, float.MaxValue, 0.000f, 0.000f, inVal);
    }
    
    public virtual void Refresh()
    { }
    
    public override void Revert()
    {
        base.Revert();
        
        // After the base entity reverts, cached targets are cleared and the three attributes
        // return to their starting values.
        attackTargets.Clear();
        
        scared.Revert();
        flee.Revert();
        stamina.Revert();
    }
    
    /// <summary>
    /// Copies one def onto this character. The def's stats are scaled by level upgrades when the
    /// character is a zombie. Each call rebuilds the attributes, attack range and abilities from
    /// scratch.
    /// </summary>
    public void SetCharacter(CharacterDef inChar)
    {
        float healthOffset  = 1.0f;
        float speedOffset   = 1.0f;
        float damageOffset  = 1.0f;
        
        // Exact type test: only Zombie itself gets the upgrades, not a subclass. With
        // ZombieMaxHealthUpgrade at 0.2 and a def health of 100, max health becomes 120.
        if (this.GetType() == typeof(Zombie))
        {
            healthOffset += LevelUpgradeManager.ZombieMaxHealthUpgrade;
            speedOffset  += LevelUpgradeManager.ZombieMaxSpeedUpgrade;
            damageOffset += LevelUpgradeManager.ZombieDamageUpgrade;
        }
        
        SetMaxHealth(inChar.m_health * healthOffset);
        SetMaxStamina(inChar.m_stamina);
        // The speed offset scales both movement speed and turn speed.
        SetMaxSpeed(inChar.m_speed * speedOffset);
        SetMaxTurnSpeed(inChar.m_turnSpeed * speedOffset);
        SetMaxAwareness(inChar.m_awareness);
        SetAwarenessArc(inChar.m_awarenessArc);
        SetScaredTolerance(inChar.m_scaredTolerance);
        SetFleeTolerance(inChar.m_fleeTolerance);
        
        maxChaseDistance = overrideMaxChaseDistance.TryGet(inChar.m_maxChaseDistance);
        m_idleWanderDistance = inChar.m_idleWanderDistance;
        
        // Reset to opposite extremes so the ability loop below can only lower the minimum and
        // raise the maximum.
        minAttackDistance = float.MaxValue;
        maxAttackDistance = float.MinValue;

        patrolMulti = inChar.m_patrolMult;
        fleeMulti   = inChar.m_fleeMult;
        runMulti    = inChar.m_runMult;
        chaseMulti  = inChar.m_chaseMult;
        damageMulti = damageOffset;
        m_brainsssBucksValue= inChar.m_brainsssBucksValue;

        // handle voice box
        int voiceBoxSize = inChar.m_voiceBoxCharacters.Count;

        if( voiceBoxSize > 0 )
        {
            // The def stores weights as a running total ending at 1, so this picks the entry with
            // the smallest total not below the roll. With totals 0.25, 0.5, 1.0 and a roll of 0.4,
            // entry 1 is taken (0.4 ≤ 0.5), and entry 2 is passed over because 1.0 is above 0.5.
            // If no total reaches the roll, entry 0 is used.
            float randomFloat = UnityEngine.Random.value;
            int index = 0;
            float minPercentage = 1.0f;

            for( int counter = 0; counter < voiceBoxSize; ++counter )
            {
                // Weights are read by character position; CharacterDef.Set trims both lists to the
                // same length.
                float percentage = inChar.m_voiceBoxCharacterWeights[counter];
                if( randomFloat <= percentage && minPercentage >= percentage )
                {
                    index = counter;
                    minPercentage = percentage;
                }
            }

            m_voiceBoxCharacter = inChar.m_voiceBoxCharacters[ index ];
        }

        // Fresh ability instances from the def; their damaging effects are scaled in place below.
        m_abilities           = Ability.GetInstance(inChar.m_abilities);
        
        foreach(Ability ability in m_abilities)
        {
            if( ability.Type == AbilityType.TargetAttack || ability.Type == AbilityType.AreaAttack )
            {
                // The maximum counts both the use distance and the effect reach, so an area effect
                // wider than its use distance raises maxAttackDistance.
                maxAttackDistance = Mathf.Max(maxAttackDistance, ability.MaxDistance);
                maxAttackDistance = Mathf.Max(maxAttackDistance, ability.MaxEffectDistance);
                minAttackDistance = Mathf.Min(minAttackDistance, ability.MinDistance);
            }
            
            for( int effectCounter = 0; effectCounter < ability.Effects.Count; ++effectCounter )
            { 
                // Only health effects with an amount of zero or below are scaled; a copy is built
                // and written back into the list. An amount of -10 with damageMulti 1.5 becomes
                // -15.
                Effect effect = new Effect(ability.Effects[effectCounter]);
                
                if( effect.attribute == EffectAttribute.Health && effect.amount <= 0 )
                {
                    effect.amount *= damageMulti;  
                    ability.Effects[effectCounter] = effect;
                }
            }
        }
       
        
        Effects               = Effect.GetInstance( inChar.m_effects);
        AllStateModifiers     = StateModifiers.GetInstance(inChar.m_allStateModifiers);
        
        // A zero awareness range or arc turns awareness off, which also stops the scared and flee
        // updates in RefreshAttributes.
        if( inChar.m_awareness <= 0.0f || inChar.m_awarenessArc <= 0.0f )
        {
            aware = false;
        }
    }

    public List<Ability> Abilities
    { get{ return m_abilities; } }

    public void UpdateScaredAndFleeValue()
    {
        UpdateScaredAndFleeValue(EnemiesInAwareness);
    }
    
    /// <summary>
    /// Each entity adds max(0, 1 - dist / Awareness.Value) to both minimum offsets. With awareness
    /// 10, enemies at 4 and 12 add 0.6 and 0. The sum builds up over calls, and nothing here lowers
    /// it.
    /// </summary>
    public void UpdateScaredAndFleeValue(List<Entity> p_inEnts)
    {
        float closeness = 0.0f;
        
        foreach( Entity ent in p_inEnts )
        {
            float dist = 0.0f;
            GetDistance(ent, out dist);
            closeness += Mathf.Max( 0.0f, 1.0f - (dist/Awareness.Value) );
        }
        
        Flee.OffsetMin += closeness;
        Scared.OffsetMin += closeness;
    }

    public void UpdateScaredAndFleeValue(Entity p_ent)
    {
        float dist = 0.0f;
        GetDistance(p_ent, out dist);
        float closeness = Mathf.Max( 0.0f, 1.0f - (dist/Awareness.Value) );
        
        Flee.OffsetMin   += closeness;
        Scared.OffsetMin += closeness;
    }

    /// <summary>
    /// Same closeness measure for a known distance, scaled by p_multiply: distance 5, awareness 10
    /// and multiplier 2 add 1.0.
    /// </summary>
    public void UpdateScaredAndFleeValue(float p_dist, float p_multiply)
    {
        float closeness = Mathf.Max( 0.0f, 1.0f - (p_dist/Awareness.Value) ) * p_multiply;

        Flee.OffsetMin   += closeness;
        Scared.OffsetMin += closeness;
    }

    public virtual void Convert()
    { }

    /// <summary>
    /// Re-enters FollowPath with a negative delay, so the killed and stun checks run again after
    /// the wait.
    /// </summary>
    System.Collections.IEnumerator FollowPathDelay(float p_delay)
    {
        yield return new WaitForSeconds(p_delay);
        FollowPath(-1.0f);
    }

    public void FollowPath(float p_delay)
    {
        if( Killed || InStunState )
        {
            return;
        }

        if (p_delay > 0.0f)
        {
            StartCoroutine(FollowPathDelay(p_delay));
            return;
        }

        // An extend request only holds while followingPath is current; otherwise it is dropped and
        // that state is forced.
        if (m_extendPath && StateMachine.CurrentState.Name != "followingPath")
        {
            m_extendPath = false;
        }

        // While extension is still on, the running followingPath state is left alone.
        if (m_extendPath == false)
        {
            StateMachine.ForceState("followingPath");
        }
    }

    /// <summary>
    /// Applies one effect only after the base entity accepts it, and returns false when the base
    /// rejects it. Health, Move and KnockDown do nothing beyond the base call.
    /// </summary>
    public override bool EvalEffect(Effect inEffect)
    {
        if( base.EvalEffect(inEffect) == false )
        {
            return false;
        }
        
        float result    = 0.0f;
        switch( inEffect.attribute )
        {
            case EffectAttribute.Health:
                break;

            case EffectAttribute.MaxStamina:
                DebugLogEffect(inEffect, stamina.OffsetMax);
                stamina.OffsetMax = inEffect.GetResult(stamina.OffsetMax);
                break;

            case EffectAttribute.Stamina:
                result = inEffect.GetResult(stamina.Value);
                // Stamina is clamped to both bounds, while scared and flee below are only held at
                // their minimum.
                result = Mathf.Clamp(result, stamina.Min, stamina.Max);
                DebugLogEffect(inEffect, stamina.Value);
                stamina.Value = result;
                break;

            case EffectAttribute.Scared:
                result = inEffect.GetResult(scared.Value);
                result = Mathf.Max(result, scared.Min);
                DebugLogEffect(inEffect, scared.Value);
                scared.Value = result;
                break;

            case EffectAttribute.Flee:
                result  = inEffect.GetResult(flee.Value);
                result  = Mathf.Max(result, flee.Min);
                DebugLogEffect(inEffect, flee.Value);
                flee.Value = result;
                break;
          
            // Stun only records the flag and duration; no state change is made here.
            case EffectAttribute.Stun:
                m_stunned = true;
                m_stunDuration = inEffect.duration;
                break;

            case EffectAttribute.Move:
                break;
           
            case EffectAttribute.KnockDown:
                break;

            case EffectAttribute.Pull:
                m_moved          = true;
                m_movedDuration   = inEffect.duration;
                m_movedTarget     = inEffect.source;
                m_movedTargetOffset = inEffect.source.GetDirection(this);
                break;
        }
        
        return true;
    }
    
    public virtual void EvalTargets()
    { }
    
    /// <summary>
    /// Stamina always updates; scared and flee update only while aware and once their ActivateValue
    /// is positive.
    /// </summary>
    public override void RefreshAttributes()
    {
        base.RefreshAttributes();
        stamina.Update();
        if (aware == true)
        {
            if( scared.ActivateValue > 0.0f )
            {
                scared.Update();
            }
            
            if( flee.ActivateValue > 0.0f )
            {
                flee.Update();
            }
        }
    }
    
    /// <summary>
    /// Each state is built with this game object and no reference is kept here; the names later
    /// passed to ForceState choose among them.
    /// </summary>
    public override void StartStateMachine()
    {
        base.StartStateMachine();
        
        new Idle_CharState(gameObject);
        new IdleWander_CharState(gameObject);
        new Dead_CharState(gameObject);
        new Stunned_CharState(gameObject);
        new Moved_CharState(gameObject);
        new Converting_CharState(gameObject);
        new Escaped_CharState(gameObject);
        new Scared_CharState(gameObject);
        new FollowingPath_CharState(gameObject);
        new UserPath_CharState(gameObject);
        new Chasing_CharState(gameObject);
        new Attacking_CharState(gameObject);
        new Fleeing_CharState(gameObject);  
    }
    
    /// <summary>
    /// Reads the Animation on this object itself, not the child one cached in m_animation, and
    /// returns the first playing clip's name or an empty string.
    /// </summary>
    public string GetAnimationPlaying()
    {
        //  Check if an animation is playing
        foreach (AnimationState animationstate in gameObject.animation)
        {
            if (gameObject.animation.IsPlaying(animationstate.clip.name))
            {
                // only one animation could be playing at a time
                return animationstate.clip.name;
            }
        }
        
        return string.Empty;
    }
    
    /// <summary>
    /// Returns null when no child Animation was found or when no picker is set.
    /// </summary>
    public AnimationClip GetClip(string animName)
    {
        if( m_animation == null )
        {
            return null;
        }
        if (m_animClipPicker != null)
        {
            return (m_animClipPicker.Next(animName));
        }

        return null;
    }
    
    public void SetAnimWrapMode(WrapMode p_mode)
    {
        SetAnimWrapMode(p_mode, string.Empty);
    }

    /// <summary>
    /// An empty skip name means no skip list, so every state gets the mode.
    /// </summary>
    public void SetAnimWrapMode(WrapMode p_mode, string p_skip)
    {
        List<string> to_skip = null;
        if (p_skip != string.Empty)
        {
            to_skip = new List<string>();
            to_skip.Add(p_skip);
        }
        SetAnimWrapMode(p_mode, to_skip);
    }

    public void SetAnimWrapMode(WrapMode p_mode, string[] p_skip)
    {
        List<string> to_skip = null;
        if (p_skip != null && p_skip.Length > 0)
        {
            to_skip = new List<string>(p_skip);
        }
        SetAnimWrapMode(p_mode, to_skip);
    }

    /// <summary>
    /// Sets the wrap mode on each animation state except those named in p_skip; a null or empty
    /// list applies it to all of them.
    /// </summary>
    public void SetAnimWrapMode(WrapMode p_mode, List<string> p_skip)
    {
        if (m_animation == null)
        {
            return;
        }

        bool useSkip = true;
        if (p_skip == null || p_skip.Count == 0)
        {
            useSkip = false;
        }

        foreach (AnimationState state in m_animation)
        {
            if (useSkip && p_skip.Contains(state.name))
            {
                continue;
            }
            state.wrapMode = p_mode;
        }
    }

    public void PlayAnimation(AnimationClip p_anim, bool p_randomStart)
    {
        // Defaults are looping, skipping only if this same clip already plays, with the render
        // check on.
        PlayAnimation(p_anim, p_randomStart, WrapMode.Loop, true, true);
    }

    public void PlayAnimation(AnimationClip p_anim, bool p_randomStart, WrapMode p_wrapMode)
    {
        PlayAnimation(p_anim, p_randomStart, p_wrapMode, true, true);
    }

    public void PlayAnimation(AnimationClip p_anim, bool p_randomStart, WrapMode p_wrapMode, bool p_skipIfPlaying)
    {
        PlayAnimation(p_anim, p_randomStart, p_wrapMode, p_skipIfPlaying, true);
    }
    
    public void PlayAnimation(AnimationClip p_anim, bool p_randomStart, WrapMode p_wrapMode, bool p_skipIfPlaying, bool p_onlySkipSame)
    {
        PlayAnimation(p_anim, p_randomStart, p_wrapMode, p_skipIfPlaying, p_onlySkipSame, false);
    }
    
    /// <summary>
    /// The render check keeps off-screen characters, or ones with no m_rendererCheck, from starting
    /// clips.
    /// </summary>
    public void PlayAnimation(AnimationClip p_anim, bool p_randomStart, WrapMode p_wrapMode, bool p_skipIfPlaying, 
                              bool p_onlySkipSame,  bool p_skipRenderCheck)
    {
        if (p_skipRenderCheck == false)
        {
            if ( m_rendererCheck == null || m_rendererCheck.isVisible == false )
            { return; }
        }
        
        if (m_animation != null && p_anim != null)
        {
            // With skipping on, p_onlySkipSame false leaves any playing clip alone, while true
            // leaves only this same clip alone. With skipping off and this clip already playing,
            // the animation is rewound so the clip restarts.
            if (m_animation.isPlaying == true && p_skipIfPlaying == true)
            {
                if (p_onlySkipSame == false || m_animation.IsPlaying(p_anim.name) == true)
                {
                    return;
                }
            }
            else if (m_animation.IsPlaying(p_anim.name) == true)
            {
                m_animation.Rewind(); // needed for legacy situation
            }
            
            // Clips from the picker may not be on this Animation yet, so they are added under
            // their own name.
            if (m_animation.GetClip(p_anim.name) == null)
            {
                m_animation.AddClip(p_anim, p_anim.name);
            }
            
            if (p_randomStart == true)
            {
                // A random start spreads out identical clips: a 2 second clip with a roll of 0.3
                // starts at 0.6 seconds.
                m_animation[p_anim.name].time = UnityEngine.Random.value * p_anim.length;
            }
            
            m_animation[p_anim.name].wrapMode = p_wrapMode;
            m_animation.Play(p_anim.name);

            // A clip started while the level is paused is paused at once.
            if (BrainsssLevel.Paused == true)
            {
                PauseAnimation();
            }
        }
    }
    
    public override void SimulationUpdate()
    {
        base.SimulationUpdate();
        
        // Nothing below runs before Initialize completes, or once the character is destroyed,
        // killed or in the stun state.
        if (Initialized == false || IsDestroyed || Killed || InStunState)
        {
            return;
        }
       
        float currentTime = Time.time;
        
        // The user path and the forced stun each end the update after switching state, so targets
        // are not evaluated on that call.
        if( m_userPathStart != null && StateMachine.CurrentState.GetType() != typeof(UserPath_CharState) )
        {
            StateMachine.ForceState("userPath");
            return;
        }

        if( m_forceStunned && StateMachine.CurrentState.GetType() != typeof(Stunned_CharState) )
        {
            StateMachine.ForceState("stunned");
            m_stunDuration = float.MaxValue;
            return;
        }

        // Target evaluation is throttled: with CacheUpdate 0.5 and a last run at 10.0, it runs
        // again at 10.5 or later, not at 10.4.
        if (currentTime - T_AttackTargets >= BrainsssLevel.CacheUpdate)
        {
            EvalTargets();
            
            T_AttackTargets = currentTime;
        }
        
        // Skips the closeness update when no enemy is within awareness.
        if (EnemiesInAwareness.Count != 0)
        {
            UpdateScaredAndFleeValue();
        }
    }
    
    public virtual void DoIdle()
    {
        StateMachine.ForceState("idle");
    }
    
    /// <summary>
    /// For each target and each spawner, places an optional source effect on this character and an
    /// optional destination effect on the target; returns at once if the ability has no spawners.
    /// </summary>
    void DoEffectSpawners(Ability p_ability, List<Entity> p_targets)
    {
        if (p_ability.EffectSpawners == null || p_ability.EffectSpawners.Count <= 0)
        { return; }
        
        foreach (Entity target in p_targets)
        {
            foreach (EffectSpawner effectSpawner in p_ability.EffectSpawners)
            {
                GameObject sourceSpawner = effectSpawner.SourceSpawn;
                GameObject destinationSpawner = effectSpawner.DestSpawn;

                if (sourceSpawner != null)
                {
                    // Spawned at the character and then parented to it; the prefab's own position
                    // and rotation serve as the local offset.
                    GameObject spawnedEffect = (GameObject)GameObject.Instantiate(sourceSpawner, Position, Rotation);
                    spawnedEffect.transform.parent = this.transform;
                    spawnedEffect.transform.localPosition = sourceSpawner.transform.position;
                    spawnedEffect.transform.localRotation = sourceSpawner.transform.rotation;
                    m_addedEffects.Add(spawnedEffect);
                    
                    ParticleSystem ps = spawnedEffect.GetComponent< ParticleSystem > ();
                    
                    if (effectSpawner.SourceLookatDest == LookatType.Initial)
                    {
                        spawnedEffect.transform.LookAt(target.transform);
                    }
                    else if (effectSpawner.SourceLookatDest == LookatType.Continious)
                    {
                        // Continuous tracking needs a LookAtConstraint component on the prefab.
                        LookAtConstraint constraint = spawnedEffect.GetComponent<LookAtConstraint>();
                        constraint.target = target.gameObject;
                    }
                    
                    if (effectSpawner.LifetimeSourceDist)
                    {
                        float dist = 0.0f;
                        GetDistance(target, out dist);
                        // Lifetime is set so particles just reach the target: distance 6 at start
                        // speed 12 gives 0.5 seconds.
                        ps.startLifetime = dist / ps.startSpeed;
                    }
                    
                    // Both kinds of spawned effect are handed to DestroyParticleSystemAfterTime
                    // with 5 seconds.
                    StartCoroutine(DestroyParticleSystemAfterTime(spawnedEffect, 5.0f));
                    
                    ps.Play();
                }

                if (destinationSpawner != null)
                {
                    // The destination prefab's position is added as an offset to the target's
                    // position, and its rotation is turned by the target's rotation.
                    GameObject spawnedEffect = (GameObject)GameObject.Instantiate(destinationSpawner, destinationSpawner.transform.position + target.Position,
                        target.Rotation * destinationSpawner.transform.rotation);
                    spawnedEffect.transform.parent = target.transform;
                    // Recorded on the target's effect list, not on this character's.
                    target.m_addedEffects.Add(spawnedEffect);
                    
                    StartCoroutine(DestroyParticleSystemAfterTime(spawnedEffect, 5.0f));
                    
                    ParticleSystem ps = spawnedEffect.GetComponent< ParticleSystem > ();
                    
                    ps.Play();
                }
            }
        }
    }
    
        
    /// <summary>
    /// Fails when the primary distance is outside the ability's use range. Hits a single target,
    /// the first usable one in list order, which need not be the primary target passed in.
    /// </summary>
    public bool DoTargetAttack(Ability p_ability, Entity p_primaryTarget, float p_primDist, List<Entity> p_targets, List<float> p_distances)
    { 
        if (p_primDist < p_ability.MinDistance)
        { return false; }
        
        if (p_primDist > p_ability.MaxDistance)
        { return false; }

        Entity foundTarget = null;
        // The effect goes to the first living target with a clear line.
        foreach( Entity target in p_targets )
        {
            if( target == null || target.Killed || !NavManager.LineClear(Position, target.Position, NavManager.Grid*2.0f) )
            {
                continue;
            }

            foundTarget = target;
            break;
        }

        if( foundTarget == null )
        { return false; }
        p_primaryTarget = foundTarget;
        
        List<Entity> hit = new List<Entity>();
        hit.Add(p_primaryTarget);

        BrainsssApplication.PlayAudioClipPicker( p_ability.AudioClips );
        
        // The triggered effects are evaluated on the target right away.
        p_primaryTarget.AddEffect( p_ability.Trigger(), this );
        
        p_primaryTarget.EvalEffects();
        
        DoEffectSpawners(p_ability, hit);
        
        PlayAnimation(GetClip(p_ability.AnimationName), false, WrapMode.Once, false);
                
        // StaminaCost is deducted whether or not CostsStamina is set; DoAttack checks that flag
        // before calling.
        Stamina.Value -= p_ability.StaminaCost;
        
        return true;
    }
    
    /// <summary>
    /// Needs the primary target within use range and with a clear line; the other targets are then
    /// judged only by distance, with no line check.
    /// </summary>
    public bool DoAreaAttack(Ability p_ability, Entity p_primaryTarget, float p_primDist, List<Entity> p_targets, List<float> p_distances)
    {
        if (p_primDist < p_ability.MinDistance)
        { return false; }
        
        if (p_primDist > p_ability.MaxDistance)
        { 
            return false; 
        }
        
        if ( ! NavManager.LineClear(Position, p_primaryTarget.Position, NavManager.Grid*2.0f) )
        { return false; }
        

        BrainsssApplication.PlayAudioClipPicker(p_ability.AudioClips);

        int index = -1;
        // Trigger is called once, and the same effect list goes to every target hit.
        List<Effect> effectOfAttack = p_ability.Trigger();
        List<Entity> hit           = new List<Entity>();
        foreach (Entity target in p_targets)
        {
            ++index;
            // p_distances must line up index by index with p_targets; targets inside MinDistance
            // or beyond MaxEffectDistance are skipped.
            if (p_distances[index] < p_ability.MinDistance)
            { continue; }
            
            if (p_distances[index] > p_ability.MaxEffectDistance)
            { continue; }
            
            hit.Add(target);
            target.AddEffect(effectOfAttack, this);
        }
        
        DoEffectSpawners(p_ability, hit);
        
        PlayAnimation(GetClip(p_ability.AnimationName), false, WrapMode.Once, false);
                
        Stamina.Value -= p_ability.StaminaCost;
        
        // Returns true once the checks above pass, even if no target was within effect range.
        return true;
    }
    
    /// <summary>
    /// Returns true if the base attack or any ability landed. After a success, only Simultaneous
    /// abilities are still tried, in list order.
    /// </summary>
    public override bool DoAttack()
    {
        bool success = false;
        
        if (base.DoAttack() == true )
        {
            success = true;
        }
        
        if( AttackTargets.Valid == false )
        {
            return success;
        }

        // Calculate Distances before execution
        Entity primaryTarget        = AttackTargets.PrimaryTarget;
        // Distances are measured once and reused for every ability.
        float primDist              = -1.0f;
        List<float> distances       = new List<float>();
        List<Entity> targets        = AttackTargets.Targets;

        for( int index = 0; index < targets.Count; ++index )
        {
            float dist = 0.0f;
            GetDistance(targets[index], out dist );
            distances.Add(dist);
        }

        GetDistance(primaryTarget, out primDist);

        for( int index = 0; index < m_abilities.Count; ++index )
        {
            Ability ability = m_abilities[index];
            
            if( success && ability.Simultaneous == false )
            {
                continue ;
            }
            
            if( ability.IsReady == false )
            {
                continue ;
            }
            
            if( ability.CostsStamina && stamina.Value < ability.StaminaCost )
            {
                continue ;
            }

            if( ability.Type != AbilityType.TargetAttack && ability.Type != AbilityType.AreaAttack )
            {
                continue ;
            }
            
            // Each ability works on copies, so one ability's filtering does not remove targets for
            // the next.
            List<Entity> filteredTargets = new List<Entity>(targets);
            List<float> filteredDistances = new List<float>(distances);

            // TargetFilter holds type names to exclude. The loop runs backward so removals keep
            // the lower indices valid. Each kept target overwrites primaryTarget, which leaves the
            // lowest-index survivor, and that choice carries over to later abilities. If every
            // target is removed, the earlier primary target stays.
            if( ability.TargetFilter.Count > 0 )
            {
                for( int targetCounter = filteredTargets.Count - 1; targetCounter >= 0; --targetCounter )
                {
                    if( filteredTargets[targetCounter] == null ||
                        ability.TargetFilter.Contains(filteredTargets[targetCounter].GetType().ToString()) )
                    {
                        filteredTargets.RemoveAt(targetCounter);
                        filteredDistances.RemoveAt(targetCounter);
                    }
                    else
                    {
                        primaryTarget   = filteredTargets[targetCounter];
                        primDist        = filteredDistances[targetCounter];
                    }
                }
            }

            // Unless the ability describes itself as Simultaneous, the execution ends here.
            if( ability.Type == AbilityType.TargetAttack )
            {
                success = DoTargetAttack(ability, primaryTarget, primDist, filteredTargets, filteredDistances) || success;
            }
            else if( ability.Type == AbilityType.AreaAttack )
            {
                success = DoAreaAttack(ability, primaryTarget, primDist, filteredTargets, filteredDistances) || success;
            }
        }

        // Turning toward the primary target and the attack expression happen only on success.
        if (success == true)
        {
            LookTowards(primaryTarget.Position, success);
            
            BrainsssApplication.CharacterExpress(this, "attack");
        }

        return success;
    }
}
