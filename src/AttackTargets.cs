using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The entities a Character can attack now, in the order they were added. Targets killed or
/// destroyed since then no longer count.
/// </summary>
public class AttackTargets
{
	private List<Entity> m_targets = new List<Entity>();

	public bool Valid
	{
		get { return PrimaryTarget != null; }
	}

	public bool Invalid
	{
		get { return !Valid; }
	}

	/// <summary>
	/// The first target still alive, or null.
	/// </summary>
	public Entity PrimaryTarget
	{
		get
		{
			foreach(Entity target in m_targets)
			{
				if(IsAlive(target))
					return target;
			}

			return null;
		}
	}

	/// <summary>
	/// A new list of the targets still alive.
	/// </summary>
	public List<Entity> Targets
	{
		get
		{
			List<Entity> targets = new List<Entity>();

			foreach(Entity target in m_targets)
			{
				if(IsAlive(target))
					targets.Add(target);
			}

			return targets;
		}
	}

	public void Add(Entity p_target)
	{
		if(p_target == null || m_targets.Contains(p_target))
			return;

		m_targets.Add(p_target);
	}

	public void Clear()
	{
		m_targets.Clear();
	}

	private static bool IsAlive(Entity p_target)
	{
		return p_target != null && !p_target.Killed && !p_target.IsDestroyed;
	}
}
