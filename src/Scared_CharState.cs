using UnityEngine;
using System.Collections.Generic;

public class Scared_CharState : Global_CharState
{
	#region Constructors
	/// <summary>
	/// Creates the Scared_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	public Scared_CharState(GameObject inGameObject) : this(inGameObject, "scared")
	{
	}

	/// <summary>
	/// Initializes the Scared_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	/// <param name="inName"> The name of the state. </param>
	public Scared_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("relax", "idle");
		AddTransition("flee", "fleeing");
	}
	#endregion

	/// <summary>
	/// Checks the state can transition to another state.
	/// </summary>
	/// <returns> true if the state has transitioned. </returns>
	public override bool CheckStateTransition()
	{
		if (base.CheckStateTransition())
			return true;

		// Flee is checked before relax.
		if (ShouldFlee)
		{
			return DoTransition("flee");
		}
		
		if (!Character.Scared.IsActive)
		{
			return DoTransition("relax");
		}

		return false;
	}

	/// <summary>
	/// Called when the state is entered.
	/// </summary>
	/// <param name="fromStateKey"> The name of the state we're transitioning from. </param>
	public override void OnEnter(string fromStateKey)
	{
		// Remove all destroyed enemies from our list of enemies.
		List<Entity> enemies = new List<Entity>(Character.EnemiesInAwareness);

		// Iterating backwards keeps the remaining indices valid during RemoveAt.
		for (int c = enemies.Count - 1; c >= 0; c--)
		{
			if (enemies[c] == null || enemies[c].Killed)
			{
				enemies.RemoveAt(c);
				continue;
			}
		}

		// check to see which way we want to look...
		Vector3[] poss = new Vector3[enemies.Count];

		for (int p = 0; p < poss.Length; p++)
			poss[p] = enemies[p].Position;

		Vector3 dir = ArrayFunc.GetAverageDirection(Character.Position, new List<Vector3>(poss));

		// The character looks at Position - dir, the side opposite dir.
		Character.LookAt(Character.Position - dir);
	}

	public override void RunState()
	{
		base.RunState();

		if (ApplicationGlobals.DebugDraw)
		{
			if (Character.Killed)
				return;

			foreach (Entity enemy in Character.EnemiesInAwareness)
			{
				if (enemy == null || enemy.Killed)
					continue;

				GlobalDebug.DrawLine(Character.Position, enemy.Position, new Color(1, 0.75f, 0, 1));
			}
		}



		if (stateAnim == null)
			stateAnim = Character.GetClip("scared");

		// start our animations.
		Character.PlayAnimation(stateAnim, true);
	}
}
