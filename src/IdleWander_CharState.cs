using UnityEngine;

public class IdleWander_CharState : Idle_CharState
{
	/// <summary>
	/// The agent we use to move.
	/// </summary>
	private NavAgent m_agent = null;

	#region Constructors
	/// <summary>
	/// Creates the IdleWander_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	public IdleWander_CharState(GameObject inGameObject) : this(inGameObject, "idleWander")
	{
	}

	/// <summary>
	/// Initializes the IdleWander_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	/// <param name="inName"> The name of the state. </param>
	public IdleWander_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("relax", "idle");
	}
	#endregion

	/// <summary>
	/// Sets a new path
	/// </summary>
	public void SetPath()
	{
		if (m_agent == null)
			m_agent = new NavAgent(Character);

		// Random.insideUnitSphere with y zeroed gives a flat offset shorter than 1, so the target
		// stays within m_idleWanderDistance on the ground plane. Example: offset (0.5, 0, -0.3)
		// with distance 10 gives a point 5 units along x and -3 along z.
		Vector3 newEnd = Random.insideUnitSphere;
		newEnd.y = 0;
		Character.m_newPathEnd = Character.Position + (newEnd * Character.m_idleWanderDistance);

		m_agent.m_nodeSteps = NavManager.GetSmoothPath(Character.Position, Character.m_newPathEnd);
	}

	/// <summary>
	/// Checks the state can transition to another state.
	/// </summary>
	/// <returns> true if the state has transitioned. </returns>
	public override bool CheckStateTransition()
	{
		if (base.CheckStateTransition())
			return true;

		// m_agent is only created in OnEnter or SetPath, so this check depends on OnEnter having
		// run first.
		if (m_agent.m_complete)
			return DoTransition("relax");

		return false;
	}

	/// <summary>
	/// Called when the state is entered.
	/// </summary>
	/// <param name="fromStateKey"> The name of the state we're transitioning from. </param>
	public override void OnEnter(string fromStateKey)
	{
		base.OnEnter(fromStateKey);
		// This blocks the WanderCheck in the base transition check from firing again while this
		// state is active.
		m_isWandering = true;

		Character.SetAnimWrapMode(WrapMode.Once);

		// first create the agent we use
		m_agent = new NavAgent(Character);
		Character.InPathState = true;

		stateAnim = Character.GetClip("walk");
		// then start our animations.
		Character.PlayAnimation(stateAnim, false, WrapMode.Once, true);

		SetPath();
	}

	/// <summary>
	/// Runs the state.
	/// </summary>
	public override void UpdateState()
	{
		m_agent.Update();
	}

	/// <summary>
	/// Called when the state is exited.
	/// </summary>
	/// <param name="toStateKey"> The name of the state we're transitioning to. </param>
	public override void OnExit(string toStateKey)
	{
		m_isWandering = false;
		base.OnExit(toStateKey);
	}

	/// <summary>
	/// Run the state
	/// </summary>
	public override void RunState()
	{
		// The base run sets and starts the idle clip, so the walk is fetched each run and started
		// before it.
		stateAnim = Character.GetClip("walk");

		Character.PlayAnimation(stateAnim, false, WrapMode.Once, true, false);

		base.RunState();
	}
}
