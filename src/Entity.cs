/*
 * Base MonoBehaviour for simulated game objects. It owns health, speed, turn speed and awareness
 * attributes, a list of Effects that change them, a state machine, type flags, and move and look
 * targets. Awake runs Initialize, which builds all of these and registers the entity with
 * BrainsssLevel.EntityManger. Each active, unpaused Update calls SimulationUpdate, which turns and
 * moves toward the targets, refreshes attributes, periodically rescans enemies and friends, and
 * evaluates effects; Update then advances or forces the state machine. Kill flags death and
 * toggles objects; Destroy tears down children, and the next LateUpdate destroys the GameObject.
 */
using UnityEngine;

using System.Collections.Generic;

public class Entity : MonoBehaviour, IUnityCache
{
    public bool m_debugState;

    private string debugString = string.Empty;

    /// <summary>
    /// The single TintCharacter added to this object; once it exists, ApplyTint ignores every later
    /// tint request.
    /// </summary>
    private TintCharacter thisTintCharacter = null;

    public TintCharacter damageTintFlash = null;

    public TintCharacter deathTintFade = null;

    public TintCharacter escapeTintFade = null;



    /// <summary>
    /// The next Update that reaches the state machine uses a non-empty value: it forces that state
    /// in place of the normal update for that frame, then empties the field.
    /// </summary>
    public string forcedState;

    public List<EntityType> customTypes;

    public List<GameObject> m_addedEffects = new List<GameObject>();

    public List<NavNodeGUI> m_blockingNodesGUI = new List<NavNodeGUI>();

    [SerializeField, HideInInspector]
    public List<NavNode> m_blockingNodes = new List<NavNode>();

    private bool initialized = false;

    private bool destroyed = false;

    private List<EntityType> types;

    public string stateReadOut;

    public bool isStatic = false;

    public Collider colliderGameObject;

    public GameObject[] selectActivate;

    public GameObject[] selectDeactivate;

    public GameObject[] m_deathActivate;

    public GameObject[] m_deathDeactivate;

    public float awarenessArc;

    public bool aware;

    /// <summary>
    /// Copy of GetHealth written at the end of each SimulationUpdate, for inspection.
    /// </summary>
    public float healthRO;

    /// <summary>
    /// Scales only what GetSpeed returns, outside the speed attribute's clamping: speed 4 with
    /// multiplier 1.5 moves at 6.
    /// </summary>
    public float m_speedMulti = 1;

    /// <summary>
    /// Every animation state holds its last frame once it finishes.
    /// </summary>
    public void ClampAnimation()
    {
        foreach (AnimationState animationState in animation)
        {
            animationState.wrapMode = WrapMode.ClampForever;
        }
    }

    /// <summary>
    /// Saves each state's speed in enumeration order, then zeroes it; the m_animPaused check keeps
    /// a second pause from overwriting the saved speeds with zeros.
    /// </summary>
    public void PauseAnimation()
    {
        if (animation == null || m_animPaused)
        {
            return;
        }

        m_animPaused = true;

        m_animSpeeds = new List<float>();

        foreach (AnimationState animationState in animation)
        {
            m_animSpeeds.Add(animationState.speed);
            animationState.speed = 0;
        }
    }

    /// <summary>
    /// Restores speeds by position in the same enumeration order; any state past the saved count
    /// gets speed 1.
    /// </summary>
    public void UnpauseAnimation()
    {
        if (animation == null || m_animSpeeds == null || m_animSpeeds.Count == 0 || !m_animPaused)
        {
            return;
        }

        m_animPaused = false;

        int count = 0;
        foreach (AnimationState animationState in animation)
        {
            if (m_animSpeeds == null || count >= m_animSpeeds.Count)
            {
                animationState.speed = 1;
            }
            else
            {
                animationState.speed = m_animSpeeds[count];
            }
            count += 1;
        }
    }

    public bool Initialized
    {
        get { return initialized; }
        set { initialized = value; }
    }

    private bool showSelection = false;
    public bool ShowSelection { get { return showSelection; } }

    /// <summary>
    /// Indexed by (int)EntityType and sized to ENUM_SIZE in Initialize; types holds the same set in
    /// insertion order.
    /// </summary>
    private List<bool> typeFlags;

    private List<System.Type> enemyTypes = null;
    public List<System.Type> EnemyTypes { get { return enemyTypes; } set { enemyTypes = value; } }

    private List<System.Type> friendTypes = null;
    public List<System.Type> FriendTypes { get { return friendTypes; } set { friendTypes = value; } }

    private List<Entity> m_enemiesInAwareness;
    public List<Entity> EnemiesInAwareness { get { return m_enemiesInAwareness; } set { m_enemiesInAwareness = value; } }

