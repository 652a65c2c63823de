/*
 * Moves a character along a path to a baked settle point chosen by its m_settleIndex, passing
 * m_newPathEnd as the path's end argument. Entries in the same frame are staggered. The static
 * s_lastEnterTime and s_thisEnterCount give each later entrant a small delay, which a coroutine on
 * the character waits out. While following, the character attacks valid targets when aware. A new
 * segment is appended whenever the character sets m_extendPath. The state relaxes to 'idle' once
 * the agent completes with no pending delay, no pending extension and an unchanged path end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FollowingPath_CharState : Global_CharState 
{
	bool m_hasAttacked;
	
	NavAgent m_agent;
	
	int m_appendIndex = -1;
	
	Vector3 m_curPathEnd;
	
	bool m_delaySet;
	
	public FollowingPath_CharState(GameObject inGameObject) : this(inGameObject, "followingPath")
	{
	}
	
	public FollowingPath_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("relax", "idle");
	}
	
	public void SetPath()
	{
		if( m_agent == null )
		{
			m_agent = new NavAgent( Character );
		}
		
		// The modulo wraps the index, and the clamp keeps a negative remainder in range. For
		// example, index -1 with 4 points gives -1, which is clamped to 0. SetPath needs at least
		// one baked settle point, because an integer modulo by zero throws.
		int index = Character.m_settleIndex % BrainsssGlobals.m_bakedSettlePoints.Length;
		index = Mathf.Clamp(index, 0, BrainsssGlobals.m_bakedSettlePoints.Length-1);
		
		Vector3 settlePoint = new Vector3(BrainsssGlobals.m_bakedSettlePoints[index].x, 0.0f, BrainsssGlobals.m_bakedSettlePoints[index].y);
		
		float gridJaggedness = 0.4f;

        m_agent.m_nodeSteps = NavManager.GetSmoothPath(Character.Position, settlePoint, m_curPathEnd, gridJaggedness, 2.0f);

		m_agent.SkipPrePath();
	}

	
	public void ExtendPath()
	{
		// A start still waiting for its delay is done first, so there is a path to extend.
		if( m_delaySet == true )
		{
			m_delaySet = false;
			InstantSetPath();
		}

		Vector3 settlePoint;
		if(BrainsssGlobals.m_bakedSettlePoints != null && BrainsssGlobals.m_bakedSettlePoints.Length > 0)
		{
			int index = Character.m_settleIndex % BrainsssGlobals.m_bakedSettlePoints.Length;
			index = Mathf.Clamp(index, 0, BrainsssGlobals.m_bakedSettlePoints.Length-1);
			
			settlePoint = new Vector3(BrainsssGlobals.m_bakedSettlePoints[index].x, 0.0f, BrainsssGlobals.m_bakedSettlePoints[index].y);
		}
		else
		{
			settlePoint = Vector3.zero;
		}
		
		Vector3 overlapNode = Vector3.zero;
		
		// With more than two steps, the last node is removed and the new segment starts from the
		// one before it. With fewer steps it starts from the last node.
		if( m_agent.m_nodeSteps.Count > 2  )
		{
			overlapNode = m_agent.m_nodeSteps[m_agent.m_nodeSteps.Count-2].Position;
			
			m_agent.m_nodeSteps.RemoveAt( m_agent.m_nodeSteps.Count-1 );
		}
		else
		{
			overlapNode = m_agent.m_nodeSteps[m_agent.m_nodeSteps.Count-1].Position;
		}
		int repathAmount = 0;
		
		m_agent.m_nodeSteps.AddRange( NavManager.GetSmoothPath( overlapNode, settlePoint, Character.m_newPathEnd, 0.4f, 2.0f ) ); 
		
		m_appendIndex += repathAmount;
		
		// Recording the new end lets CheckStateTransition see that the extension has been applied.
		m_curPathEnd = Character.m_newPathEnd;
	}
	
	IEnumerator DelaySetPath(float p_time)
	{
		// While m_delaySet is true, OnExit can cancel the pending start or ExtendPath can run it
		// early. Either way, it is not set up twice.
		m_delaySet = true;
		
		yield return new WaitForSeconds(p_time);
		
		if( m_delaySet == true )
		{
			InstantSetPath();
		}
		
		m_delaySet = false;
	}
	
	void InstantSetPath()
	{
		// Killed or stunned characters do not start a path, even after a delay.
		if( Character.Killed || Character.InStunState )
		{
			return;
		}
		
		// The agent is dropped so that SetPath builds a fresh one.
		m_agent = null;
				
		Character.InPathState = true;
		Character.m_speedMulti = Character.RunMulti;
		m_hasAttacked = false;

		SetPath();
		
		stateAnim = Character.GetClip("walk");
		Character.PlayAnimation( stateAnim, true, WrapMode.Loop, true, true, true );
	}
	
	public override void OnEnter (string fromStateKey)
	{
		m_appendIndex = -1;
		
		float refireMax = 1.0f;
		float delayAdd = 0.005f;
		
		// Re-entering from this same state uses a larger delay step.
		if( fromStateKey == Name )
		{
			refireMax = 1.0f;
			delayAdd = 0.03f;
		}

		float delay = 0.0f;

		// Within one frame, the first entrant resets the count and gets no delay. Later entrants
		// get floor(count / refireMax) * delayAdd. That gives delays of 0, 0, 0.005 and 0.010
		// seconds for the first four entrants, or steps of 0.03 when re-entering.
		if( Mathf.Approximately( Time.time, s_lastEnterTime ) == true )
		{
			delay = Mathf.Floor( s_thisEnterCount / refireMax ) * delayAdd;
			s_thisEnterCount++;
		}
		else
		{
			s_lastEnterTime = Time.time;
			s_thisEnterCount = 0;
		}

		m_curPathEnd = Character.m_newPathEnd;
		
		if( delay <= 0.0f )
		{
			InstantSetPath();
		}
		else
		{
			Character.StartCoroutine( DelaySetPath( delay ) );
		}
	}

	public override void OnExit ( string toStateKey )
	{
		// On re-entry to itself the path, speed and any pending delayed start are kept.
		if( toStateKey != Name )
		{	
			// A staggered start still waiting does not set its path in the next state.
			m_delaySet = false;
			m_agent = null;
		
			Character.InPathState = false;
			Character.m_speedMulti = 1.0f;

			Character.StopMove();
			Character.StopLook();
		}
	}
	
	public override void UpdateState ()
	{
		if( m_agent == null )
		{
			return;
		}
		
		m_agent.Update();


		if( Character.aware == true )
		{	
			// This is reset on every aware update, so the walk clip resumes in RunState once no
			// attack lands.
			m_hasAttacked = false;
	
			if( Character.AttackTargets.Valid == true )
			{
				m_hasAttacked = entity.DoAttack();
			}
		}
		
		if( Character.m_extendPath )
		{
			Character.m_extendPath = false;
			ExtendPath();
		}
	}

	static float s_lastEnterTime;
	static int s_thisEnterCount;

	public override bool CheckStateTransition()
	{
		if(base.CheckStateTransition())
		{
			return true;
		}
		
		if( m_agent == null )
		{
			return false;
		}

		// All four conditions must hold, so a pending delayed start, extension or changed end
		// keeps the character following.
		if( m_agent.m_complete == true && m_delaySet == false && Character.m_extendPath == false && m_curPathEnd == Character.m_newPathEnd )
		{
			return DoTransition("relax");	
		}
		
		return false;
	}
	
	public override void RunState()
	{
		//attack anim is done here
		if( m_hasAttacked == true )
		{
			
		}
		else
		{
			//play the walk
			stateAnim = Character.GetClip("walk");
			Character.PlayAnimation( stateAnim, true, WrapMode.Loop, true );
		}
		
		// The idle expression is requested on every run, whether the character attacked or walked.
		BrainsssApplication.CharacterExpress( Character, "idle" );
	}
}
