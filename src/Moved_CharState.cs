using UnityEngine;

public class Moved_CharState : Global_CharState
{
	private float m_timeEntered;
	private Vector3 m_startPos;
	private bool m_hadTarget = false;

	#region Constructors
	/// <summary>
	/// Creates the Moved_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	public Moved_CharState(GameObject inGameObject)
		: this(inGameObject, "moved")
	{
	}

	/// <summary>
	/// Initializes the Moved_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	/// <param name="inName"> The name of the state. </param>
	public Moved_CharState(GameObject inGameObject, string inName)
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
		GlobalDebug.Log("[" + entity.GameObject.name + "] Moved!");
		// get the previous origin
		m_timeEntered = BrainsssLevel.GameTime;
		m_startPos = Character.Position;
		Character.InStunState = true;
		Character.m_moved = false;
		// The target is only checked at entry. If it is later cleared or killed, the state relaxes
		// rather than lerping toward it.
		m_hadTarget = Character.m_movedTarget != null;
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

		// InStunState is cleared here before the transition and again in OnExit.
		if (BrainsssLevel.GameTime - m_timeEntered >= Character.m_movedDuration)
		{
			Character.InStunState = false;
			return DoTransition("relax");
		}

		if (m_hadTarget &&
			(Character.m_movedTarget == null || Character.m_movedTarget.Killed))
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

		// lerp from the character's position to the end of the target.
		Vector3 tgtOffset = Character.m_movedTargetOffset;
		// With no target, m_movedTargetOffset is the absolute destination. With a target, it is
		// relative to the target's current position.
		if (m_hadTarget)
			tgtOffset += Character.m_movedTarget.Position;

		// The fraction grows from 0 to 1 over m_movedDuration, and Vector3.Lerp clamps it.
		// Example: with a duration of 2 and 0.5 elapsed, the character is 25% of the way.
		Vector3 moveTo = Vector3.Lerp(m_startPos, tgtOffset, (BrainsssLevel.GameTime - m_timeEntered) / Character.m_movedDuration);

		Character.MoveTo(moveTo, true);
		// Facing the start point keeps the character looking back along the push.
		Character.LookTowards(m_startPos, true);

		if (stateAnim == null)
			stateAnim = Character.GetClip("move");

		Character.PlayAnimation(stateAnim, false, WrapMode.ClampForever, true, true);
	}
}