    private List<Entity> m_friendsInAwareness;
    public List<Entity> FriendsInAwareness { get { return m_friendsInAwareness; } set { m_friendsInAwareness = value; } }

    private UnityCache m_unityCache;
    public UnityCache UnityCache { get { return m_unityCache; } }

    public Collider EntityCollider
    {
        get { return colliderGameObject; }
    }
    public GameObject GameObject
    {
        get { return m_unityCache.GameObject; }
    }

    private StateMachine stateMachine;
    public StateMachine StateMachine { get { return stateMachine; } }

    private int handle;
    public int Handle { get { return handle; } }

    /// <summary>
    /// Returns the first entity that is neither killed nor destroyed, or null when there is none,
    /// including for an empty list.
    /// </summary>
    public static Entity GetFirstValid(List<Entity> inEnts)
    {
        for (int count = 0; count < inEnts.Count; count += 1)
        {
            if (inEnts[count].Killed || inEnts[count].IsDestroyed)
            {
                continue;
            }

            return inEnts[count];
        }

        return null;
    }

    /// <summary>
    /// Serialized, but Initialize replaces it with a new empty list.
    /// </summary>
    [SerializeField]
    private List<Effect> effects;

    public List<Effect> Effects
    {
        get
        {
            return effects;
        }
        set
        {
            effects = value;
        }
    }

    private List<StateModifiers> allStateModifiers;
    /// <summary>
    /// Created on first read if missing, so the getter does not return null.
    /// </summary>
    public List<StateModifiers> AllStateModifiers
    {
        get
        {
            if (allStateModifiers == null)
            {
                allStateModifiers = new List<StateModifiers>();
            }

            return allStateModifiers;
        }
        set
        {
            allStateModifiers = value;
        }
    }

    public void SetHandle(int inHandle)
    {
        handle = inHandle;
    }

    private bool m_killed = false;
    public bool Killed { get { return m_killed; } }

    private Dictionary<string, EntityAttribute> m_attributes;

    private EntityAttribute awareness;
    public EntityAttribute Awareness { get { return awareness; } }
    public float AwarenessArc { get { return awarenessArc; } }

    private EntityAttribute health;
    public EntityAttribute Health { get { return health; } set { health = value; } }
    private EntityAttribute speed;
    public EntityAttribute Speed { get { return speed; } }

    private EntityAttribute turnSpeed;
    public EntityAttribute TurnSpeed { get { return turnSpeed; } }

    /// <summary>
    /// The multiplier is applied after the attribute value, so effects on speed do not see it.
    /// </summary>
    public virtual float GetSpeed()
    {
        return speed.Value * m_speedMulti;
    }

    public virtual float GetHealth()
    {
        return health.Value;
    }

    //  UTILITIES
    public void SetMaxHealth(float inVal)
    {
        // Each setter replaces the attribute with a new one; health alone is built with
        // float.MinValue as its first argument where the others use 0.
        health = new EntityAttribute(float.MinValue, inVal, inVal);
    }
    public void SetMaxSpeed(float inVal)
    {
        speed = new EntityAttribute(0, inVal, inVal);
    }
    public void SetMaxTurnSpeed(float inVal)
    {
        turnSpeed = new EntityAttribute(0, inVal, inVal);
    }
    public void SetMaxAwareness(float inVal)
    {
        awareness = new EntityAttribute(0, inVal, inVal);
    }
    public void SetAwarenessArc(float inVal)
    {
        awarenessArc = inVal;
    }

    /// <summary>
    /// Needs typeFlags sized by Initialize; a type already present is skipped, so types holds no
    /// duplicates.
    /// </summary>
    public void AddType(EntityType inType)
    {
        if (IsType(inType))
        {
            return;
        }

        types.Add(inType);
        typeFlags[(int)inType] = true;
    }
    public void AddTypes(List<EntityType> inTypes)
    {
        if (inTypes == null)
        {
            return;
        }

        foreach (EntityType i in inTypes)
        {
            AddType(i);
        }
    }
    /// <summary>
    /// The array must not be null here; only the list overload checks for null.
    /// </summary>
    public void AddTypes(EntityType[] inTypes)
    {
        foreach (EntityType i in inTypes)
        {
            AddType(i);
        }
    }

    /// <summary>
    /// Needs the attributes built by Initialize. Clears the killed flag only; m_escaped and the
    /// destroyed flag stay as they are.
    /// </summary>
    public virtual void Revert()
    {
        m_killed = false;

        health.Revert();
        speed.Revert();
        awareness.Revert();
        turnSpeed.Revert();
    }

