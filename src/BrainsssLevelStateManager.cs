/*
 * Decides when a level ends in success or failure and keeps the on-screen level timer text
 * current. Each Update first refreshes the timer: it finds the GUI texts by registered name on
 * first use, and while the game is paused it runs a coroutine that flashes the text. Then, while
 * IsEvaluating holds and the game is not paused, Update checks the end rules in a fixed order and
 * triggers only the first one that holds. The rules read escape counts and entity sets from
 * BrainsssLevel.EntityManger and the clock from BrainsssLevel.GameTime. Initialize copies one
 * instance's settings into another, sharing its lists and GUI objects.
 */
using UnityEngine;

using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("Brainsss/Level State Manager")]
public class BrainsssLevelStateManager : LevelStateManager
{
    //Time at which the level fails
    public float m_failureTimer = 0;
    /// <summary>
    /// Failure fires as soon as any entry is null or killed (see AllAlive); Start turns an empty
    /// list into null so the rule is skipped.
    /// </summary>
    public List<Entity> m_failureMustLiveEntities;

    //Time at which the level succeds
    public float m_successTimer = 0;
    public float m_casualSuccessTimerScale = 1; //in casual mode the success timer is scaled by this value
    public bool m_successKillAllHumans = false;
    public List<Entity> m_successMustKillEntities;

    //Human Specific "game states"
    public int m_failureMaxHumanEscaped = -1;
    /// <summary>
    /// A negative value turns this off; it drives the optional early success below and also settles
    /// the outcome once no zombies remain.
    /// </summary>
    public int m_successMinZombiesEscaped = -1;
    public bool m_triggerSuccessOnMinZombiesEscaped = false;
    public bool m_killAllHumans = false;
    public bool m_killAllZombies = false;
    GUITexture m_escape_icon;

    public bool m_showCountDown = false;
    public GUIText m_levelTimerText;

    public float m_flashTimerOnTime  = 0.6f;
    public float m_flashTimerOffTime = 0.4f;
    bool m_timerFlashing = false;

    private float m_completeTime = -1;  //-1 == not complete, anything else = completion time

    public Color m_baseTimerColor = Color.white;

    /// <summary>
    /// Game time at which the flee characters are sent running; zero or less turns it off, and
    /// Update sets it back to -1 after firing so the flee happens only once.
    /// </summary>
    public float m_humanFleeTriggerTimer = -1;
    public List<Character> m_fleeCharacters;
    public Vector3 m_fleePosition;

    /// <summary>
    /// In casual mode a 120 second timer with a scale of 1.5 becomes 180 seconds.
    /// </summary>
    public float GetSuccessTimer()
    {
        if(BrainsssGlobals.CasualMode)
        {
            return m_successTimer * m_casualSuccessTimerScale;
        }
        return m_successTimer;
    }

    /// <summary>
    /// For 125.7 seconds, seconds is 5 and minutes is 2, giving "02:05"; from 5940 seconds on,
    /// minutes is capped at 99 and the text becomes "TOO LONG!".
    /// </summary>
    public static string TimeToString(float p_time)
    {
        int seconds = Mathf.FloorToInt(p_time % 60);
        int minutes = Mathf.Min(99, Mathf.FloorToInt(p_time / 60.0f));
        if(minutes == 99)
        {
            seconds = 99;
        }

        string ret = string.Format("{0, 2:00}", minutes) + ":" + string.Format("{0, 2:00}", seconds);
        if(minutes == 99)
        {
            ret = "TOO LONG!";
        }

        return ret;
    }

    /// <summary>
    /// The first toggle goes to false and shows the real text for the on time, then the placeholder
    /// for the off time, and so on until unpaused; the captured text is then restored, and
    /// m_timerFlashing stops UpdateTimers from starting a second copy.
    /// </summary>
    System.Collections.IEnumerator FlashTimer()
    {
        if(m_levelTimerText != null)
        {
            m_timerFlashing = true;

            string baseValue = m_levelTimerText.text;
            string newValue = "--:--";
            // Tower defense levels show a two-digit escape count, so the placeholder has two
            // dashes to match.
            bool doEscape = BrainsssGlobals.CurrentLevel.Type == LevelType.TowerDefense;
            if(doEscape)
            {
                newValue = "--";
            }

            bool curToggle = true;
            while(BrainsssLevel.Paused)
            {
                curToggle = !curToggle;
                m_levelTimerText.text = (curToggle ? newValue : baseValue);

                yield return new WaitForSeconds(curToggle ? m_flashTimerOffTime : m_flashTimerOnTime);
            }

            m_levelTimerText.text = baseValue;
            m_timerFlashing = false;
        }
    }

