using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A named state of an entity's StateMachine. It joins the machine of the Entity on its GameObject
/// when constructed, and maps transition keys to the names of other states.
/// </summary>
public class State
{
	public Entity entity;

	private string m_name;
	private StateMachine m_stateMachine;
	private Dictionary<string, string> m_transitions = new Dictionary<string, string>();

	public State(GameObject p_gameObject, string p_name)
	{
		m_name = p_name;

		if(p_gameObject == null)
			return;

		entity = p_gameObject.GetComponent<Entity>();

		if(entity == null || entity.StateMachine == null)
			return;

		m_stateMachine = entity.StateMachine;
		m_stateMachine.AddState(this);
	}

	public string Name
	{
		get { return m_name; }
	}

	/// <summary>
	/// A later transition with the same key replaces the earlier one.
	/// </summary>
	public void AddTransition(string p_key, string p_stateName)
	{
		m_transitions[p_key] = p_stateName;
	}

	/// <summary>
	/// Changes the machine to the state that p_key leads to. A key leading to this state enters it
	/// again.
	/// </summary>
	public bool DoTransition(string p_key)
	{
		if(m_stateMachine == null)
			return false;

		string target;

		if(!m_transitions.TryGetValue(p_key, out target))
			return false;

		return m_stateMachine.ChangeState(target);
	}

	public virtual void OnEnter(string fromStateKey)
	{
	}

	public virtual void OnExit(string toStateKey)
	{
	}

	/// <summary>
	/// Runs each update after the transition check; RunState follows it.
	/// </summary>
	public virtual void UpdateState()
	{
	}

	public virtual void RunState()
	{
	}

	/// <summary>
	/// True if the state has transitioned.
	/// </summary>
	public virtual bool CheckStateTransition()
	{
		return false;
	}
}