    /** When refreshing rest back to offsets. */
    public virtual void RefreshAttributes()
    {
        health.Update();
        speed.Update();
        turnSpeed.Update();
        awareness.Update();
    }

    /** Escaped from the level/airspace. */
    public bool m_escaped = false;
    /// <summary>
    /// m_escaped makes this run once. The "escaped" state is forced and updated at once, before
    /// Kill, because once m_killed is set Update returns early and the state machine would no
    /// longer advance.
    /// </summary>
    public virtual void Escape()
    {
        if (m_escaped)
        {
            return;
        }
        m_escaped = true;
        BrainsssLevel.EntityManger.RegisterEscape(this);

        stateMachine.ForceState("escaped");
        stateMachine.Update();

        this.ClearEffects();
        this.Kill();
    }

    public void SetBlockedNodes(bool p_value)
    {
    }

    /// <summary>
    /// The ParticleSystem is looked up before waiting; the object is stopped and destroyed only if
    /// it had one and that component still exists after p_time seconds.
    /// </summary>
    public static System.Collections.IEnumerator DestroyParticleSystemAfterTime(GameObject p_effect, float p_time)
    {
        ParticleSystem ps = p_effect.GetComponent<ParticleSystem>();

        yield return new WaitForSeconds(p_time);

        if (ps != null)
        {
            ps.Stop();
            Object.Destroy(p_effect);
        }
    }

    /// <summary>
    /// Waits in steps of at most one second until p_maxSeconds have passed, or until the animation
    /// is missing or stopped, then calls Destroy. With 2.5 and an animation playing throughout, it
    /// waits 1, 1 and 0.5 seconds; zero or a negative value destroys without waiting.
    /// </summary>
    public System.Collections.IEnumerator DestoryAfterAnimation(float p_maxSeconds)
    {
        if (p_maxSeconds <= 0)
        {
            p_maxSeconds = 0;
        }

        float count = 0;
        if (this.animation != null)
        {
            // Once makes the animation stop at its end, which is what ends the wait early.
            this.animation.wrapMode = WrapMode.Once;
        }

        while (count < p_maxSeconds)
        {
            if (this.animation == null || !this.animation.isPlaying)
            {
                count = p_maxSeconds;
            }
            float thisWait = Mathf.Min(1, p_maxSeconds - count);
            yield return new WaitForSeconds(thisWait);
            count += thisWait;
        }

        Destroy();
    }

    /// <summary>
    /// Repeat calls do nothing. Marks the entity dead without destroying it, after which Update
    /// skips it. Objects in m_deathActivate are shown along with their renderer, and those in
    /// m_deathDeactivate are hidden; null entries are skipped. The death tint shows only if no tint
    /// was added before.
    /// </summary>
    public virtual void Kill()
    {
        if (m_killed)
        {
            return;
        }
        m_killed = true;

        SetBlockedNodes(false);
        
        if (m_deathActivate != null && m_deathActivate.Length > 0)
        {
            foreach (GameObject go in m_deathActivate)
            {
                if (go == null)
                {
                    continue;
                }
                go.active = true;
                if (go.renderer != null)
                {
                    go.renderer.enabled = true;
                }
            }
        }

        if (m_deathDeactivate != null && m_deathDeactivate.Length > 0)
        {
            foreach (GameObject go in m_deathDeactivate)
            {
                if (go == null)
                {
                    continue;
                }
                go.active = false;
                if (go.renderer != null)
                {
                    go.renderer.enabled = false;
                }
            }
        }

        if (this.deathTintFade != null)
        {
            this.ApplyTint(this.deathTintFade);
        }
    }

    /** Entity set initial values. */
    public virtual void Initialize()
    {
        // Guarded by Initialized, so repeated calls do nothing. Order matters: typeFlags is
        // extended before AddType indexes it, and the cache exists before the move and look
        // targets read Position. Initialized is also set before the entity is handed to the
        // manager. Awareness is built from zeros, and SimulationUpdate only scans while
        // awareness.Value is above zero, so SetMaxAwareness must raise it first.
        if (Initialized)
        {
            return;
        }

        if(types == null)
        {
            types = new List<EntityType>();
        }

        if (typeFlags == null)
        {
            typeFlags = new List<bool>();
        }

        StartStateMachine();

        m_killed = false;

        enemyTypes = null;
        friendTypes = null;

        SetBlockedNodes(true);

        m_enemiesInAwareness = new List<Entity>();
        m_friendsInAwareness = new List<Entity>();

        effects = new List<Effect>();

        health = new EntityAttribute(0, 1, 1);
        speed = new EntityAttribute(0, 1, 1);
        turnSpeed = new EntityAttribute(0, 1, 1);
        awareness = new EntityAttribute(0, 0, 0);

        allStateModifiers = new List<StateModifiers>();

        // Grows the flag list to one false entry per EntityType before AddType indexes into it.
        ArrayFunc.Extend(ref typeFlags, (int)EntityType.ENUM_SIZE, false);

        AddType(EntityType.Entity);
        AddTypes(customTypes);

        // A random offset in [0, 1/3) seconds spreads the awareness scans of different entities
        // over different frames.
        awarenessUpdateOffset = Random.Range(0, (1.0f / 3.0f));
        awarenessUpdate = 0.0f;

        m_unityCache = new UnityCache(gameObject);

        lookAtTarget = Position;
        moveToTarget = Position;

        Initialized = true;

        // Registration happens only when a manager exists at this point.
        if (BrainsssLevel.EntityManger != null)
        {
            BrainsssLevel.EntityManger.Add(this);
        }
    }

