/*
 * Shared transitions for most character states. It registers stun, die, convert and move, and
 * checks them in that order of priority. At zero health, a human converts instead of dying when it
 * carries the zombie bite and has a zombie version. A zombie likewise converts when it carries the
 * human cure and has a human version. Any other character at zero health dies.
 */
using UnityEngine;

public class Global_CharState : CharacterState 
{
	public Global_CharState(GameObject inGameObject) : this(inGameObject, "global")
	{
	}
	
	public Global_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("stun", "stunned");
		
		AddTransition("die", "dead");
		
		AddTransition("convert", "converting");
		
		AddTransition("move", "moved");
	}
	
	public override bool CheckStateTransition ()
	{
		if( base.CheckStateTransition() ) 
		{
			return true;
		}
		
		if( Character.GetHealth() <= 0.0f )
		{
			if( Character.IsType( EntityType.Human ) )
			{
				Human thisHuman = Character as Human;
				
				if( thisHuman.zombieVersion != null && thisHuman.HasEffect( Zombie.ZombieBiteName ) == true )
				{
					return DoTransition("convert");
				}
			}
			else if( Character.IsType( EntityType.Zombie ) )
			{
				Zombie thisZom = Character as Zombie;

				if( thisZom.humanVersion != null && thisZom.HasEffect( Human.HumanCureName ) == true )
				{
					return DoTransition("convert");
				}
			}

			return DoTransition("die");
		}

		// Stun is checked only after health, so a character that is both dead and stunned goes to
		// death or conversion.
		if( Character.m_stunned )
		{
			return DoTransition( "stun" );
		}
		
		// Not again from "moved" itself: a pull applied every frame (an effect zone) would restart it at its start.
		if( Character.m_moved && Name != "moved" )
		{
			return DoTransition( "move" );
		}

		return false;
	}
}
