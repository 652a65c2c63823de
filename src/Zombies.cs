/*
 * Defines the zombie character and two scene helpers built on zombie selection. Zombie extends
 * Character: Initialize sets its entity type, its enemy list and the effect prefabs shared by all
 * zombies, SimulationUpdate runs CheckRage and CheckStun each tick to rescale stats and attach or
 * remove particle effects, and EvalTargets filters aware enemies by distance. Kill and Convert
 * both end the zombie through base.Kill, and Convert then starts the HumanConversion coroutine,
 * which spawns a human in its place and destroys the zombie. ZombieSelectionLink switches scene
 * objects each frame from the selection state of linked zombies, and ZombieTrigger selects,
 * unlocks or frees zombies when DoTrigger is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////

public class Zombie : Character
{
    // Structure...
    public bool                         m_heroSlot;
    public GameObject                   m_meleeSwipeEffect;

    // Rage...
    private float                       m_healthMax;
    private float                       m_speedMax;

    // Human conversion...
    public GameObject                   humanVersion;
    public GameObject                   m_humanConvertOverride;
    private static string               zombieBiteName;

    // Dynamic data...
    public bool							m_isRaging;

    // Visual FX...
    private static GameObject           s_conversionEffectPrefab;
    private static GameObject           s_rageBoilEffectPrefab;
    /// <summary>
    /// Per-zombie effect instances; a null reference means no effect is showing, which CheckStun
    /// and SpawnRageEffect test before spawning another.
    /// </summary>
    private GameObject                  m_rageBoilEffect;
    private GameObject                  m_stunEffect;

    //////////////////////////////////////////////////////////////////////

    public static string ZombieBiteName
    {
        get { return "e_z_bite_MR"; }
    }

    //////////////////////////////////////////////////////////////////////

    IEnumerator HumanConversion()
    {
        // The PushMesh, if present, gets one second to play the rise before the human replaces the
        // zombie; without one the swap happens in the same frame.
        PushMesh pushMesh = GetComponent<PushMesh>();
        AudioSource audioSource = GetComponent<AudioSource>();

        if (audioSource != null)
        {
            audioSource.enabled = true;
        }

        // Rise out of the ground visuals...
        if (pushMesh != null)
        {
            pushMesh.enabled = true;
            yield return new WaitForSeconds(1.0f);
        }

        // Remove the zombie, spawn a new human...
        GameObject newHumanGO = BrainsssLevel.InstantiateCharacter(humanVersion, Position, Rotation);
        CharacterVariations thisCV = gameObject.GetComponent<CharacterVariations>();
        CharacterVariations newCV = newHumanGO.GetComponent<CharacterVariations>();
        // Copying variationIndex gives the human the same appearance variant as the zombie.
        newCV.variationIndex = thisCV.variationIndex;

        Human newHuman = newHumanGO.GetComponent<Human>();
        // The new human joins the level's entity manager here, as the zombie's replacement.
        BrainsssLevel.EntityManger.Add(newHuman);
        
        // Spawn conversion effect...
        GameObject conversionEffect = SpawnConversionEffect();

        if (conversionEffect != null)
        {
            // Parenting to the human and listing it in the human's m_addedEffects ties the effect
            // to the new character rather than to the zombie about to be destroyed.
            conversionEffect.transform.parent = newHuman.gameObject.transform;
            newHuman.m_addedEffects.Add(conversionEffect);
            ParticleSystem psFX = conversionEffect.GetComponent<ParticleSystem>();

            // Play is called only after waiting to the end of the frame, and the effect is
            // scheduled for removal two seconds later.
            yield return new WaitForEndOfFrame();
            psFX.Play(true);
            StartCoroutine(DestroyParticleSystemAfterTime(conversionEffect, 2.0f));
        }

        // Destroy comes last, so the zombie is removed only once its replacement exists.
        Destroy();
    }

	public GameObject SpawnConversionEffect()
	{
		// Returns null when no prefab was loaded, so callers must null-check the result.
		if (s_conversionEffectPrefab == null)
		{ return null; }

		// The effect is placed at the zombie's position but keeps the prefab's own rotation.
		return (GameObject)Instantiate(s_conversionEffectPrefab, Position, s_conversionEffectPrefab.transform.rotation);
	}

    //////////////////////////////////////////////////////////////////////      

    public override void Revert()
	{
		base.Revert();
	}

    //////////////////////////////////////////////////////////////////////

    public override void Initialize()
    {
        // Repeated calls return early, so setup and the EnemyTypes list are built once per zombie.
        if (Initialized)
        {
            return;
        }

        base.Initialize();

        AddType(EntityType.Zombie);

        EnemyTypes = new List<System.Type>();
        EnemyTypes.Add(typeof(Human));
        EnemyTypes.Add(typeof(HumanStructure));

        if (m_meleeSwipeEffect != null)
        {
            m_meleeSwipeEffect.SetActiveRecursively(false);
        }

        if (s_conversionEffectPrefab == null)
        {
            s_conversionEffectPrefab = PrefabLoader.InstanceGameObject("Prefabs/Effects/humanConvert");
        }

        if (s_rageBoilEffectPrefab == null)
        {
            s_rageBoilEffectPrefab = PrefabLoader.InstanceGameObject("Prefabs/Effects/RageBoil");
        }

        Initialized = true;
    }

    //////////////////////////////////////////////////////////////////////

    public override void Convert()
    {
        if (Killed)
        { return; }

        // Convert calls base.Kill rather than Kill, so a converted zombie skips the rage check,
        // the killed event and the death sound; with no entity manager it stops after this, and no
        // conversion starts.
        base.Kill();

        if (BrainsssLevel.EntityManger == null)
        {
            return;
        }

        BrainsssApplication.Event_ZombieConverted(this);

        StartCoroutine(HumanConversion());
        StartCoroutine(DestoryAfterAnimation(5.0f));
    }

    //////////////////////////////////////////////////////////////////////

    public override void Kill()
    {
        if (Killed)
        { return; }

        base.Kill();

        // CheckRage runs after base.Kill so that, once Killed is set, it takes its first branch
        // and stops the rage boil effect instead of rescaling stats.
        CheckRage();

        // An escaped zombie still dies but raises no killed event.
        if (!m_escaped) BrainsssApplication.Event_ZombieKilled(this);
        BrainsssApplication.PlayAudioClipPicker("ZombieDeath", m_voiceBox);
        StartCoroutine(DestoryAfterAnimation(5.0f));
    }

    //////////////////////////////////////////////////////////////////////

    private IEnumerator SpawnRageEffect()
    {
        if (m_rageBoilEffect == null && s_rageBoilEffectPrefab != null)
        {
            m_rageBoilEffect = (GameObject)Instantiate(s_rageBoilEffectPrefab);
            // The prefab's own position acts as an offset from the zombie: a prefab at (0, 2, 0)
            // on a zombie at (5, 0, 5) lands at (5, 2, 5).
            m_rageBoilEffect.transform.position = Position + m_rageBoilEffect.transform.position;
            m_rageBoilEffect.transform.parent = transform;
            m_addedEffects.Add(m_rageBoilEffect);
            ParticleSystem psFX = m_rageBoilEffect.GetComponent<ParticleSystem>();

            yield return new WaitForEndOfFrame();
            psFX.Play(true);
        }
    }

    //////////////////////////////////////////////////////////////////////

    private void StopRageEffect()
    {
        // Only a raging zombie's effect is stopped: emission is switched off so particles fade,
        // the object is destroyed two seconds later, and the reference is cleared so a new effect
        // can be spawned.
        if (m_isRaging && m_rageBoilEffect != null)
        {
            m_rageBoilEffect.GetComponent<ParticleSystem>().enableEmission = false;
            StartCoroutine(DestroyParticleSystemAfterTime(m_rageBoilEffect, 2.0f));
            m_rageBoilEffect = null;            
        }
    }

    private void CheckRage()
    {
        if (Killed)
        {
            StopRageEffect();
            return;
        }

        // Entering rage scales both maximum and current values. Example: Health.Max 100, Value 40
        // and RageHealthScale 2 give a max of 200 and a value of 80.
        if (BrainsssGlobals.RageActive && !m_isRaging)
        {
            m_healthMax = Health.Max;
            m_speedMax = Speed.Max;
            // Current values are read before the setters run and written back after them, so the
            // final values come from these readings whatever SetMaxHealth and SetMaxSpeed do.
            float healthValue = Health.Value, speedValue = Speed.Value;

            SetMaxHealth(Health.Max * BrainsssApplication.RageHealthScale);
            SetMaxSpeed(Speed.Max * BrainsssApplication.RageSpeedScale);

            Health.Value = healthValue * BrainsssApplication.RageHealthScale;
            Speed.Value = speedValue * BrainsssApplication.RageSpeedScale;

            StartCoroutine(SpawnRageEffect());

            m_isRaging = true;
        }
        else if (!BrainsssGlobals.RageActive && m_isRaging)
        {
            StopRageEffect();

            // Leaving rage restores the saved maxima but leaves current values unscaled, so a
            // zombie at 80 of 200 health returns to a max of 100 with its value set back to 80.
            float healthValue = Health.Value, speedValue = Speed.Value;
            SetMaxHealth(m_healthMax);
            SetMaxSpeed(m_speedMax);
            Health.Value = healthValue;
            Speed.Value = speedValue;

            m_isRaging = false;
        }
    }

    //////////////////////////////////////////////////////////////////////

    private void CheckStun() 
    {
        if (Killed)
        {
            StopStunEffect();
            return;
        }

        // The stun effect follows InStunState: it is spawned when the zombie is stunned and shows
        // none, and stopped when the zombie is no longer stunned.
        if (InStunState && m_stunEffect == null)
        { StartCoroutine(SpawnStunEffect()); }
        else if (!InStunState && m_stunEffect != null) 
        { StopStunEffect(); }
    }

    private IEnumerator SpawnStunEffect() 
    {
        if(m_stunEffect == null)
        {
            // Unlike the rage effect, the stun effect is loaded through PrefabLoader on every
            // spawn rather than from a static prefab.
            m_stunEffect = PrefabLoader.InstanceGameObject("Prefabs/Effects/StunZs");
            m_stunEffect.transform.position = Position + m_stunEffect.transform.position;
            m_stunEffect.transform.parent = transform;
            m_addedEffects.Add(m_stunEffect);
            ParticleSystem psFX = m_stunEffect.GetComponent<ParticleSystem>();

            yield return new WaitForEndOfFrame();
            psFX.Play(true);
        }
    }
    private void StopStunEffect() 
    {
        if (m_stunEffect != null)
        {
            m_stunEffect.GetComponent<ParticleSystem>().enableEmission = false;
            StartCoroutine(DestroyParticleSystemAfterTime(m_stunEffect, 2.0f));
            m_stunEffect = null;
        }
    }

    //////////////////////////////////////////////////////////////////////

    public override void SimulationUpdate()
    {
        // Rage and stun are checked before the base update runs.
        CheckRage();
        CheckStun();

        base.SimulationUpdate();
    }

    //////////////////////////////////////////////////////////////////////

    public override void EvalTargets()
    {
        // AttackTargets is rebuilt on every call, so it holds only enemies from the current
        // awareness list.
        AttackTargets.Clear();

        for (int i = 0; i < EnemiesInAwareness.Count; i++)
        {
            if (EnemiesInAwareness[i] == null ||
                EnemiesInAwareness[i].Killed)
            {
                continue;
            }

            float distance;
            GetDistance(EnemiesInAwareness[i], out distance);

            // The range is inclusive at both ends: with MinAttackDistance 1 and MaxAttackDistance
            // 3, distances 1, 2 and 3 are kept while 0.5 and 3.1 are skipped.
            if (distance > MaxAttackDistance)
            {
                continue;
            }

            if (distance < MinAttackDistance)
            {
                continue;
            }

            AttackTargets.Add(EnemiesInAwareness[i]);
        }
    }
}

//////////////////////////////////////////////////////////////////////

public class ZombieSelectionLink : MonoBehaviour
{
    public List<Zombie> m_linkedZombies;

    public List<GameObject> m_activate;
    public List<GameObject> m_deactivate;

    public bool m_recursive;

    /// <summary>
    /// When true, every non-null linked zombie must be selected; when false, one selected zombie is
    /// enough.
    /// </summary>
    public bool m_allNeeded = true;

    //////////////////////////////////////////////////////////////////////

    private void DoIt()
    {
        // Activation runs before deactivation, so an object listed in both ends up inactive.
        if (m_activate != null && m_activate.Count > 0)
        {
            foreach (GameObject obj in m_activate)
            {
                if (obj == null)
                {
                    continue;
                }
                else if (m_recursive)
                {
                    obj.SetActiveRecursively(true);
                }
                else
                {
                    obj.active = true;
                }
            }
        }

        if (m_deactivate != null && m_deactivate.Count > 0)
        {
            foreach (GameObject obj in m_deactivate)
            {
                if (obj == null)
                {
                    continue;
                }
                else if (m_recursive)
                {
                    obj.SetActiveRecursively(false);
                }
                else
                {
                    obj.active = false;
                }
            }
        }
    }

    //////////////////////////////////////////////////////////////////////

    private void Update()
    {
        // Null entries count as neither selected nor unselected, so an empty or all-null list
        // leaves allSelected true, and with m_allNeeded set DoIt runs.
        bool allSelected = true;
        bool anySelected = false;

        for (int i = m_linkedZombies.Count - 1; i >= 0; i--)
        {
            if (m_linkedZombies[i] == null)
            {
                continue;
            }
            else
            {
                if (!m_linkedZombies[i].ShowSelection)
                {
                    allSelected = false;
                }
                else
                {
                    anySelected = true;
                }
            }
        }

        // DoIt runs on every frame the condition holds, not once, so the listed objects are forced
        // active or inactive for as long as the selection lasts.
        if (m_allNeeded && allSelected)
        {
            DoIt();
        }
        else if (!m_allNeeded && anySelected)
        {
            DoIt();
        }

    }
}

//////////////////////////////////////////////////////////////////////

public class ZombieTrigger : MonoBehaviour
{
    public List<Zombie> m_targets;

    public bool m_select;
    public bool m_selectable;
    public bool m_enableWander;

    //////////////////////////////////////////////////////////////////////

    public void DoTrigger()
    {
        if (m_targets == null || m_targets.Count == 0)
        { return; }

        foreach (Zombie target in m_targets)
        {
            if (m_selectable)
            {
                // m_selectable and m_enableWander only clear the zombie's flags; when false they
                // leave the current values as they are.
                target.m_unselectable = false;
            }

            // A zombie already selected is not added twice.
            if (m_select && !target.ShowSelection)
            {
                BrainsssLevel.InterfaceManager.AddSelection(target);
                target.SetSelection(true);
            }

            if (m_enableWander)
            {
                target.m_stopWander = false;
            }
        }
    }
}
