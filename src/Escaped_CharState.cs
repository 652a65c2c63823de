/*
 * On each run, plays the 'escape' clip once, fetched on first use. It also applies the character's
 * escape tint fade when there is one, then calls Escape. Apart from the shared transitions it
 * registers none.
 */
using UnityEngine;

public class Escaped_CharState : Global_CharState 
{
	public Escaped_CharState(GameObject inGameObject) : this(inGameObject, "escaped")
	{
	}
	
	public Escaped_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
	}
	
	public override void OnEnter (string fromStateKey)
	{

	}

	public override void RunState()
	{
		base.RunState();
		
		if(stateAnim == null)
		{
			stateAnim = Character.GetClip("escape");
		}
		
		Character.PlayAnimation( stateAnim, false, WrapMode.Once );
		
		if( Character.escapeTintFade != null )
		{
			Character.ApplyTint(Character.escapeTintFade);
		}
		
		Character.Escape();
	}
}
