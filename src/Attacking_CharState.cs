/*
 * A state that calls the entity's attack on every run. Its transition check runs the shared
 * Global_CharState checks first, so death, stun, conversion and being moved come before anything
 * else. After those it goes to 'scared' when ShouldBeScared holds and to 'idle' once the attack
 * targets become invalid.
 */
using UnityEngine;

public class Attacking_CharState : Global_CharState 
{	
	public Attacking_CharState(GameObject inGameObject) : this(inGameObject, "attacking")
	{
	}
	
	public Attacking_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("relax", "idle");
		
		AddTransition("chase", "chasing");		
		AddTransition("scare", "scared");
	}
	
	public override bool CheckStateTransition ()
	{
		if( base.CheckStateTransition() == true )
		{
			return true;
		}
		
		if( ShouldBeScared == true )
		{
			return DoTransition("scare");
		}		
		
		// This is tested after the scare check, so a scared character leaves even while it still
		// has valid targets.
		if( Character.AttackTargets.Invalid == true )	
		{
			return DoTransition("relax");
		}
			
		return false;
	}
	
	public override void OnEnter (string fromStateKey)
	{	
		base.OnEnter(fromStateKey);
	}
	
	public override void OnExit (string toStateKey)
	{	
		
	}
	
	public override void RunState ()
	{
		base.RunState();
		
		entity.DoAttack();
	}
}
