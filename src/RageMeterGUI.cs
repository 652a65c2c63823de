/*
 * Drives a rage meter in which a 0 to 1 fill value moves an arrow between recorded local poses,
 * while three group objects switch between the off, on and depleting looks. ApplyTime clamps the
 * value and tweens m_arrowOff toward the matching pose, or calls DoRageOn at full. DoDeplete
 * resets the off arrow, times the fog fader and tweens the depleting arrow back over m_depleteTime
 * before the off group returns. Hidden inspector flags read in Update run one-shot tests, and in
 * edit mode EditorUpdate records arrow poses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GUI/Rage Meter")]
[ExecuteInEditMode]
public class RageMeterGUI : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    public float m_testPercent = 0.0f;

    [HideInInspector]
    [SerializeField]
    public bool  m_doTest = false;
    [HideInInspector]
    [SerializeField]
    public bool  m_testDeplete = false;
    [HideInInspector]
    [SerializeField]
    public bool  m_doFullTest = false;

    [HideInInspector]
    [SerializeField]
    public GameObject m_arrowOff = null;
    [HideInInspector]
    [SerializeField]
    public GameObject m_arrowOnDepleting = null;

    [HideInInspector]
    [SerializeField]
    public GUIText m_clockText = null;
    [HideInInspector]
    [SerializeField]
    public GameObject m_groupOn = null;
    [HideInInspector]
    [SerializeField]
    public GameObject m_groupOff = null;
    [HideInInspector]
    [SerializeField]
    public GameObject m_groupOnDepleting = null;

    [SerializeField]
    [HideInInspector]
    public bool  m_addPosRot = false;

    public Animation m_levelGUIStart01_anim = null;
    public Animation m_levelGUIStart02_anim = null;
    public Animation m_levelGUIStart03_anim = null;

    [HideInInspector]
    [SerializeField]
    public float m_shiftTime = 0.2f;
    [HideInInspector]
    [SerializeField]
    public float m_depleteTime = 10.0f;

    [SerializeField]
    [HideInInspector]
    public List<Vector3> m_arrowPositions = null;
    [SerializeField]
    [HideInInspector]
    public List<Quaternion> m_arrowRotations = null;

    public MaterialFader m_fogFader = null;

    #region Test Loop

    /// <summary>
    /// Calls ApplyTime with 0, 0.125 and so on, one second apart; 0.125 is exact in binary, so the
    /// ninth value is exactly 1.0 and turns rage on, and five seconds later the meter depletes.
    /// </summary>
    IEnumerator DoFullTest()
    {
	    m_groupOff.active = true;
	    m_groupOn.active = false;
	    m_groupOnDepleting.active = false;

	    float interval = 1.0f / 8.0f;
	    float curTarget = 0.0f;

	    while (curTarget <= 1.0f)
	    {
		    ApplyTime( curTarget );

		    curTarget += interval;

            yield return new WaitForSeconds( 1.0f );
	    }

	    yield return new WaitForSeconds( 5.0f );

	    DoDeplete();
    }
    #endregion

    IEnumerator ApplyTimeOverTime( float p_timeTarget, float p_time, GameObject p_target )
    {
        // Maps the fill value onto the pose lists, which must be equal in length and not empty:
        // with 5 poses and 0.6, indexedTime is 2.4, so the target lies 0.4 of the way from pose 2
        // to pose 3. At 1.0 the fraction is 0, so index+1 is never read past the end.
        float indexedTime = (m_arrowPositions.Count - 1) * p_timeTarget;
        int indexStart = Mathf.FloorToInt( indexedTime );
        float subindexFactor = indexedTime - indexStart;

        Vector3 targetPos = m_arrowPositions[ indexStart ];
        Quaternion targetRot = m_arrowRotations[ indexStart ];
        if ( subindexFactor > 0.01f )
        {
            targetPos = Vector3.Lerp( m_arrowPositions[ indexStart ], m_arrowPositions[ indexStart + 1 ], subindexFactor );
            targetRot = Quaternion.Lerp( m_arrowRotations[ indexStart ], m_arrowRotations[ indexStart + 1 ], subindexFactor );
        }
        
        // Outside play mode or with zero duration the arrow jumps straight to the target;
        // otherwise progress is elapsed time over p_time, eased by SmoothStep and applied about 30
        // times a second.
        if ( Application.isPlaying && p_time > 0.0f )
        {
            float startTime = Time.time;
            float cycleTime = 1.0f / 30.0f;

            float totalDelta = 0.0f;

            Vector3 startPos = p_target.transform.localPosition;
            Quaternion startRot = p_target.transform.localRotation;

            while ( totalDelta <= 1.0f )
            {
                float smoothed = Mathf.SmoothStep( 0.0f, 1.0f, totalDelta );

                p_target.transform.localPosition = Vector3.Lerp( startPos, targetPos, smoothed );
                p_target.transform.localRotation = Quaternion.Lerp( startRot, targetRot, smoothed );

                yield return new WaitForSeconds( cycleTime );

                totalDelta = ( Time.time - startTime ) / p_time;
            }
        }

        p_target.transform.localPosition = targetPos;
        p_target.transform.localRotation = targetRot;
    }

    IEnumerator SetActiveAfterTime( GameObject p_target, bool p_value, float p_time )
    {
        yield return new WaitForSeconds( p_time );

        p_target.SetActiveRecursively(p_value);
    }

    IEnumerator SetEnabledAfterTime( Behaviour p_target, bool p_value, float p_time )
    {
        yield return new WaitForSeconds( p_time );

        p_target.enabled = p_value;
    }

    public void Reset()
    {
        m_groupOff.active = true;
        m_groupOn.active = false;
        m_groupOnDepleting.active = false;

        StartCoroutine( ApplyTimeOverTime( 0.0f, 0.0f, m_arrowOff ) );
    }

    public void ApplyTime( float p_timeTarget )
    {
        if ( m_arrowOff == null )
        {
            return;
        }

        p_timeTarget = Mathf.Clamp( p_timeTarget, 0.0f, 1.0f );

        // Any value of 1 or more after clamping shows the full meter instead of moving the off
        // arrow.
        if ( p_timeTarget >= 1.0f )
        {
            DoRageOn();
        }
        else
        {
            StartCoroutine( ApplyTimeOverTime( 
                p_timeTarget,
                m_shiftTime, 
                m_arrowOff ) );
        }
    }

    public void DoRageOn()
    {
        m_groupOff.active = false;
        m_groupOn.active = true;

        StartCoroutine( ApplyTimeOverTime( 
                                        1.0f,
                                        0.0f,
                                        m_arrowOnDepleting ) );
    }

    public void DoDeplete()
    {
        if ( m_arrowOnDepleting == null )
        {
            return;
        }

        // The off arrow is sent back to the first pose over m_shiftTime, so it reads empty when
        // the off group returns.
        ApplyTime( 0.0f );

        // Splits m_depleteTime into fog phases that add up to it: with 10 seconds, fade in 0.5,
        // hold 4.75 and fade out 4.75.
        float initTime = 0.5f;
        float waitTime = ( m_depleteTime - initTime ) * 0.5f;

        m_fogFader.m_fadeInTime = initTime;
        m_fogFader.m_inOutDelay = waitTime;
        m_fogFader.m_fadeOutTime = m_depleteTime - initTime - waitTime;
        m_fogFader.m_doFadeInAndOut = true;


        m_groupOn.active = false;
        m_groupOnDepleting.active = true;

        StartCoroutine( ApplyTimeOverTime( 
                                        0.0f,
                                        m_depleteTime,
                                        m_arrowOnDepleting ) );

        StartCoroutine( SetActiveAfterTime( m_groupOnDepleting, false, m_depleteTime ) );
        StartCoroutine( SetActiveAfterTime( m_groupOff, true, m_depleteTime ) );
    }

    #region AUTO UPDATE CLIP

    /// <summary>
    /// Each time m_addPosRot is set, one pose of m_arrowOff is appended to both lists together,
    /// keeping positions and rotations at matching indices, and then the flag is cleared.
    /// </summary>
    void EditorUpdate()
    {
        if ( m_addPosRot )
        {
            if ( m_arrowOff != null )
            {
                if ( m_arrowPositions == null )
                m_arrowPositions = new List<Vector3>();
                m_arrowPositions.Add( m_arrowOff.transform.localPosition );
                
                if ( m_arrowRotations == null )
                m_arrowRotations = new List<Quaternion>();
                m_arrowRotations.Add( m_arrowOff.transform.localRotation );
            }
        }
	    m_addPosRot = false;
    }
    #endregion

    void Start()
    {
        BrainsssLevel brainsLevel = FindObjectOfType(typeof(BrainsssLevel)) as BrainsssLevel;

        if (brainsLevel != null)
            brainsLevel.m_rageMeterGUI = this;
    }

    void Update()
    {
        if (m_doTest)
        {
	        ApplyTime( m_testPercent );
        }
	    m_doTest = false;

	    // m_doTest is handled above this check and so works in edit mode too; the deplete and
	    // full-test flags are only read and cleared in play mode, so one set in edit mode fires on
	    // the first play-mode frame.
	    if ( !Application.isPlaying )
        {
		    EditorUpdate();
		    return;
	    }

	    if ( m_testDeplete )
	    {
		    DoDeplete();
	    }
	    m_testDeplete = false;

        if ( m_doFullTest )
	    {
		    StartCoroutine( DoFullTest() );
	    }
	    m_doFullTest = false;
    }
}
