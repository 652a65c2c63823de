using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Navigation and the entities' state machine: paths over a nav grid, a character walking one, a zombie chasing and
/// biting a human, and the rules these rest on.
/// </summary>
public class NavigationTests : GameTest
{
	readonly Dictionary<Vector3, NavNode> m_corners = new Dictionary<Vector3, NavNode>();
	readonly Dictionary<Vector3, NavFillNode> m_fills = new Dictionary<Vector3, NavFillNode>();

	public NavigationTests()
	{
		NavManager.Clear();
		BrainsssLevel.Paused = false;
		UnityEngine.Random.seed = 5;
	}

	public override void Dispose()
	{
		NavManager.Clear();
		base.Dispose();
	}

	// A walkable rectangle as a level holds it: regular nodes at its corners (shared with touching groups) and fill
	// nodes on its other whole-unit points.
	NavGroup Group(int p_x0, int p_z0, int p_x1, int p_z1)
	{
		NavGroup l_group = ScriptableObject.CreateInstance<NavGroup>();
		for (int x = p_x0; x <= p_x1; x++)
		{
			for (int z = p_z0; z <= p_z1; z++)
			{
				Vector3 l_pos = new Vector3(x, 0, z);
				if ((x == p_x0 || x == p_x1) && (z == p_z0 || z == p_z1))
				{
					if (!m_corners.ContainsKey(l_pos))
						m_corners[l_pos] = Node<NavNode>(l_pos);
					l_group.AddNode(m_corners[l_pos]);
				}
				else
				{
					if (!m_fills.ContainsKey(l_pos))
						m_fills[l_pos] = Node<NavFillNode>(l_pos);
					l_group.AddNode(m_fills[l_pos]);
				}
			}
		}
		// as the level editor leaves it: the group at the middle of its boundary
		l_group.SetPosition(Vector3.zero);
		return l_group;
	}

	static T Node<T>(Vector3 p_pos) where T : NavNode
	{
		T l_node = ScriptableObject.CreateInstance<T>();
		l_node.SetPosition(p_pos);
		return l_node;
	}

	// An L of four groups around a gap (x 0..4, z 4..8): A (0..4, 0..4), B (4..8, 0..4), C (4..8, 4..8), D (0..8, 8..12).
	List<NavGroup> LShape()
	{
		List<NavGroup> l_groups = new List<NavGroup> { Group(0, 0, 4, 4), Group(4, 0, 8, 4), Group(4, 4, 8, 8), Group(0, 8, 8, 12) };
		NavFillNode.CacheNodes();
		return l_groups;
	}

	static bool InGap(Vector3 p_pos)
	{
		return p_pos.x < 3.9f && p_pos.z > 4.1f && p_pos.z < 7.9f;
	}

	static void AssertAvoidsGap(List<NavNode> p_path)
	{
		for (int i = 0; i + 1 < p_path.Count; i++)
		{
			for (int s = 0; s <= 20; s++)
			{
				Vector3 l_pos = Vector3.Lerp(p_path[i].Position, p_path[i + 1].Position, s / 20f);
				Assert.False(InGap(l_pos), "step " + i + " crosses the gap at " + l_pos);
			}
		}
	}

	internal static T Unit<T>(string p_character, Vector3 p_pos) where T : Character
	{
		T l_unit = null;
		EngineHost.Build(() =>
		{
			GameObject l_go = new GameObject(p_character);
			l_go.transform.position = p_pos;
			l_unit = l_go.AddComponent<T>();
			l_unit.character = p_character;
			l_unit.m_stopWander = true;
		});
		return l_unit;
	}

	static T Private<T>(object p_target, string p_field)
	{
		return (T)p_target.GetType().GetField(p_field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_target);
	}

	#region Paths and walking

