using UnityEngine;

/// <summary>
/// A human building that zombies attack. It is destroyed when its health runs out, which counts
/// toward the destroyed totals and, unless m_noRageValue is set, gives rage.
/// </summary>
public class HumanStructure : Entity
{
	public bool m_noRageValue = false;

	public override void Initialize()
	{
		if(Initialized)
			return;

		base.Initialize();
		AddType(EntityType.HumanStructure);
	}

	public override void SimulationUpdate()
	{
		base.SimulationUpdate();

		// A structure has no states, so its death is checked here.
		if(GetHealth() <= 0.0f)
			Kill();
	}

	public override void Kill()
	{
		if(Killed)
			return;

		base.Kill();

		BrainsssApplication.TriggerHumanStructureDestroyed(this);
	}
}
