/// <summary>
/// Holds a level's star score, timer and counter score for the "last" and "this" slots, plus a
/// timer and counter score for the "next" slot, which has no star score. The constructor copies
/// each argument into its field.
/// </summary>
public struct UserLevelScoreStatus
{
    public int m_lastStarScore;
    public float m_lastTimer;
    public int m_lastCounterScore;


    public int m_thisStarScore;
    public float m_thisTimer;
    public int m_thisCounterScore;


    public float m_nextTimer;
    public int m_nextCounterScore;


    public UserLevelScoreStatus(
	   int p_lastStarScore, float p_lastTimer, int p_lastCounterScore,
	   int p_thisStarScore, float p_thisTimer, int p_thisCounterScore,
	   float p_nextTimer, int p_nextCounterScore
    )
    {
	   m_lastStarScore = p_lastStarScore;
	   m_lastTimer = p_lastTimer;
	   m_lastCounterScore = p_lastCounterScore;


	   m_thisStarScore = p_thisStarScore;
	   m_thisTimer = p_thisTimer;
	   m_thisCounterScore = p_thisCounterScore;


	   m_nextTimer = p_nextTimer;
	   m_nextCounterScore = p_nextCounterScore;
    }


    public static UserLevelScoreStatus Default
    {
	   // Every field becomes -1, unlike default(UserLevelScoreStatus), which leaves them all zero.
	   get { return new UserLevelScoreStatus(-1, -1f, -1, -1, -1f, -1, -1f, -1); }
    }
}