	[Fact]
	public void SmoothPathGoesAroundTheGapToTheGoal()
	{
		LShape();
		Vector3 l_a = new Vector3(2, 0, 2), l_d = new Vector3(2, 0, 10);
		Assert.False(NavManager.LineClear(l_a, l_d, 0.5f));

		// from A the first turn (4,4) can be cut; from D cutting (8,8) would cross the gap
		List<NavNode> l_pre = NavManager.GetPreSmoothPath(l_a, Vector3.zero, l_d, 0.4f, 2f);
		List<NavNode> l_smooth = NavManager.GetSmoothPath(l_a, l_d);
		List<NavNode> l_back = NavManager.GetSmoothPath(l_d, l_a);
		foreach (List<NavNode> l_path in new[] { l_pre, l_smooth, l_back })
		{
			Assert.Equal(l_path == l_back ? l_d : l_a, l_path[0].Position);
			Assert.Equal(l_path == l_back ? l_a : l_d, l_path[l_path.Count - 1].Position);
			AssertAvoidsGap(l_path);
		}
		Assert.True(l_smooth.Count < l_pre.Count - 2, l_smooth.Count + " vs " + l_pre.Count);

		// a settle offset whose scattered and pushed ends share one cell: the path ends there, not back at the base end
		Assert.Equal(new Vector3(3, 0, 3), NavManager.GetPreSmoothPath(new Vector3(1, 0, 1), Vector3.right, new Vector3(2, 0, 3), 1f, 1.2f)[2].Position);
		List<NavNode> l_settled = NavManager.GetSmoothPath(l_a, Vector3.right, l_d, 1f, 1.2f);
		Assert.Equal(new Vector3(3, 0, 10), l_settled[l_settled.Count - 1].Position);
	}

