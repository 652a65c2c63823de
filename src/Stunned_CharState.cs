using UnityEngine;

public class Stunned_CharState : Global_CharState
{
	private float m_timeEntered;

	#region Constructors
	/// <summary>
	/// Creates the Stunned_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	public Stunned_CharState(GameObject inGameObject)
		: this(inGameObject, "stunned")
	{
	}

	/// <summary>
	/// Initializes the Stunned_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	/// <param name="inName"> The name of the state. </param>
	public Stunned_CharState(GameObject inGameObject, string inName)
		: base(inGameObject, inName)
	{
		AddTransition("relax", "idle");
	}
	#endregion

	/// <summary>
	/// Called when the state is entered.
	/// </summary>
	/// <param name="fromStateKey"> The name of the state we're transitioning from. </param>
	public override void OnEnter(string fromStateKey)
	{
		GlobalDebug.Log("[" + entity.GameObject.name + "] Stunned!");
		// get the previous origin
		m_timeEntered = BrainsssLevel.GameTime;
		Character.InStunState = true;
		// m_timeEntered starts the timer that CheckStateTransition measures against
		// m_stunDuration.
		Character.m_stunned = false;
	}

	/// <summary>
	/// Called when the state is exited.
	/// </summary>
	/// <param name="toStateKey"> The name of the state we're transitioning to. </param>
	public override void OnExit(string toStateKey)
	{
		base.OnExit(toStateKey);
		Character.InStunState = false;
	}

	/// <summary>
	/// Checks the state can transition to another state.
	/// </summary>
	/// <returns> true if the state has transitioned. </returns>
	public override bool CheckStateTransition()
	{
		if (base.CheckStateTransition())
			return true;

		// Game time is used here, as in Moved_CharState. InStunState is cleared before the
		// transition and again in OnExit.
		if (BrainsssLevel.GameTime - m_timeEntered >= Character.m_stunDuration)
		{
			Character.InStunState = false;
			return DoTransition("relax");
		}

		return false;
	}

	/// <summary>
	/// Runs the state.
	/// </summary>
	public override void RunState()
	{
		base.RunState();

		if (stateAnim == null)
			stateAnim = Character.GetClip("stun");

		// ClampForever holds the stun clip's last frame until the state ends.
		Character.PlayAnimation(stateAnim, false, WrapMode.ClampForever, true, true);
	}
}
