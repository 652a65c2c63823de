/*
 * A state that chases the character stored in Character.m_alerted. On entry it takes that target
 * and clears the field. Each update then plans a smooth path from the character to the target's
 * current position and steps a navigation agent along it. It moves to 'scared' when ShouldBeScared
 * holds and to 'attacking' when the attack targets are valid.
 */
using UnityEngine;

public class Alerted_CharState : Global_CharState 
{
	NavAgent m_agent;

	Character chaseTarget;
	
	public Alerted_CharState(GameObject inGameObject) : this(inGameObject, "alerted")
	{
	}
	
	public Alerted_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("relax", "idle");
		AddTransition("scare", "scared");
		AddTransition("attack", "attacking");
	}
	
	public void UpdatePath()
	{				
		if( m_agent == null )
		{	
			m_agent = new NavAgent( Character );
		}
		
		Character.m_newPathEnd = chaseTarget.Position;
		m_agent.m_nodeSteps = NavManager.GetSmoothPath( Character.Position, Character.m_newPathEnd );
	}
	
	public override bool CheckStateTransition ()
	{
		if( ShouldBeScared == true )
		{
			return DoTransition("scare");
		}
		
		if( Character.AttackTargets.Valid == true )
		{
			return DoTransition("attack");
		}
		
		return false;
	}
	
	public override void OnEnter (string fromStateKey)
	{
		Character.InPathState = true;
		m_agent = new NavAgent( Character );
		
		// The target is copied before m_alerted is cleared, so each alert is used once on entry.
		// OnExit clears the field again, so an alert raised during this state is dropped.
		chaseTarget = Character.m_alerted;
		
		Character.m_alerted = null;
	}
	
	public override void UpdateState ()
	{
		// A missing or killed target is stored as null and the path stops being updated. The state
		// stays put until a transition fires.
		if( chaseTarget == null || chaseTarget.Killed == true )
		{
			chaseTarget = null;
			return;
		}
		
		UpdatePath();
		m_agent.Update();
	}
	
	public override void OnExit ( string toStateKey)
	{
		Character.InPathState = false;
		Character.StopMove();
		Character.StopLook();
		m_agent = null;

		Character.m_alerted = null;
	}
}