	[Fact]
	public void ZombieFollowsPathToTheGoalAndRelaxes()
	{
		LShape();
		Zombie l_zombie = null;
		Animation l_anim = null;
		EngineHost.Build(() =>
		{
			l_zombie = Unit<Zombie>("c_zombie", new Vector3(2.3f, 0, 1.8f));
			// a body on screen with an idle and a walk clip
			l_anim = l_zombie.gameObject.AddComponent<Animation>();
			l_zombie.m_rendererCheck = l_zombie.gameObject.AddComponent<MeshRenderer>();
			l_zombie.m_animClipPicker = new AnimationClipPicker();
			foreach (string l_name in new[] { "idle", "walk" })
				l_zombie.m_animClipPicker.m_clips.Add(new AnimationClip { name = l_name, length = 0.2f });
		});
		Run(0.1f);
		Assert.Equal("idle", l_zombie.StateMachine.CurrentState.Name);

		// as InterfaceManager sends the selected zombies to a tapped point
		Vector3 l_goal = NavManager.ClosestNode(NavManager.GridAlign(new Vector3(2.2f, 0, 9.7f)), true).Position;
		l_zombie.m_newPathEnd = l_goal;
		l_zombie.FollowPath(0);
		Assert.Equal("followingPath", l_zombie.StateMachine.CurrentState.Name);
		NavAgent l_agent = Private<NavAgent>(l_zombie.StateMachine.CurrentState, "m_agent");

		for (int f = 0; f < 450 && l_zombie.StateMachine.CurrentState.Name == "followingPath"; f++)
		{
			EngineHost.Step(Player.c_step);
			Assert.False(InGap(l_zombie.Position), "walked into the gap at " + l_zombie.Position);
		}
		Assert.Equal("idle", l_zombie.StateMachine.CurrentState.Name);
		Assert.True(l_agent.m_complete);
		Assert.Same(l_agent.m_nodeSteps[l_agent.m_nodeSteps.Count - 1], l_agent.m_lastNode);
		Assert.True((l_zombie.Position - l_goal).magnitude < 0.05f, "stopped at " + l_zombie.Position);

		// orders on one frame stagger their starts; one left for idle before its start stays idle
		for (int i = 0; i < 3; i++)
			l_zombie.FollowPath(0);
		Assert.True(Private<bool>(l_zombie.StateMachine.CurrentState, "m_delaySet"));
		l_zombie.StateMachine.ForceState("idle");
		Run(0.2f);
		Assert.Equal("idle", l_zombie.StateMachine.CurrentState.Name);
		Assert.False(l_zombie.InPathState);
		Assert.Equal(1f, l_zombie.m_speedMulti);

		// a wander walks, past the end of each walk clip
		l_zombie.StateMachine.ForceState("idleWander");
		for (int f = 0; f < 12; f++)
		{
			EngineHost.Step(Player.c_step);
			Assert.Equal("idleWander", l_zombie.StateMachine.CurrentState.Name);
			Assert.True(l_anim.IsPlaying("walk") && !l_anim.IsPlaying("idle"), "frame " + f);
		}
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ZombieChasesThenBitesAHumanThatComesIntoAwareness()
	{
		LShape();
		// what a running level gives its units: the level instance and its entity manager (kept inactive, as the level's
		// own start needs a whole scene)
		GameObject l_level = new GameObject("level");
		l_level.active = false;
		BrainsssLevel l_settings = l_level.AddComponent<BrainsssLevel>();
		BrainsssLevel.SetGlobalSettings(l_settings);
		typeof(BrainsssLevel).GetField("entityManger", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(l_settings, new BrainsssEntityManager());
		Zombie l_zombie = Unit<Zombie>("c_zombie", new Vector3(2, 0, 2));
		l_zombie.aware = true;
		Human l_human = Unit<Human>("c_human", new Vector3(2, 0, 11));
		Run(1f);
		Assert.Equal("idle", l_zombie.StateMachine.CurrentState.Name);
		Assert.Equal(50f, l_human.GetHealth());

		l_human.MoveTo(new Vector3(6, 0, 2), true);
		List<string> l_states = new List<string> { "idle" };
		for (int f = 0; f < 150 && l_human.GetHealth() > 40f; f++)
		{
			EngineHost.Step(Player.c_step);
			string l_name = l_zombie.StateMachine.CurrentState.Name;
			if (l_name != l_states[l_states.Count - 1])
				l_states.Add(l_name);
		}
		Assert.Equal(new[] { "idle", "chasing", "attacking" }, l_states);
		Assert.True(l_human.GetHealth() < 40f, "health " + l_human.GetHealth());
		Assert.Empty(EngineHost.Exceptions);
	}

	#endregion

	#region Rules under them

	[Fact]
	public void StateChangesRunExitEnterAndTheEntitysStateModifiers()
	{
		Zombie l_zombie = Unit<Zombie>("c_zombie", Vector3.zero);
		Run(0.1f);
		State l_idle = l_zombie.StateMachine.CurrentState;
		Assert.Equal("idle", l_idle.Name);
		Assert.False(l_idle.DoTransition("fly"));
		Assert.Same(l_idle, l_zombie.StateMachine.CurrentState);

		// chasing's OnEnter marks the path state; StateEntered adds its modifier (c_zombie: speed 2 from 1.5)
		l_zombie.StateMachine.ForceState("chasing");
		l_zombie.SimulationUpdate();
		Assert.True(l_zombie.InPathState);
		Assert.Equal(2f, l_zombie.GetSpeed());

		// "stun" is no key of chasing's own: every character state gets it from Global_CharState
		Assert.True(l_zombie.StateMachine.CurrentState.DoTransition("stun"));
		l_zombie.SimulationUpdate();
		Assert.Equal("stunned", l_zombie.StateMachine.CurrentState.Name);
		Assert.False(l_zombie.InPathState);
		Assert.True(l_zombie.InStunState);
		Assert.Equal(1.5f, l_zombie.GetSpeed());

		l_zombie.StateMachine.ForceState("idle");
		Assert.False(l_zombie.InStunState);
		Assert.Equal("idle", l_zombie.StateMachine.CurrentState.Name);

		// a pull toward a character, then a push to a point with no character: the push runs its time
		Human l_puller = Unit<Human>("c_human", new Vector3(5, 0, 0));
		l_zombie.m_movedTarget = l_puller;
		l_zombie.m_movedDuration = 1f;
		l_zombie.m_moved = true;
		Run(0.1f);
		Assert.Equal("moved", l_zombie.StateMachine.CurrentState.Name);
		l_zombie.StateMachine.ForceState("idle");
		l_zombie.m_movedTarget = null;
		l_zombie.m_movedTargetOffset = new Vector3(-3, 0, 0);
		l_zombie.m_moved = true;
		Run(0.3f);
		Assert.Equal("moved", l_zombie.StateMachine.CurrentState.Name);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RegistryAndGridHonourTheNodeFlags()
	{
		NavNode l_node = Node<NavNode>(new Vector3(3, 0, -2));
		NavNode l_offGrid = ScriptableObject.CreateInstance<NavNode>();
		l_offGrid.m_dontGrid = true;
		l_offGrid.SetPosition(new Vector3(6, 0, 0));
		NavFillNode l_fill = Node<NavFillNode>(new Vector3(1, 0, 0));
		NavUserNode l_user = Node<NavUserNode>(Vector3.zero);

		Assert.Equal(new[] { l_node, l_offGrid }, NavNode.AllNodes);
		Assert.Equal(new[] { 0, 1, -1 }, new[] { l_node.m_index, l_offGrid.m_index, l_user.m_index });
		Assert.Equal(new[] { l_fill }, NavFillNode.AllFillNodes);

		Assert.Same(l_node, NavManager.GetNodeAtPoint(3, -2, false, false));
		Assert.Null(NavManager.GetNodeAtPoint(6, 0, true, false));
		Assert.Null(NavManager.GetNodeAtPoint(0, 0, true, false));
		Assert.Null(NavManager.GetNodeAtPoint(1, 0, false, false));
		Assert.Same(l_fill, NavManager.GetNodeAtPoint(1, 0, true, false));
		// a not-pathable fill node is there only when not-pathable nodes are asked for
		l_fill.m_notPathable = true;
		Assert.False(NavManager.HasNodeAtPoint(1, 0, true, false));
		Assert.True(NavManager.HasNodeAtPoint(1, 0, true, true));
		l_fill.m_notPathable = false;

		// off the grid cache but registered, so still the closest; the fill node only when fills are asked for
		Assert.Same(l_offGrid, NavManager.ClosestNode(new Vector3(5.2f, 0, 0.3f), false));
		Assert.Same(l_node, NavManager.ClosestNode(new Vector3(1.4f, 0, 0.2f), false));
		Assert.Same(l_fill, NavManager.ClosestNode(new Vector3(1.4f, 0, 0.2f), true));
		l_node.m_notPathable = true;
		Assert.Same(l_offGrid, NavManager.ClosestNode(new Vector3(1.4f, 0, 0.2f), false));
		Assert.Same(l_node, NavManager.ClosestNode(new Vector3(1.4f, 0, 0.2f), false, true));

		// the manager enabled again, as a reload does, stays the instance
		NavManager l_manager = NavManager.GetInstance();
		typeof(NavManager).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(l_manager, null);
		Assert.True(NavManager.HasInstance);
		Assert.Same(l_manager, NavManager.GetInstance());
	}

	[Fact]
	public void GetPathTakesTheShortestRouteAcrossGroupsAndScalesItsLength()
	{
		LShape();
		NavNode l_from = m_corners[new Vector3(0, 0, 0)], l_to = m_corners[new Vector3(0, 0, 12)];
		AssertRoute(l_from, l_to, 0, 0, 4, 4, 8, 8, 0, 12);

		// a not-pathable node is not walked through: the route turns by B instead
		m_corners[new Vector3(4, 0, 4)].m_notPathable = true;
		NavManager.ClearCalculatedPaths();
		AssertRoute(l_from, l_to, 0, 0, 4, 0, 8, 4, 8, 8, 0, 12);
	}

	static void AssertRoute(NavNode p_from, NavNode p_to, params float[] p_xz)
	{
		int l_distance = 0;
		List<NavNode> l_path = p_from.GetPath(p_to, ref l_distance);
		List<Vector3> l_expected = new List<Vector3>();
		float l_length = 0;
		for (int i = 0; i < p_xz.Length; i += 2)
		{
			l_expected.Add(new Vector3(p_xz[i], 0, p_xz[i + 1]));
			if (i > 0)
				l_length += (l_expected[l_expected.Count - 1] - l_expected[l_expected.Count - 2]).magnitude;
		}
		Assert.Equal(l_expected, l_path.ConvertAll(n => n.Position));
		// stored as NavManager compares path costs: 1.2345 units as 1234
		Assert.InRange(l_distance, (int)(l_length * 1000) - 1, (int)(l_length * 1000) + 1);
	}

	[Fact]
	public void AttackTargetsDropTargetsThatDie()
	{
		Zombie l_zombie = Unit<Zombie>("c_zombie", Vector3.zero);
		Human l_first = Unit<Human>("c_human", new Vector3(1, 0, 0));
		Human l_second = Unit<Human>("c_human", new Vector3(0, 0, 1));
		Run(0.1f);
		AttackTargets l_targets = l_zombie.AttackTargets;
		l_targets.Add(l_first);
		l_targets.Add(l_second);
		Assert.Same(l_first, l_targets.PrimaryTarget);

		l_first.Kill();
		Assert.Same(l_second, l_targets.PrimaryTarget);
		Assert.Equal(new Entity[] { l_second }, l_targets.Targets);
		Assert.True(l_targets.Valid);

		l_second.Destroy();
		Assert.False(l_targets.Valid);
		Assert.True(l_targets.Invalid);
		Assert.Empty(l_targets.Targets);
	}

	[Fact]
	public void FleeingHeadsForTheGroupMostDirectlyAwayFromTheEnemies()
	{
		List<NavGroup> l_groups = LShape();
		Human l_human = Unit<Human>("c_human", new Vector3(2, 0, 2));
		Zombie l_zombie = Unit<Zombie>("c_zombie", new Vector3(2, 0, -3));
		Run(0.1f);
		l_human.EnemiesInAwareness.Add(l_zombie);
		l_human.StateMachine.ForceState("fleeing");

		// from A, away from a zombie to the south: D (14 degrees off) ranks before C (45), B (90) and A itself (180)
		List<NavNode> l_steps = Private<NavAgent>(l_human.StateMachine.CurrentState, "m_agent").m_nodeSteps;
		Assert.Contains(l_steps[l_steps.Count - 1].Position, l_groups[3].GetFillNodes().ConvertAll(n => n.Position));
	}

	[Fact]
	public void GroupBoundaryIsItsCornersAndGridAlignFindsTheNearestNode()
	{
		NavGroup l_group = ScriptableObject.CreateInstance<NavGroup>();
		for (int i = 0; i < 9; i++)
			l_group.AddNode(Node<NavNode>(new Vector3(i % 3 * 2, 0, i / 3 * 2)));
		List<Vector3> l_boundary = l_group.GetOrderedBoundry();
		Assert.Equal(4, l_boundary.Count);
		for (int i = 0; i < 4; i++)
		{
			Assert.Contains(new Vector3(i % 2 * 4, 0, i / 2 * 4), l_boundary);
			Assert.Equal(4f, (l_boundary[i] - l_boundary[(i + 1) % 4]).magnitude);
		}
		l_group.SetPosition(Vector3.zero);
		Assert.Equal(new Vector3(2, 0, 2), l_group.Position);

		// GridAlign snaps to the nearest whole point, which the cache's cut toward zero keeps, on both sides of zero
		NavNode l_node = Node<NavNode>(new Vector3(-3, 0, 2));
		Assert.Same(l_node, NavManager.GetNodeAtPoint(NavManager.GridAlign(new Vector3(-3.4f, 0, 2.4f)), false));
		Assert.Same(l_node, NavManager.GetNodeAtPoint(NavManager.GridAlign(new Vector3(-2.6f, 0, 1.6f)), false));
		Assert.Null(NavManager.GetNodeAtPoint(NavManager.GridAlign(new Vector3(-3.6f, 0, 2f)), false));

		// a fill node taken out of a group stays out when the group is loaded again
		NavGroup l_filled = Group(10, 0, 12, 2);
		l_filled.RemNode(m_fills[new Vector3(11, 0, 1)]);
		NavGroup l_loaded = (NavGroup)Object.Instantiate(l_filled);
		List<Vector3> l_fillPositions = l_loaded.GetFillNodes().ConvertAll(n => n.Position);
		Assert.Equal(4, l_fillPositions.Count);
		Assert.DoesNotContain(new Vector3(11, 0, 1), l_fillPositions);
	}

	#endregion
}
