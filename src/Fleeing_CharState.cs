/*
 * Runs the character away from the centre of the enemies it is aware of. On entry it raises the
 * flee count, applies the flee speed multiplier and computes the direction toward that centre.
 * SetFleePath then ranks the nearest node's first group by angle against the opposite direction.
 * It paths to the next scatter point of the first-ranked group, or to the character's override
 * target. Whenever the agent finishes, a new flee path is chosen. The state returns to 'scared'
 * once the Flee value is zero or below.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fleeing_CharState : Global_CharState 
{
	NavAgent m_agent;
	List<RankData> rankings;
	
	Vector3 pressureSource;
	Vector3 pressureDirection;
	
	public Fleeing_CharState(GameObject inGameObject) : this(inGameObject, "fleeing")
	{
	}
	
	public Fleeing_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("scare", "scared");
	}
	
	public void SetFleePath()
	{				
		if( m_agent == null )
		{
			m_agent = new NavAgent( Character );
		}
		
		// Paths start from the grid node nearest to the character, not from its exact position.
		NavNode node = NavManager.ClosestNode( NavManager.GridAlign(Character.Position), true );
		
		List<NavGroup> groups = node.GetGroups();
		
		// Angles are taken relative to -pressureDirection, which points away from the enemies.
		// After sorting, the first entry's Index selects the group in NavGroup.AllGroups.
		rankings = RankData.NewListFromValues( groups[ 0 ].GetRelativeGroupAngles( -pressureDirection ) );
		RankData.SortList( ref rankings );

		NavGroup group = NavGroup.AllGroups[rankings[0].Index];

		Vector3 newPos = group.GetNextScatter();
		Vector3 curPos = node.Position;
		
		// An override keeps the ranking work but replaces the destination.
		if( Character.m_fleeTargetOverride != null )
		{
			newPos = Character.m_fleeTargetOverride.Position;
		}
		
		m_agent.m_nodeSteps = NavManager.GetSmoothPath( curPos, newPos );
	}
	
	public override void OnEnter (string fromStateKey)
	{
		Character.InFleeState = true;
		Character.m_speedMulti = Character.FleeMulti;
		Character.m_fleeCount++;
		
		Vector3[] enemies = new Vector3[ Character.EnemiesInAwareness.Count ];
		
		BrainsssApplication.CharacterExpress( Character, "flee" );
		
		for( int i = 0; i < enemies.Length; i++ )
		{
			enemies[i] = Character.EnemiesInAwareness[i].Position;
		}

		// The pressure source is fixed from the enemy positions at entry. UpdateState then
		// recomputes only the direction as the character moves.
		pressureSource = Vector3Helper.GetCenter( enemies );
		pressureDirection = (pressureSource-Character.Position).normalized;
		
		SetFleePath();
	}
	
	public override void OnExit ( string toStateKey)
	{
		Character.InFleeState = false;
		Character.m_speedMulti = 1.0f;
		
		m_agent = null;		

		Character.StopMove();
		Character.StopLook();
	}

	public override void UpdateState ()
	{
		// OnEnter has already built an agent through SetFleePath, so m_agent is set when this
		// runs.
		if( m_agent.m_complete )
		{
			m_agent = null;
			
			SetFleePath();
		}
		
		m_agent.Update();
		
		pressureDirection = (pressureSource-Character.Position).normalized;
	}
	
	public override bool CheckStateTransition ()
	{
		if( base.CheckStateTransition() )
		{
			return true;
		}

		if( Character.Flee.Value <= 0.0f )
		{
			return DoTransition("scare");
		}

		return false;
	}
	
	public override void RunState()
	{	
		PlayAnim("flee",true);

		if( rankings == null )
		{
			rankings = new List<RankData>();			
		}
	}
}