    /// <summary>
    /// Replaces the flee list with every living Human in the scene, skipping null and killed ones.
    /// </summary>
    [ContextMenu("Collect All Humans for Flee Timer")]
    void CollectAllHumansForFleeTimer()
    {
        List<Human> characters = GameObjectHelper.FindSceneObjectsOfType<Human>();

        m_fleeCharacters = new List<Character>();

        foreach(Human each in characters)
        {
            if(each == null || each.Killed) { continue; }

            m_fleeCharacters.Add(each);
        }
    }

    /// <summary>
    /// Replaces the must-kill list with every living Human in the scene, skipping null and killed
    /// ones.
    /// </summary>
    [ContextMenu("Collect All Humans for Success Must Kill")]
    void CollectAllHumansForSuccessMustKill()
    {
        List<Human> characters = GameObjectHelper.FindSceneObjectsOfType<Human>();
        
        m_successMustKillEntities = new List<Entity>();

        foreach(Human each in characters)
        {
            if(each == null || each.Killed) { continue; }

            m_successMustKillEntities.Add(each);
        }
    }

    /// <summary>
    /// Without a registered timer text nothing is enabled and UpdateTimers retries next frame;
    /// tower defense levels show the escape text in its place, plus the escape icon.
    /// </summary>
    void SetupTimerTexts()
    {
        m_levelTimerText = ObjectRegister.GetComponent<GUIText>("LevelTimerGUIText");
        GUIText escape_text = ObjectRegister.GetComponent<GUIText>("LevelEscapeGUIText");

        if(m_levelTimerText == null) { return; }

        if (BrainsssGlobals.CurrentLevel.Type == LevelType.TowerDefense)
        {
            m_levelTimerText = escape_text;
            if (m_escape_icon == null)
            {
                m_escape_icon = ObjectRegister.GetComponent<GUITexture>("LevelTimerEscapeGUITexture");

                if (m_escape_icon != null)
                {
                    m_escape_icon.enabled = true;
                }
            }
        }
        m_levelTimerText.enabled = true;
    }

    /// <summary>
    /// The frame that performs setup returns early, so the text first updates on the next frame.
    /// </summary>
    void UpdateTimers()
    {
        if(m_levelTimerText == null)
        {
            SetupTimerTexts();
            return;
        }

        if(BrainsssLevel.Paused)
        {
            if(!m_timerFlashing)
            {
                StartCoroutine(FlashTimer());
            }
        }
        else if(m_levelTimerText != null && m_levelTimerText.enabled)
        {
            if (BrainsssGlobals.CurrentLevel.Type == LevelType.TowerDefense)
			{
				// The escaped-human count is zero padded to two digits, so 7 shows as "07".
				m_levelTimerText.text = string.Format ("{0, 2:00}", BrainsssLevel.EntityManger.m_escapedHumansCount);
			}
			else if (!m_showCountDown)
			{
				m_levelTimerText.text = TimeToString(BrainsssLevel.GameTime);
			}
			else
			{
				// The countdown targets the failure timer, clamped at zero; with no failure timer
				// but a success timer it counts toward success instead, so a 90 second success
				// timer at game time 30 shows "01:00".
				float timer = Mathf.Max(0, m_failureTimer - BrainsssLevel.GameTime);
				if(m_failureTimer == 0 && GetSuccessTimer() > 0)
				{
					timer = Mathf.Max(0, GetSuccessTimer() - BrainsssLevel.GameTime);
				}
				
				m_levelTimerText.text = TimeToString(timer);
			}
        }
    }

