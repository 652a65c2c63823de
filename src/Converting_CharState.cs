/*
 * On every run, plays the 'convert' clip once and calls the character's Convert. The clip is
 * fetched on first use and then reused. Apart from the shared transitions it registers none.
 */
using UnityEngine;

public class Converting_CharState :Global_CharState 
{
	public Converting_CharState(GameObject inGameObject) : this(inGameObject, "converting")
	{
		
	}
	
	public Converting_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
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
			stateAnim = Character.GetClip("convert");
		}
		
		Character.PlayAnimation( stateAnim, false, WrapMode.Once );
		
		Character.Convert();
	}
}
