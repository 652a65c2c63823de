using UnityEngine;

public class Idle_CharState : Global_CharState
{
	public bool m_isWandering = false;
	/// <summary>
	/// Starting at -20 means the 5-second gap is already met on the first check.
	/// </summary>
	private float m_lastWanderCheck = -20f;

	#region Constructors
	/// <summary>
	/// Creates the Idle_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	public Idle_CharState(GameObject inGameObject) : this(inGameObject, "idle")
	{
	}

	/// <summary>
	/// Initializes the Idle_CharState
	/// </summary>
	/// <param name="inGameObject"> The GameObject that we're attached to. </param>
	/// <param name="inName"> The name of the state. </param>
	public Idle_CharState(GameObject inGameObject, string inName) : base(inGameObject, inName)
	{
		AddTransition("followPath", "followingPath");
		AddTransition("userPath", "userPath");
		AddTransition("chase", "chasing");
		AddTransition("attack", "attacking");
		AddTransition("scare", "scared");
		AddTransition("wander", "idleWander");
	}
	#endregion

	/// <summary>
	/// Checks to see if this character should go into a wander state.
	/// </summary>
	/// <returns> if the character should go into a wander state. </returns>
	public bool WanderCheck()
	{
		// if we're already wandering, or we should be stopped, then don't access this state
		if (m_isWandering || Character.m_stopWander)
			return false;

		// don't wander if you haven't been waiting for a while
		if (Time.time - m_lastWanderCheck < 5f)
			return false;

		// The timestamp moves on every roll that passes the gap, so the 5% roll happens at most
		// once per 5 seconds. On average that is 20 rolls, or about 100 seconds of idling, before
		// a wander starts.
		m_lastWanderCheck = Time.time;

		// some change of wandering
		if (Random.value < 0.95f)
			return false;

		return true;
	}

	/// <summary>
	/// Checks the state can transition to another state.
	/// </summary>
	/// <returns> true if the state has transitioned. </returns>
	public override bool CheckStateTransition()
	{
		if (base.CheckStateTransition())
			return true;

		// Order sets priority: scare, then chase, then attack. Wandering is checked even when the
		// character is not aware.
		if (Character.aware)
		{
			// check if we're in a scare state.
			if (ShouldBeScared)
				return DoTransition("scare");

			// deal with if enemies in the awareness
			if (Character.MaxChaseDistance > 0 && Character.EnemiesInAwareness != null && Character.EnemiesInAwareness.Count > 0)
			{
				// One enemy that is not killed is enough to start chasing. Killed entries are
				// skipped.
				foreach (Entity possEnemy in Character.EnemiesInAwareness)
				{
					if (!possEnemy.Killed)
					{
						return DoTransition("chase");
					}
				}
			}

			// if we have a target to attack, then start attacking...
			if (Character.AttackTargets.Valid)
			{
				return DoTransition("attack");
			}
		}


		// Check if we could yet wander...
		if (WanderCheck())
			return DoTransition("wander");

		return false;
	}

	/// <summary>
	/// Called when the state is entered.
	/// </summary>
	/// <param name="fromStateKey"> The name of the state we're transitioning from. </param>
	public override void OnEnter(string fromStateKey)
	{
		base.OnEnter(fromStateKey);
		Character.SetAnimWrapMode(WrapMode.Once);

		// start our animations.
		stateAnim = Character.GetClip("idle");
		Character.PlayAnimation(stateAnim, true, WrapMode.Default, false);
	}

	/// <summary>
	/// Run the state
	/// </summary>
	public override void RunState()
	{
		base.RunState();

		stateAnim = Character.GetClip("idle");
		Character.PlayAnimation(stateAnim, false, WrapMode.Default, true, false);

		BrainsssApplication.CharacterExpress(Character, "idle");
	}
}