    /// <summary>
    /// Null entries count as not alive; an empty list returns true.
    /// </summary>
    public static bool AllAlive(List<Entity> in_entities)
    {
        for(int i = 0; i < in_entities.Count; i++)
        {
            if(in_entities[i] == null || in_entities[i].Killed)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Null entries count as dead; an empty list returns true, which is why Update checks Count
    /// first.
    /// </summary>
    public static bool AllDead(List<Entity> in_entities)
    {
        for(int i = 0; i < in_entities.Count; i++)
        {
            if( in_entities[i] != null && !in_entities[i].Killed )
            {
                return false;
            }
        }

        return true;
    }

    public float CompleteTime
    {
        get { return m_completeTime; }
    }

    public override void TriggerSuccess(LevelStateResult result)
    {
        // The completion time is stored before the base and level notifications run; a failure
        // leaves it at -1.
        m_completeTime = BrainsssLevel.GameTime;

        base.TriggerSuccess(result);
        BrainsssLevel.LevelSuccess(this);
    }

    public override void TriggerFailure(LevelStateResult result)
    {
        base.TriggerFailure(result);
        BrainsssLevel.LevelFailure(this);
    }

    public override void Start()
    {
        // Empty lists become null so Update skips these rules entirely.
        if(m_successMustKillEntities != null && m_successMustKillEntities.Count == 0) { m_successMustKillEntities = null; }
        if(m_failureMustLiveEntities != null && m_failureMustLiveEntities.Count == 0) { m_failureMustLiveEntities = null; }
    }

    /// <summary>
    /// Lists and GUI objects are assigned by reference, so both managers share them; the completion
    /// time is reset so the copy starts incomplete.
    /// </summary>
    public void Initialize(BrainsssLevelStateManager p_source)
    {
        m_failureTimer = p_source.m_failureTimer;
        m_failureMustLiveEntities = p_source.m_failureMustLiveEntities;

        m_successTimer = p_source.m_successTimer;
        m_casualSuccessTimerScale = p_source.m_casualSuccessTimerScale;
        m_successKillAllHumans = p_source.m_successKillAllHumans;
        m_successMustKillEntities = p_source.m_successMustKillEntities;

        m_failureMaxHumanEscaped = p_source.m_failureMaxHumanEscaped;
        m_successMinZombiesEscaped = p_source.m_successMinZombiesEscaped;
        m_triggerSuccessOnMinZombiesEscaped = p_source.m_triggerSuccessOnMinZombiesEscaped;
        m_killAllHumans = p_source.m_killAllHumans;
        m_killAllZombies = p_source.m_killAllZombies;

        m_flashTimerOnTime = p_source.m_flashTimerOnTime;
        m_flashTimerOffTime = p_source.m_flashTimerOffTime;

        m_completeTime = -1;

        m_escape_icon = p_source.m_escape_icon;
        m_baseTimerColor = p_source.m_baseTimerColor;

        m_showCountDown = p_source.m_showCountDown;

        m_levelTimerText = p_source.m_levelTimerText;

        m_humanFleeTriggerTimer = p_source.m_humanFleeTriggerTimer;
        m_fleeCharacters = p_source.m_fleeCharacters;
        m_fleePosition = p_source.m_fleePosition;
    }

    public void EditorUpdate()
    {
    }

    /// <summary>
    /// The checks run in a fixed order and each trigger returns, so when two rules hold on the same
    /// frame the earlier one wins.
    /// </summary>
    void Update()
    {
        UpdateTimers();
        
        if(IsEvaluating && !BrainsssLevel.Paused)
        {
            if(BrainsssLevel.EntityManger == null) { return; }

            List<Entity> zombies = BrainsssLevel.EntityManger.GetEntitySet(typeof(Zombie));
            // A missing entity set is treated as empty so the counts below work.
            if(zombies == null) { zombies = new List<Entity>(); }
            List<Entity> humans = BrainsssLevel.EntityManger.GetEntitySet(typeof(Human));
            if(humans == null) { humans = new List<Entity>(); }

            if(m_failureMaxHumanEscaped >= 0 && BrainsssLevel.EntityManger.m_escapedHumansCount >= m_failureMaxHumanEscaped)
            {
                TriggerFailure(BrainsssLevelStateResult.FailureMaxHumansEscaped);
                return;
            }
            
            if(m_triggerSuccessOnMinZombiesEscaped && m_successMinZombiesEscaped >= 0 && BrainsssLevel.EntityManger.m_escapedZombiesCount >= m_successMinZombiesEscaped)
            {
                TriggerSuccess(BrainsssLevelStateResult.SuccessMinZombiesEscaped);
                return;
            }

			int zombieCount = 0;
			// Only selectable zombies count toward keeping the level alive; each entity in the
			// zombie set is cast to Zombie here.
			foreach(Zombie eachZombie in zombies)
			{
				if(!eachZombie.m_unselectable)
				{
					zombieCount++;
				}
			}

            // With every zombie gone, the escape rule decides before zombie loss does.
            if(zombies.Count == 0 && m_successMinZombiesEscaped >= 0)
            {
                // With no zombies left, escapes decide the result: reaching the minimum succeeds
                // and falling short fails.
                if(BrainsssLevel.EntityManger.m_escapedZombiesCount >= m_successMinZombiesEscaped)
                {
                    TriggerSuccess(BrainsssLevelStateResult.SuccessMinZombiesEscaped);
                    return;
                }
                else
                {
                    TriggerFailure(BrainsssLevelStateResult.FailureMinZombiesEscaped);
                    return;
                }
            }
            else if(zombieCount == 0)
            {
                // Zombies remain but all are unselectable, so the player has nothing left to
                // control.
                TriggerFailure(BrainsssLevelStateResult.FailureZombiesDead);
                return;
            }

            if(m_humanFleeTriggerTimer > 0 && BrainsssLevel.GameTime >= m_humanFleeTriggerTimer &&
                m_fleeCharacters != null && m_fleeCharacters.Count > 0)
            {
                StartCoroutine(DoFleeTrigger());

                m_humanFleeTriggerTimer = -1;
            }

            if(m_successKillAllHumans && humans.Count == 0)
            {
                TriggerSuccess(BrainsssLevelStateResult.SuccessKilledAll);
                return;
            }
            
            // The failure timer is checked before the success timer, so if both expire on the same
            // frame the level fails.
            if(m_failureTimer > 0 && BrainsssLevel.GameTime >= m_failureTimer)
            {
                TriggerFailure(BrainsssLevelStateResult.FailureTimer);
                return;
            }

            if(GetSuccessTimer() > 0 && BrainsssLevel.GameTime >= GetSuccessTimer())
            {
                TriggerSuccess(BrainsssLevelStateResult.SuccessTimer);
                return;
            }

            // Runs only for a non-empty list, and fails as soon as any listed entity is dead or
            // gone.
            if(m_failureMustLiveEntities != null && m_failureMustLiveEntities.Count > 0 && !AllAlive(m_failureMustLiveEntities))
            {
                TriggerFailure(BrainsssLevelStateResult.FailureMustLive);
                return;
            }

            if(m_successMustKillEntities != null && m_successMustKillEntities.Count > 0 && AllDead(m_successMustKillEntities))
            {
                TriggerSuccess(BrainsssLevelStateResult.SuccessMustKill);
                return;
            }
        }
    }

    System.Collections.IEnumerator DoFleeTrigger()
    {
        // One nearest nav node is computed for the flee position and shared by every flee
        // character.
        NavNode fleeTarget = NavManager.ClosestNode(m_fleePosition, true);
        // The coroutine iterates a copy, so changes to the field during the waits do not affect
        // this loop.
        List<Character> fleeChars = new List<Character>(m_fleeCharacters);

        foreach(Character eachFleeChar in fleeChars)
        {
            if(eachFleeChar == null) { continue; }

            eachFleeChar.m_fleeTargetOverride = fleeTarget;
            eachFleeChar.forcedState = "fleeing";

            eachFleeChar.Flee.OffsetMin += 100000;
            // Each character starts fleeing 0.05 seconds after the previous one, so ten characters
            // are all running after about half a second.
            yield return new WaitForSeconds(0.05f);
        }
    }
}
