using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The named States of one entity. It starts in "idle", which is entered on the first update, so
/// the states can register after the machine is built. Each change calls OnExit of the old state,
/// OnEnter of the new one, and the entity's StateExited and StateEntered.
/// </summary>
public class StateMachine
{
	private GameObject m_gameObject;
	private Dictionary<string, State> m_states = new Dictionary<string, State>();
	private string m_currentName = "idle";
	// Null until the first state is entered.
	private State m_currentState = null;

	public StateMachine(GameObject p_gameObject)
	{
		m_gameObject = p_gameObject;
	}

	/// <summary>
	/// Before the first update this is the state that will be entered.
	/// </summary>
	public State CurrentState
	{
		get
		{
			if(m_currentState != null)
				return m_currentState;

			return GetState(m_currentName);
		}
	}

	public void AddState(State p_state)
	{
		m_states[p_state.Name] = p_state;
	}

	public State GetState(string p_name)
	{
		State state = null;

		if(p_name != null)
			m_states.TryGetValue(p_name, out state);

		return state;
	}

	/// <summary>
	/// Checks the current state's transitions, then updates and runs whichever state is current,
	/// so a state entered by the check runs in the same update.
	/// </summary>
	public void Update()
	{
		if(m_currentState == null && !ChangeState(m_currentName))
			return;

		m_currentState.CheckStateTransition();

		State state = m_currentState;
		state.UpdateState();

		// UpdateState may have changed the state; the new one runs from the next update.
		if(state == m_currentState)
			state.RunState();
	}

	/// <summary>
	/// Leaves the current state and enters p_name, even when it is the current one.
	/// </summary>
	public void ForceState(string p_name)
	{
		if(!ChangeState(p_name))
			GlobalDebug.LogWarning("[" + (m_gameObject != null ? m_gameObject.name : "") + "] No state \"" + p_name + "\"");
	}

	public bool ChangeState(string p_name)
	{
		State newState = GetState(p_name);

		if(newState == null)
			return false;

		State oldState = m_currentState;
		string fromName = string.Empty;

		if(oldState != null)
		{
			fromName = oldState.Name;
			oldState.OnExit(p_name);

			if(oldState.entity != null)
				oldState.entity.StateExited(oldState);
		}

		m_currentState = newState;
		m_currentName = p_name;
		newState.OnEnter(fromName);

		if(newState.entity != null)
			newState.entity.StateEntered(newState);

		return true;
	}
}
