/*
 * A state that chases the first valid enemy in the character's awareness. Each update picks that
 * target, plans a smooth path to its position, steps the agent and draws the path as red debug
 * lines. It also records the straight-line distance to the target. After the shared checks, it
 * moves to 'scared', then to 'attacking' when the attack targets are valid. It moves to 'idle'
 * when no target remains or the target is at least MaxChaseDistance away.
 */
using UnityEngine;

public class Chasing_CharState : Global_CharState 
{
	NavAgent m_agent;

	Entity chaseTarget;
	float targetDistance;
	
	public Chasing_CharState(GameObject inGameObject) : this(inGameObject, "chasing")
	{
	}
	
	public Chasing_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("relax", "idle");
		AddTransition("scare", "scared");
		AddTransition("attack", "attacking");
	}
	
	public void UpdatePath()
	{				
		if( m_agent == null )
		{	
			m_agent = new NavAgent(Character);
		}
		
		Character.m_newPathEnd = chaseTarget.Position;

		m_agent.m_nodeSteps = NavManager.GetSmoothPath( Character.Position, Character.m_newPathEnd );
		
		// A path of fewer than two nodes has no segment to draw.
		if( m_agent.m_nodeSteps == null || m_agent.m_nodeSteps.Count < 2 )
		{
			return;
		}

		for( int i = 0; i < m_agent.m_nodeSteps.Count - 1; i++ )
		{
			GlobalDebug.DrawLine( m_agent.m_nodeSteps[i].Position,  m_agent.m_nodeSteps[i+1].Position, Color.red, 0.5f);
		}
	}
	
	public override void OnEnter (string fromStateKey)
	{
		Character.InPathState = true;
		// Reset on entry, so a distance left from an earlier chase cannot trigger relax on the
		// first check.
		targetDistance = 0.0f;
		
		m_agent = new NavAgent(Character);
	
		stateAnim = Character.GetClip("walk");
		Character.PlayAnimation( stateAnim, false, WrapMode.Once, true );
	}
	
	public override void OnExit ( string toStateKey)
	{
		Character.InPathState = false;
		Character.StopMove();
		Character.StopLook();
		m_agent = null;
	}
	
	public override void UpdateState ()
	{
		chaseTarget = Entity.GetFirstValid( Character.EnemiesInAwareness );
		
		// The null target has already been stored, so the next transition check relaxes the state.
		if( chaseTarget == null )
		{
			return;
		}

		UpdatePath();
		m_agent.Update();
		
		// Holds the current straight-line distance to the target; relax fires once the target is at
		// least MaxChaseDistance away.
		targetDistance = Vector3.Distance(Character.Position,chaseTarget.Position);
	}
	
	public override bool CheckStateTransition ()
	{
		if( base.CheckStateTransition() )
		{
			return true;
		}
		
		if( ShouldBeScared == true )
		{
			return DoTransition("scare");
		}

		if( Character.AttackTargets.Valid == true )
		{
			return DoTransition("attack");
		}

		//too far awway	
		if( chaseTarget == null || targetDistance >= Character.MaxChaseDistance )
		{
			return DoTransition("relax");	
		}

		return false;
	}
	
	public override void RunState()
	{
		//restart anim
		if( stateAnim == null)
		{
			stateAnim = Character.GetClip("walk");
		}
		
		// The walk clip is requested on every run. The extra flags are passed on to
		// Character.PlayAnimation.
		Character.PlayAnimation( stateAnim, false, WrapMode.Once, true, true );
	}
}