    /// <summary>
    /// Also unregisters here, so an entity destroyed without Destroy still leaves the manager.
    /// </summary>
    private void OnDestroy()
    {
        if (BrainsssLevel.EntityManger != null)
        {
            BrainsssLevel.EntityManger.Remove(this);
        }
    }

    public virtual void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// selectActivate objects take inVal and selectDeactivate objects the opposite, for both active
    /// state and renderer; unlike in Kill, each non-null entry here needs a renderer.
    /// </summary>
    public void SetSelection(bool inVal)
    {
        showSelection = inVal;

        if (selectActivate != null && selectActivate.Length > 0)
        {
            foreach (GameObject go in selectActivate)
            {
                if (go == null)
                {
                    continue;
                }
                go.active = inVal;
                go.renderer.enabled = inVal;
            }
        }

        if (selectDeactivate != null && selectDeactivate.Length > 0)
        {
            foreach (GameObject go in selectDeactivate)
            {
                if (go == null)
                {
                    continue;
                }
                go.active = !inVal;
                go.renderer.enabled = !inVal;
            }
        }
    }

    /// <summary>
    /// Valid only after Initialize has sized typeFlags.
    /// </summary>
    public bool IsType(EntityType inType)
    {
        return typeFlags[(int)inType];
    }

    public bool debugEffects;
    /// <summary>
    /// Must run before the attribute is written, so that curVal is the old value. It recomputes
    /// GetResult and appends the entry to debugString, which EvalEffects later prefixes with a
    /// header.
    /// </summary>
    public void DebugLogEffect(Effect inEffect, float curVal)
    {
        if (!debugEffects)
        {
            return;
        }

        string sign = "+";
        float result = inEffect.GetResult(curVal);

        float change = result - curVal;
        if (change < 0)
        {
            sign = "-";
        }

        debugString += "\t[EFF NAME]  \"" + inEffect.UID + "\"\n";
        debugString += "\t\t[FROM]  \"" + inEffect.GetSourceName() + "\"\n";
        debugString += "\t\t[ATTRIB] \"" + inEffect.attribute.ToString() + "\"\n";
        debugString += "\t\t[ABSOLUTE] " + inEffect.absolute + "\n";
        debugString += "\t\t[AMOUNT] " + inEffect.amount + ((inEffect.percentage) ? ("%") : (string.Empty)) + "\n";
        debugString += "\t\t[SMOOTHED] " + result + "\n";

        if (!inEffect.absolute)
        {
            debugString += "\t\t[" + inEffect.attribute.ToString() + "] " + curVal + " " + sign + " " + Mathf.Abs(change) + " = " + result + "\n";
        }
        else
        {
            debugString += "\t\t[" + inEffect.attribute.ToString() + "] " + curVal + " -> " + result + "\n";
        }
    }

    /// <summary>
    /// Only the first tint ever applies; later calls return even with a different TintCharacter.
    /// The first check uses Unity's null comparison, which also catches a destroyed component.
    /// </summary>
    public void ApplyTint(TintCharacter p_tc)
    {
        // guard
        if (this == null || this.gameObject == null)
        {
            return;
        }

        // don't add multiples.
        if (this.thisTintCharacter == null)
        {
            this.thisTintCharacter = this.gameObject.AddComponent<TintCharacter>();
        }
        else
        {
            return;
        }

        // initialize
        this.thisTintCharacter.Initialize(p_tc);

    }

