using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of playing a level: awareness limits, the level bundle wait, zoom states and shots.
/// </summary>
public class GameRulesTests : GameTest
{
	[Fact]
	public void AwarenessInAnArcStopsAtItsLimit()
	{
		Zombie l_zombie = NavigationTests.Unit<Zombie>("c_zombie", Vector3.zero);
		BrainsssEntityManager l_manager = new BrainsssEntityManager();
		for (int i = 1; i <= 3; i++)
		{
			l_manager.Add(NavigationTests.Unit<Human>("c_human", new Vector3(i, 0, 0)), false);
		}
		Run(0.1f);
		List<Entity> l_found;
		l_manager.GetEntitiesWithin(6f, 360f, 3f, new List<Entity>(), l_zombie, new List<System.Type> { typeof(Human) }, true, out l_found, 2);
		Assert.Equal(2, l_found.Count);
	}

	[Fact]
	public async Task LevelBundleWaitsAFrameAtATimeForAMissingExpansionFile()
	{
		BrainsssOBBLoader.UnloadLevelBundles();
		IEnumerator l_load = BrainsssOBBLoader.LoadLevelBundle("Level_1_1");
		Task<bool> l_step = Task.Run(() => l_load.MoveNext());
		Assert.Same(l_step, await Task.WhenAny(l_step, Task.Delay(3000)));
		Assert.True(await l_step);
		Assert.Null(l_load.Current);
	}

	[Fact]
	public void LeavingEachZoomStateRunsItsDeactivation()
	{
		Play("Level_1_1");
		List<BrainsssGameCameraZoomState> l_states = ((BrainsssLevel)Object.FindObjectOfType(typeof(BrainsssLevel))).m_zoomStates;
		GameObject l_shown = new GameObject("close-up");
		l_states[0].m_deactivateOnDisable = new List<GameObject> { l_shown };
		BrainsssLevel.ZoomIn();
		Run(1f);
		Assert.True(l_shown.active);
		BrainsssLevel.ZoomOut();
		Run(1f);
		Assert.False(l_shown.active);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AShotHitsTheTargetInTheClearNotTheOneBehindAWall()
	{
		NavManager.Clear();
		Human l_police = NavigationTests.Unit<Human>("c_police", Vector3.zero);
		// no nav node between: the line to the first target is blocked, the second is within one step
		Zombie l_blocked = NavigationTests.Unit<Zombie>("c_zombie", new Vector3(3, 0, 0));
		Zombie l_clear = NavigationTests.Unit<Zombie>("c_zombie", new Vector3(0, 0, 1.8f));
		// past the shot's cool-down
		Run(1.6f);
		float l_health = l_clear.GetHealth();
		l_police.AttackTargets.Add(l_blocked);
		l_police.AttackTargets.Add(l_clear);
		// a later simultaneous ability out of range does not undo the shot
		l_police.Abilities.Add(new Ability(new AbilityDef(new List<string> { "a_reach", "0", "0", "TargetAttack", "", "0", "1", "1", "", "", "TRUE", "", "", "" })));
		Assert.True(l_police.DoAttack());
		Assert.Equal(l_health, l_blocked.GetHealth());
		Assert.Equal(l_health - 20f, l_clear.GetHealth());
	}
}
