/*
 * Base for the character states. It exposes the owning entity as a Character, plays clips by name
 * through it, and works out whether the character should be scared or flee from its Scared and
 * Flee values. Its own transition check never transitions, so subclasses supply theirs.
 */
using UnityEngine;

public class CharacterState : State 
{
	public AnimationClip stateAnim;
	
	public CharacterState(GameObject inGameObject) : this(inGameObject, string.Empty)
	{
	}
	
	public CharacterState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
	}
	
	public Character Character
	{
		get
		{
			return (Character)entity;
		}
	}

	public void PlayAnim( string name, bool p_randomStart )
	{
		stateAnim = Character.GetClip( name );
		Character.PlayAnimation( stateAnim, p_randomStart );
	}
	
	public bool ShouldBeScared
	{
		get
		{
			return (Character.Scared.ActivateValue > 0.0f && Character.Scared.IsActive == true);
		}
	}
	
	public bool ShouldFlee
	{
		get
		{
			// A negative MaxFleeCount allows unlimited flees. Otherwise fleeing stops once
			// m_fleeCount reaches it. For example, a maximum of 2 allows two entries into fleeing,
			// since Fleeing_CharState raises the count on entry.
			if( Character.MaxFleeCount >= 0 && Character.m_fleeCount >= Character.MaxFleeCount )
			{
				return false;
			}
			
			return Character.Flee.ActivateValue > 0.0f && Character.Flee.IsActive == true;
		}
	}
	
	public void DoAssist()
	{
		
	}
	
	public override bool CheckStateTransition()
	{
		return false;
	}
}