    /// <summary>
    /// Updates the effect, then applies its result to the chosen attribute, clamped to the
    /// attribute's range for Health, Speed and Awareness. EvalEffects removes the effect whenever
    /// this returns false, which happens for null and for an effect that is not ready after its
    /// Update. Attributes missing from the switch still return true.
    /// </summary>
    public virtual bool EvalEffect(Effect inEffect)
    {


        if (inEffect == null)
        {
            return false;
        }

        inEffect.Update();

        if (!inEffect.IsReady)
        {
            return false;
        }

        float result = 0.0f;

        switch (inEffect.attribute)
        {
            case EffectAttribute.Health:
                result = inEffect.GetResult(health.Value);

                // if we took damage, flash red
                if (inEffect.amount < 0)
                {
                    // A negative amount counts as damage: the damage tint is applied and a
                    // non-null source is kept in m_lastDamageFromEntity.
                    this.ApplyTint(this.damageTintFlash);
                    if (inEffect.source != null)
                    {
                        this.m_lastDamageFromEntity = inEffect.source;
                    }
                }

                // For example a result of -2 with Min 0 is stored as 0.
                result = Mathf.Clamp(result, health.Min, health.Max);
                DebugLogEffect(inEffect, health.Value);
                health.Value = result;
                break;
            case EffectAttribute.Speed:
                result = inEffect.GetResult(speed.Value);
                result = Mathf.Clamp(result, speed.Min, speed.Max);
                DebugLogEffect(inEffect, speed.Value);
                speed.Value = result;
                break;
            case EffectAttribute.Awareness:
                result = inEffect.GetResult(awareness.Value);
                result = Mathf.Clamp(result, awareness.Min, awareness.Max);
                DebugLogEffect(inEffect, awareness.Value);
                awareness.Value = result;
                break;
            // For max attributes the effect works on OffsetMax. An absolute result is a target
            // maximum stored as its difference from Max: Max 5 with absolute amount 8 stores 3.
            // Otherwise the offset itself moves, so offset 1 plus amount 2 gives 3.
            case EffectAttribute.MaxSpeed:
                result = inEffect.GetResult(speed.OffsetMax);
                DebugLogEffect(inEffect, speed.OffsetMax);
                if (inEffect.absolute)
                {
                    speed.OffsetMax = result - speed.Max;
                }
                else
                {
                    speed.OffsetMax = result;
                }
                break;
            case EffectAttribute.MaxAwareness:
                result = inEffect.GetResult(awareness.OffsetMax);
                DebugLogEffect(inEffect, awareness.OffsetMax);
                if (inEffect.absolute)
                {
                    awareness.OffsetMax = result - awareness.Max;
                }
                else
                {
                    awareness.OffsetMax = result;
                }
                break;

        }

        return true;
    }

    /// <summary>
    /// Returns the first effect with that UID, including a killed one that EvalEffects has not
    /// removed yet; null when none matches.
    /// </summary>
    public Effect GetEffect(string effectName)
    {
        foreach (Effect i in effects)
        {
            if (i.UID == effectName)
            {
                return i;
            }
        }

        return null;
    }

