using System.Collections.Generic;

/// <summary>
/// A phase (chapter): its levels in order, built by LevelDef.ParseGameData through Get and Add.
/// </summary>
public class PhaseDef
{
	/// <summary>
	/// The phases that hold levels, by index.
	/// </summary>
	public static List<PhaseDef> s_phaseDefs = new List<PhaseDef>();

	public int m_index;
	public List<LevelDef> m_levels = new List<LevelDef>();
	public int m_starsNeeded = int.MaxValue;
	public int m_packID = 0;
	public bool m_comingSoon = false;
	public Comic m_comic;

	public PhaseDef(int p_index)
	{
		m_index = p_index;
		m_comic = Comic.GetPhaseComic(p_index);
	}

	/// <summary>
	/// The phase at p_index. One not in s_phaseDefs comes back new and empty, and joins the list
	/// only when a level is added, so asking past the last phase adds no phase.
	/// </summary>
	public static PhaseDef Get(int p_index)
	{
		if (p_index >= 0 && p_index < s_phaseDefs.Count)
		{
			return s_phaseDefs[p_index];
		}
		return new PhaseDef(p_index);
	}

	/// <summary>
	/// The level at p_index in this phase, or LevelDef.None (invalid) out of range.
	/// </summary>
	public LevelDef GetLevel(int p_index)
	{
		if (p_index < 0 || p_index >= m_levels.Count)
		{
			return LevelDef.None;
		}
		return m_levels[p_index];
	}

	/// <summary>
	/// Pack, coming-soon and stars needed follow the phase's first level.
	/// </summary>
	public void Add(LevelDef p_level)
	{
		if (m_levels.Count == 0)
		{
			m_packID = p_level.m_packID;
			m_comingSoon = p_level.m_comingSoon;
			m_starsNeeded = p_level.StarsNeeded;
			Register();
		}
		m_levels.Add(p_level);
	}

	public static void Clear()
	{
		s_phaseDefs = new List<PhaseDef>();
	}

	private void Register()
	{
		if (m_index < 0 || (m_index < s_phaseDefs.Count && s_phaseDefs[m_index] == this))
		{
			return;
		}
		// Phases missing below this one are filled with empty ones, so the list index is the phase.
		while (s_phaseDefs.Count <= m_index)
		{
			s_phaseDefs.Add(new PhaseDef(s_phaseDefs.Count));
		}
		s_phaseDefs[m_index] = this;
	}
}
