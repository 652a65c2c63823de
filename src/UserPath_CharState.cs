using UnityEngine;

public class UserPath_CharState : Global_CharState
{
	/// <summary>
	/// True if the character has attacked this update.
	/// </summary>
	private bool m_hasAttacked = false;

	/// <summary>
	/// The agent we use to move.
	/// </summary>
	private NavAgent m_agent = null;
	/// <summary>
	/// Used to check the distance between the end of the character's path, and it's current position.
	/// </summary>
	private float m_distComplete = 0;

	/// <summary>
	/// True if the path navigation is paused.
	/// </summary>
	private bool m_paused = false;

	#region Constructors
	/// <summary>
	/// Creates the UserPath_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	public UserPath_CharState(GameObject inGameObject)
		: this(inGameObject, "userPath")
	{
	}

	/// <summary>
	/// Initializes the UserPath_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	/// <param name="inName"> The name of the state. </param>
	public UserPath_CharState(GameObject inGameObject, string inName)
		: base(inGameObject, inName)
	{
		AddTransition("relax", "idle");
		AddTransition("delayIdle", "idle");
	}
	#endregion

	/// <summary>
	/// Called when the state is entered.
	/// </summary>
	/// <param name="fromStateKey"> The name of the state we're transitioning from. </param>
	public override void OnEnter(string fromStateKey)
	{
		// When resuming after a pause, the existing agent and path are kept instead of being
		// rebuilt from m_userPathStart.
		if (!m_paused)
		{
			// first create the agent we use
			Character.InPathState = true;
			m_hasAttacked = false;

			m_agent = new NavAgent(Character);
			m_agent.m_nodeSteps = new System.Collections.Generic.List<NavNode>();

			m_agent.m_nodeSteps.Add(Character.m_userPathStart.GetNode());
			// m_userPathStart is consumed here, so every fresh entry needs it to be set again.
			Character.m_userPathStart = null;
		}

		m_paused = false;
		stateAnim = Character.GetClip("walk");

		Character.SetAnimWrapMode(WrapMode.Once);

		// then start our animations.
		Character.PlayAnimation(stateAnim, false, WrapMode.Loop, false);
	}

	/// <summary>
	/// Called when the state is exited.
	/// </summary>
	/// <param name="toStateKey"> The name of the state we're transitioning to. </param>
	public override void OnExit(string toStateKey)
	{
		// if we're exiting to certain states, pause the agent. 
		if (m_agent != null && m_agent.m_delaying)
		{
			if (toStateKey == "idle")
			{
				m_paused = true;
			}
		}
		else
		{
			Character.InPathState = false;
			Character.StopMove();
			Character.StopLook();
		}
	}

	/// <summary>
	/// Runs the state.
	/// </summary>
	public override void UpdateState()
	{
		if (Character.aware)
		{
			m_hasAttacked = false;

			// deal with if there is a target to attack
			if (Character.AttackTargets.Valid)
			{
				m_hasAttacked = entity.DoAttack();

				// Path movement is held for 0.5 seconds after a successful attack. A new delay is
				// not started while one is already running.
				if (!m_agent.m_delaying && m_hasAttacked)
					Character.StartCoroutine(m_agent.DelayWhileAttacking(.5f));
			}
		}

		// m_agent becomes null when a path ends with no user links. CheckStateTransition then
		// relaxes.
		if (m_agent != null && !m_agent.m_delaying)
		{
			m_agent.Update();

			// set the speed multi based on the node type.
			if (m_agent.m_lastNode != null)
			{
				switch (m_agent.m_lastNode.m_movementType)
				{
					case NavMovementType.PATROL:
						Character.m_speedMulti = Character.PatrolMulti;
						break;

					case NavMovementType.WALK:
						Character.m_speedMulti = 1;
						break;

					case NavMovementType.RUN:
						Character.m_speedMulti = Character.RunMulti;
						break;

					// NOT_SET falls back to the patrol multiplier, the same as PATROL.
					case NavMovementType.NOT_SET:
						Character.m_speedMulti = Character.PatrolMulti;
						break;
				}
			}

			// check if the user path is complete...
			if (m_agent.m_complete)
			{
				// check if we can continue to another node

				// first remove all the old steps
				NavNode lastNode = m_agent.m_nodeSteps[m_agent.m_nodeSteps.Count - 1];
				m_agent.Clear();

				// then ... get all the user links, then look for one that might lead to a new node
				System.Collections.Generic.List<NavUserLink> allLinks = lastNode.GetUserLinks();

				if (allLinks == null || allLinks.Count == 0)
				{
					m_agent = null;
					return;
				}
				else
				{
					m_agent.m_nodeSteps.Add(lastNode);

					// The int overload of Random.Range excludes its max, so any link from 0 to
					// Count-1 can be picked.
					NavNode endNode = allLinks[Random.Range(0, allLinks.Count)].m_endNode;

					m_agent.m_nodeSteps.Add(endNode);
					m_agent.SkipPrePath();

					// The update is re-run so the new leg moves in this same update.
					UpdateState();
				}
			}
		}
	}

	/// <summary>
	/// Checks the state can transition to another state.
	/// </summary>
	/// <returns> true if the state has transitioned. </returns>
	public override bool CheckStateTransition()
	{
		if (base.CheckStateTransition())
			return true;

		if (m_agent == null)
		{
			return DoTransition("relax");
		}

		return false;
	}

	/// <summary>
	/// Run the state
	/// </summary>
	public override void RunState()
	{
		// The walk clip is skipped on updates where an attack was made.
		if (!m_hasAttacked)
		{
			stateAnim = Character.GetClip("walk");
			Character.PlayAnimation(stateAnim, false, WrapMode.Once, true, false);
		}

		BrainsssApplication.CharacterExpress(Character, "patrol");
	}
}