    public bool HasEffect(string effectName)
    {
        foreach (Effect i in effects)
        {
            if (i.UID == effectName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Kills every held effect whose UID matches any given one, whatever its source; EvalEffects
    /// drops them from the list on its next pass.
    /// </summary>
    public void RemoveEffect(List<Effect> inEffects)
    {
        foreach (Effect newEffect in inEffects)
        {
            foreach (Effect i in effects)
            {
                if (newEffect.UID == i.UID)
                {
                    i.Kill();
                }
            }
        }
    }

    /// <summary>
    /// Without a source argument this entity is recorded as the source.
    /// </summary>
    public void AddEffect(List<Effect> newEffects)
    {
        foreach (Effect i in newEffects)
        {
            AddEffect(i, this);
        }
    }

    public void AddEffect(List<Effect> newEffects, Entity source)
    {
        foreach (Effect i in newEffects)
        {
            AddEffect(i, source);
        }
    }

    /// <summary>
    /// Always stores a fresh copy, so the given effect is not shared and the copy's clock starts
    /// now. A unique effect replaces the first entry with the same UID in place, restarting its
    /// timing. Anything else is appended, so non-unique effects stack.
    /// </summary>
    public void AddEffect(Effect newEffect, Entity source)
    {
        Effect ie = new Effect(newEffect);

        ie.source = source;
        NullHelper.Assert(ie.source == null, "[AddEffect] newEffect source is null");

        if (ie.unique)
        {
            for (int count = 0; count < effects.Count; count += 1)
            {
                if (effects[count].UID == ie.UID)
                {
                    effects[count] = ie;
                    return;
                }
            }
        }

        effects.Add(ie);
    }

    /// <summary>
    /// Kills each effect before clearing, so any other list still holding them treats them as dead,
    /// for example when filtered by Effect.Clean.
    /// </summary>
    public void ClearEffects()
    {
        // clear old effects
        if (effects == null || effects.Count == 0)
        {
            return;
        }

        foreach (Effect inEffect in effects)
        {
            inEffect.Kill();
        }

        effects.Clear();
    }

    public void EvalEffects()
    {
        if (effects == null)
        {
            effects = new List<Effect>();
        }

        int dbHandle = 0;
        if (debugEffects && effects.Count != 0)
        {
            dbHandle = debugString.Length;
        }

        // Walks backwards so RemoveAt does not shift entries still to be visited. Killed and null
        // entries are dropped, skipEvaluation entries stay without being updated, and
        // NONE-attribute entries are dropped unevaluated.
        for (int count = effects.Count - 1; count >= 0; count -= 1)
        {
            Effect ie = effects[count];
            if (ie == null || ie.Killed)
            {
                effects.RemoveAt(count);
                continue;
            }

            if (ie.skipEvaluation)
            {
                continue;
            }

            if (ie.attribute == EffectAttribute.NONE)
            {
                effects.RemoveAt(count);
            }
            else if (!EvalEffect(ie))
            {
                effects.RemoveAt(count);
            }
        }

        // The header is added only when this pass logged something; debugString is not cleared
        // here, so entries keep accumulating.
        if (debugEffects && debugString.Length != dbHandle)
        {
            debugString = "[EFFECTS] Evaluating \"" + this.name + "\"\n" + debugString;
        }
    }

    /// <summary>
    /// A negative distance from GetDistance fails the check. The arc is tested only between 0 and
    /// 360 exclusive and compared against its half: with an arc of 90, targets within 45 degrees of
    /// Forward pass.
    /// </summary>
    public bool InAwareness(Entity inEnt)
    {
        float dist;
        float direction;
        GetDistance(inEnt, out dist);

        if (dist < 0 || dist > Awareness.Value)
        {
            return false;
        }

        if (AwarenessArc > 0 && AwarenessArc < 360)
        {
            // only check angle if we have a valid angle and it needs to be checked
            direction = Vector3.Angle(Forward, GetDirection(inEnt));

            if (direction > AwarenessArc * 0.5f)
            {
                // we're outside of the awareness arc
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Needs the awareness lists created in Initialize; killed and destroyed entries are skipped.
    /// </summary>
    public void DrawAware()
    {
        int j = EnemiesInAwareness.Count;
        for (int count = 0; count < j; count += 1)
        {
            Entity other = EnemiesInAwareness[count];
            if (other.IsDestroyed || other.Killed)
            {
                continue;
            }

            GlobalDebug.DrawLine(Position, EnemiesInAwareness[count].Position, Color.red);
        }

        j = FriendsInAwareness.Count;
        for (int count = 0; count < j; count += 1)
        {
            Entity other = FriendsInAwareness[count];
            if (other.IsDestroyed || other.Killed)
            {
                continue;
            }

            GlobalDebug.DrawLine(Position, FriendsInAwareness[count].Position, Color.green);
        }
    }

    /// <summary>
    /// The previous contents of outList go to the manager as the ignore list. outList is always
    /// replaced by a new list, which stays empty when there is no manager.
    /// </summary>
    public void GetEntitiesWithin(float range, float p_awarenessArc, List<System.Type> p_filter, ref List<Entity> outList, int max)
    {
        List<Entity> ignore = null;

        if (outList != null)
        {
            ignore = new List<Entity>(outList);
        }

        outList = new List<Entity>();

        if (BrainsssLevel.EntityManger == null)
        {
            return;
        }
        BrainsssLevel.EntityManger.GetEntitiesWithin(range, p_awarenessArc, 3, ignore, this, p_filter, true, out outList, max);
    }

    public void SetEnemies()
    {
        GetEntitiesWithin(Awareness.Value, AwarenessArc, EnemyTypes, ref m_enemiesInAwareness, BrainsssLevel.AwarenessLimit);
    }

    public void SetFriends()
    {
        GetEntitiesWithin(Awareness.Value, AwarenessArc, FriendTypes, ref m_friendsInAwareness, BrainsssLevel.AwarenessLimit);
    }

    public virtual void EvalAwareness()
    {
        SetEnemies();
        SetFriends();
    }

    /// <summary>
    /// Only the first modifier whose State matches the entered state's name is applied, and its
    /// effects are added with this entity as source.
    /// </summary>
    public virtual void StateEntered(State newState)
    {
        for (int i = 0; i < allStateModifiers.Count; ++i)
        {
            if (allStateModifiers[i].State.Equals(newState.Name))
            {
                AddEffect(allStateModifiers[i].ModEffects);
                return;
            }
        }
    }

    /// <summary>
    /// Removes by UID, so it also kills matching effects that came from other sources.
    /// </summary>
    public virtual void StateExited(State oldState)
    {
        for (int i = 0; i < AllStateModifiers.Count; ++i)
        {
            if (AllStateModifiers[i].State.Equals(oldState.Name))
            {
                RemoveEffect(AllStateModifiers[i].ModEffects);
                return;
            }
        }
    }

    /// <summary>
    /// The instant form snaps to the target rotation and reports done at once.
    /// </summary>
    public bool LookTowards(Vector3 p_pos, bool p_instant)
    {
        if (!p_instant)
        {
            return LookTowards(p_pos);
        }

        Quaternion targ = Quaternion.LookRotation(p_pos - Position, Vector3.up);
        if (targ != Rotation)
        {
            Rotation = targ;
        }
        return true;
    }

    /// <summary>
    /// Turns at most TurnSpeed.Value degrees per second and returns true only once the rotation has
    /// reached the target.
    /// </summary>
    public bool LookTowards(Vector3 p_pos)
    {
        Quaternion targ = Quaternion.LookRotation(p_pos - Position, Vector3.up);

        if (targ != Rotation)
        {
            Quaternion newRot = Quaternion.RotateTowards(Rotation, targ, Time.smoothDeltaTime * TurnSpeed.Value);
            Rotation = newRot;

            return false;
        }

        return true;
    }

    public virtual void SimulationUpdate()
    {
        // rotate flagging

        if (!stopLook)
        {
            // Skipped when the target is the entity's own position, where the look direction would
            // be zero; stopLook turns on once the rotation arrives, and LookAt turns it back off.
            if (lookAtTarget != Position)
            {
                // stop if we looked
                if (LookTowards(lookAtTarget))
                {
                    stopLook = true;
                }
            }
        }

        if (!stopMove)
        {
            // keep moving to position
            // until we reached it

            Vector3 delta = moveToTarget - Position;

            float distance = delta.magnitude;

            float distanceSmooth = 1.0f;

            // smoothing flag
            if (this.m_smoothMove)
            {
                // Smoothing slows the approach: distance 10 gives about 0.97 of full speed,
                // distance 1 gives 0.67, and from about 0.42 down the 0.2 floor applies.
                distanceSmooth = 1.0f - (1.0f / (distance * 3));

                distanceSmooth = Mathf.Max(distanceSmooth, 0.2f);
            }

            // Closer than 0.001 the position snaps to the target; stopMove stays false, so later
            // frames keep snapping until StopMove or an instant MoveTo.
            if (distance >= 0.001f)
            {
                Vector3 deltaPos = delta.normalized * (Time.deltaTime * GetSpeed() * distanceSmooth);
                m_unityCache.Position += deltaPos;
            }
            else
            {
                m_unityCache.Position = moveToTarget;
            }
        }

        RefreshAttributes();

        // Awareness is rescanned at most about three times a second. With awarenessUpdate 10 and
        // offset 0.1, time 10.43 gives 0.33 and waits, while 10.44 gives 0.34 and scans. Both
        // aware and a positive awareness value are required.
        float deltaTime = Time.time - (awarenessUpdate + awarenessUpdateOffset);
        if (aware && awareness.Value > 0 && deltaTime >= 0.33333f)
        {
            EvalAwareness();
            awarenessUpdate = Time.time;
        }
        // Effects run after RefreshAttributes, so healthRO below reflects this frame's effects.
        EvalEffects();

        healthRO = GetHealth();
    }

    public bool m_killMe = false;
    /// <summary>
    /// Returns early while uninitialized, destroyed, killed, on a static GameObject or paused.
    /// Setting m_killMe makes the next such Update call Kill instead of simulating.
    /// </summary>
    public void Update()
    {
        if (!Initialized || IsDestroyed || Killed || gameObject.isStatic)
        {
            return;
        }

        if (BrainsssLevel.Paused)
        {
            return;
        }

        if (m_killMe)
        {
            Kill();
            return;
        }

        SimulationUpdate();

        // A forced state replaces the normal state machine update for that frame.
        if (forcedState.Length > 0)
        {
            stateMachine.ForceState(forcedState);
            forcedState = string.Empty;
        }
        else
        {
            stateMachine.Update();
        }
    }

    /// <summary>
    /// Cached only for static entities; for others each read builds a new box from the transform,
    /// replacing any value given to the setter.
    /// </summary>
    private OBB2D? thisOBB2D = null;
    public OBB2D OBB2D
    {
        get
        {
            if (thisOBB2D == null || !isStatic)
            {
                thisOBB2D = new OBB2D(transform);
            }

            return thisOBB2D.Value;
        }
        set
        {
            thisOBB2D = value;
        }
    }

    public List<EntityType> Types
    {
        get { return types; }
    }

    public bool IsDestroyed
    {
        get { return destroyed; }
    }

    /// <summary>
    /// Marks the entity destroyed and unregisters it, stops its coroutines, stops the particle
    /// systems of added effect objects and destroys its children. The GameObject itself is
    /// destroyed by the next unpaused LateUpdate through FinalizeDestroy.
    /// </summary>
    public void Destroy()
    {
        destroyed = true;
        if(BrainsssLevel.EntityManger != null)
        {
            BrainsssLevel.EntityManger.Remove(this);
        }
        
        UnityCache.UnregisterCache(m_unityCache);

        StopAllCoroutines();
        Transform thisTransform = gameObject.transform;

        foreach (GameObject go in this.m_addedEffects)
        {
            if (go == null)
            {
                continue;
            }
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                ps.Stop();
            }
            Object.Destroy(ps);
        }

        // Enumerating a Transform visits its direct children, and each child's GameObject is
        // destroyed.
        foreach (Transform childTransform in thisTransform)
        {
            if (childTransform == null || childTransform == thisTransform)
            {
                continue;
            }
            Object.Destroy(childTransform.gameObject);
        }
    }
    private void FinalizeDestroy()
    {
        Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// While paused the final destroy waits, because the pause check comes first.
    /// </summary>
    public virtual void LateUpdate()
    {

        if (BrainsssLevel.Paused)
        {
            return;
        }

        if (!Initialized)
        {
            return;
        }

        if (IsDestroyed)
        {
            FinalizeDestroy();
            return;
        }
    }

    /// <summary>
    /// Time of the last awareness scan; together with awarenessUpdateOffset it decides when
    /// SimulationUpdate scans next.
    /// </summary>
    public float awarenessUpdate = 0.0f;
    public float awarenessUpdateOffset = 0.0f;

    public virtual void StartStateMachine()
    {
        stateMachine = new StateMachine(gameObject);
    }

    public bool m_dontAnimPose = false;

    public virtual bool DoAttack()
    {
        return false;
    }

    public Entity m_lastDamageFromEntity = null;

    public bool debugAwareness;
    private GameObject awarenessVisualDebug;

    /// <summary>
    /// These read through the cache built in Initialize; only the Position getter copes with a
    /// missing cache, returning Vector3.zero.
    /// </summary>
    public Vector3 Forward
    {
        get { return m_unityCache.Forward; }
    }

    public Vector3 Right
    {
        get { return m_unityCache.Right; }
    }

    public Vector3 Left
    {
        get { return Right * -1; }
    }

    public Vector3 Position
    {
        get
        {
            if (m_unityCache == null)
            {
                return Vector3.zero;
            }
            return m_unityCache.Position;
        }
        set { m_unityCache.Position = value; }
    }

    public Quaternion Rotation
    {
        get { return m_unityCache.Rotation; }
        set { m_unityCache.Rotation = value; }
    }

    private Vector3 lookAtTarget;
    private Vector3 moveToTarget;

    /// <summary>
    /// Both start false, so until StopMove or StopLook the update keeps checking its targets, which
    /// Initialize sets to the starting position.
    /// </summary>
    private bool stopLook;
    private bool stopMove;

    public void LookAt(Vector3 target)
    {
        stopLook = false;
        lookAtTarget = target;
    }
    public void StopMove()
    {
        stopMove = true;
        moveToTarget = Position;
    }
    public void StopLook()
    {
        stopLook = true;
        lookAtTarget = Position;
    }
    public void MoveTo(Vector3 target)
    {
        MoveTo(target, false);
    }

    private bool m_animPaused = false;
    private List<float> m_animSpeeds;

    public bool m_smoothMove;
    /// <summary>
    /// An instant move teleports and stops further movement; otherwise SimulationUpdate moves
    /// toward the target at GetSpeed units per second, scaled by smoothing when m_smoothMove is
    /// set.
    /// </summary>
    public void MoveTo(Vector3 target, bool instant)
    {
        if (instant)
        {
            this.Position = target;
            moveToTarget = target;
            stopMove = true;
            return;
        }

        stopMove = false;
        moveToTarget = target;
    }

    public void GetDistance(IUnityCache otherObj, out float result)
    {
        m_unityCache.GetDistance(otherObj, out result);
    }

    /// <summary>
    /// Unit vector from this entity toward the other; Vector3.Normalize returns zero when the two
    /// positions coincide.
    /// </summary>
    public Vector3 GetDirection(Entity otherObj)
    {
        return Vector3.Normalize(otherObj.Position - Position);
    }
}
