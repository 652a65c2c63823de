using System.Collections.Generic;

/// <summary>
/// A value with its place in the list it came from, so a sorted list maps back to the original.
/// </summary>
public class RankData
{
	private int m_index;
	private float m_value;

	public int Index
	{
		get { return m_index; }
	}

	public static List<RankData> NewListFromValues(List<float> p_values)
	{
		List<RankData> l_list = new List<RankData>(p_values.Count);
		for (int i = 0; i < p_values.Count; i++)
		{
			RankData l_rank = new RankData();
			l_rank.m_index = i;
			l_rank.m_value = p_values[i];
			l_list.Add(l_rank);
		}
		return l_list;
	}

	/// <summary>
	/// Smallest value first, equal values in their original order. For group angles away from a
	/// pressure the top rank is the group lying most directly away (self 180, not pathable 360).
	/// </summary>
	public static void SortList(ref List<RankData> r_list)
	{
		r_list.Sort(delegate(RankData p_a, RankData p_b)
		{
			int l_result = p_a.m_value.CompareTo(p_b.m_value);
			return l_result != 0 ? l_result : p_a.m_index.CompareTo(p_b.m_index);
		});
	}
}
