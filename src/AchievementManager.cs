using UnityEngine;

/// <summary>
/// Reports achievement progress through Social.
/// </summary>
public static class AchievementManager
{
    /// <summary>
    /// Nothing to load: reports go straight to Social.
    /// </summary>
    public static void Validate()
    {
    }

    /// <summary>
    /// Progress is a percentage, clamped to 0..100.
    /// </summary>
    public static void ReportProgress(string p_id, float p_progress)
    {
        float l_progress = Mathf.Clamp(p_progress, 0.0f, 100.0f);
        Social.ReportProgress(p_id, l_progress, (bool p_success) =>
        {
            if (!p_success)
            {
                GlobalDebug.LogWarning("[Achievement] failed to report " + p_id);
            }
        });
    }
}
