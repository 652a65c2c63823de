/*
 * The terminal state. It logs on entry, and on each run it kills the character and plays the
 * 'death' clip once, fetched on first use. It derives from CharacterState rather than
 * Global_CharState, so the shared stun, die, convert and move transitions are not registered.
 */
using UnityEngine;

public class Dead_CharState : CharacterState 
{
	public Dead_CharState(GameObject inGameObject) : this(inGameObject, "dead")
	{
		
	}
	
	public Dead_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		
	}
	
	public override void OnEnter (string fromStateKey)
	{
		GlobalDebug.Log( "["+entity.GameObject.name+"] Dying!" );
	}
		
	public override void RunState()
	{
		base.RunState();
		
		Character.Kill();
		
		if( stateAnim == null )
		{
			stateAnim = Character.GetClip("death");
		}
		
		Character.PlayAnimation( stateAnim, false, WrapMode.Once);
	}
}
