/*
 * Implements the human character: Initialize makes zombies enemies (and other humans too when
 * m_attackAllCharacters is set) and loads one conversion effect prefab shared by all humans. Kill
 * is a plain death, while Convert marks the human killed and starts the ZombieConversion
 * coroutine. That coroutine spawns a zombie in the human's place, copying the look, groups,
 * selection and path state of the zombie that bit it, then destroys the human. EvalTargets
 * rebuilds the attack list from aware enemies inside a distance band.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 人間自身の Behaviour。
/// エンティティ操作は Entity クラスから行う
/// </summary>
public class Human : Character
{
    /// <summary>Zombie version to instantiate when converted to zombie</summary>
    public GameObject zombieVersion;

    /// <summary>
    /// 人が感染した際に表示するエフェクトのプレハブ
    /// </summary>
    private static GameObject s_conversionEffectPrefab = null;

    public static string HumanCureName
    {
        get { return "e_mH_cure_MR"; }
    }

    /// <summary>
    /// 人間の Transform を削除、ゾンビを生成する
    /// （感染させられた際）
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator ZombieConversion()
    {
        //ゾンビに感染したので，BBCの落下判定を行う
        bool shouldDrop = BrainsssGlobals.QueryDrop();
        // The coin is emitted at the human's current position, before the human is replaced.
        if (shouldDrop)
        {
            StartCoroutine(BrainsssBucksCoin.Emit(BrainsssBucksValue, Position));
        }

        //感染前の情報を保存しておく
        bool addToSelection = false;
        bool inPathState = false;
        Vector3 pathEnd = Vector3.zero;
        GameObject newZombieSource = zombieVersion;

        // This time is saved before any yield so it can be compared later, to tell whether the
        // player started a new selection during the wait.
        float lastSelectionStarted = BrainsssLevel.LastSelectionStarted;
        List<int> zombieGroups = new List<int>();

        // The biting zombie is read from the bite effect's source, and the explicit cast throws if
        // that source is an Entity of another type.
        Entity zombieSource = GetEffect(Zombie.ZombieBiteName).source;
        Zombie zombObj = null;
        if(zombieSource != null) zombObj = (Zombie)zombieSource;
        if (zombObj != null && zombObj.InPathState)
        {
            inPathState = true;
            pathEnd = zombObj.m_newPathEnd;
        }

        if (zombObj != null)
        {
            addToSelection = zombObj.ShowSelection;
            zombieGroups = BrainsssLevel.GroupsGet(zombObj);

            // A biter can supply its own prefab, so the new zombie may differ from this human's
            // default zombieVersion.
            if (zombObj.m_humanConvertOverride != null)
            {
                newZombieSource = zombObj.m_humanConvertOverride;
            }
        }

        //Push mesh (if they have a PushMesh behaviour)
        PushMesh pushMesh = this.GetComponent<PushMesh>();
        AudioSource audioSource = this.GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.enabled = true;
        }
        // Only humans with a PushMesh wait one second before the zombie spawns; without one, the
        // spawn happens in the same frame.
        if (pushMesh != null)
        {
            pushMesh.enabled = true;
            yield return new WaitForSeconds(1f);
        }

        //ゾンビを生成する
        GameObject newZombieGO =
            BrainsssLevel.InstantiateCharacter(newZombieSource,
            Position,
            Rotation);
        CharacterVariations thisCV = this.gameObject.GetComponent<CharacterVariations>();
        CharacterVariations newCV = newZombieGO.GetComponent<CharacterVariations>();
        // This copies the variation index so the zombie keeps the human's look; both prefabs need
        // a CharacterVariations component.
        newCV.variationIndex = thisCV.variationIndex;

        //エンティティリストに登録
        Zombie newZombie = newZombieGO.GetComponent<Zombie>();
        BrainsssLevel.EntityManger.Add(newZombie);

        //after
        if (zombObj != null && !zombObj.Killed)
        {
            // After the wait, the biter's path and groups are read again if it is still alive,
            // because they may have changed during the second.
            if (zombObj.InPathState)
            {
                inPathState = true;
                pathEnd = zombObj.m_newPathEnd;
            }
            zombieGroups = BrainsssLevel.GroupsGet(zombObj);
        }

        // If the biter died or was missing, the new zombie joins the groups captured earlier, or
        // none.
        BrainsssLevel.GroupsAdd(newZombie, zombieGroups);

        //選択状態を引き継ぐ
        if ((zombObj != null && !zombObj.Killed && zombObj.ShowSelection) ||
            (addToSelection && Mathf.Approximately(BrainsssLevel.LastSelectionStarted, lastSelectionStarted)))
        {
            // A selected living biter passes on the selection. A biter that was selected at bite
            // time also passes it on if no new selection began since then: with a start time of
            // 10.0 saved and a reselect at 10.5, the times differ and nothing is added.
            BrainsssLevel.InterfaceManager.AddSelection(newZombie);
            newZombie.SetSelection(true);
        }

        //パスを解釈しているのであれば，ゾンビも引き継ぐ
        if (inPathState)
        {
            if (zombObj != null && zombObj.InPathState)
            {
                pathEnd = zombObj.m_newPathEnd;
            }
            newZombie.m_newPathEnd = pathEnd;
            // The new zombie starts following the inherited path end at once.
            newZombie.FollowPath(0f);
        }

        GameObject conversionEffect = SpawnConversionEffect();
        if (conversionEffect != null)
        {
            //エフェクトをゾンビに付ける
            conversionEffect.transform.parent = newZombie.gameObject.transform;
            newZombie.m_addedEffects.Add(conversionEffect);

            // The effect is parented to the zombie and added to its m_addedEffects, then played a
            // frame later and destroyed after 2 seconds.
            ParticleSystem thisPS = conversionEffect.GetComponent<ParticleSystem>();
            yield return new WaitForEndOfFrame();
            thisPS.Play(true);
            StartCoroutine(Entity.DestroyParticleSystemAfterTime(conversionEffect, 2f));
        }
        
        // The human is removed only after the zombie is fully set up.
        Destroy();
    }

    /// <summary>
    /// .Kill () と .Convert() を使い分けてください
    /// </summary>
    public override void Kill()
    {
        // This guard keeps repeated kills from firing the death event and audio twice.
        if (Killed) return;
        base.Kill();

        // Humans that escaped are not reported as killed.
        if (!m_escaped) BrainsssApplication.Event_HumanKilled(this);
        BrainsssApplication.PlayAudioClipPicker("HumanDeath", m_voiceBox);
        StartCoroutine(DestoryAfterAnimation(5f));
    }

    //人がゾンビに変化する
    public override void Convert()
    {
        if (Killed) return;
        // base.Kill sets Killed, so a later Kill or Convert returns early, while the human death
        // event and sound are skipped.
        base.Kill();

        //エンティティリストに登録されていなければ終了
        if (BrainsssLevel.EntityManger == null)
            return;

        BrainsssApplication.Event_HumanConverted(this);
        StartCoroutine(ZombieConversion());
    }

    public override void Initialize()
    {
        if (Initialized) return;
        base.Initialize();

        AddType(EntityType.Human);

        EnemyTypes = new List<System.Type>();
        EnemyTypes.Add(typeof(Zombie));

        //人間に攻撃する場合
        if (m_attackAllCharacters)
            EnemyTypes.Add(typeof(Human));

        //プレハブのロード
        if (s_conversionEffectPrefab == null)
        {
            // The prefab is static, so it is loaded once by the first human to initialize.
            s_conversionEffectPrefab = PrefabLoader.InstanceGameObject("Prefabs/Effects/zombieConvert");
        }

        Initialized = true;
    }

    public override void Revert()
    {
        base.Revert();
    }

    public GameObject SpawnConversionEffect()
    {
        // A null result means SpawnConversionEffect skips the effect.
        if (s_conversionEffectPrefab == null) return null;

        return Instantiate(s_conversionEffectPrefab, this.Position, s_conversionEffectPrefab.transform.rotation)
            as GameObject;
    }

    public override void SimulationUpdate()
    {
        base.SimulationUpdate();
        //初期化の終了チェック
        if (!Initialized || IsDestroyed || Killed) return;

        if (ApplicationGlobals.DebugDraw)
        {
            DrawAware();
        }
    }

    /// <summary>
    /// 攻撃対象を更新する
    /// </summary>
    public override void EvalTargets()
    {
        // The list is rebuilt from scratch on each evaluation.
        AttackTargets.Clear();
        for (int i = 0; i < EnemiesInAwareness.Count; i++)
        {
            //知覚している敵のうち，nullあるいはKilled
            if (EnemiesInAwareness[i] == null ||
                EnemiesInAwareness[i].Killed)
                continue;

            float distance;
            GetDistance(EnemiesInAwareness[i], out distance);
            //知覚している敵が，最大の攻撃距離より遠い
            if (distance > MaxAttackDistance)
                continue;

            //知覚している敵が，最小の攻撃距離より近い
            if (distance < MinAttackDistance)
                continue;

            //条件を満たしていれば，攻撃対象として登録
            AttackTargets.Add(EnemiesInAwareness[i]);
        }
    }
}
