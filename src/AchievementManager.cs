using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports achievement progress through Social, keeping the best progress reported per id.
/// </summary>
public static class AchievementManager
{
    private static Dictionary<string, float> s_progress;

    /// <summary>
    /// Makes sure the dictionary of reported progress is loaded.
    /// </summary>
    public static void Validate()
    {
        if (s_progress == null)
        {
            s_progress = new Dictionary<string, float>();
        }
    }

    /// <summary>
    /// Progress is a percentage, clamped to 0..100; a report that does not raise the stored
    /// progress is not sent again.
    /// </summary>
    public static void ReportProgress(string p_id, float p_progress)
    {
        Validate();
        float l_progress = Mathf.Clamp(p_progress, 0.0f, 100.0f);
        float l_reported;
        if (s_progress.TryGetValue(p_id, out l_reported) && l_reported >= l_progress)
        {
            return;
        }

        Social.ReportProgress(p_id, l_progress, (bool p_success) =>
        {
            if (p_success)
            {
                s_progress[p_id] = l_progress;
            }
            else
            {
                GlobalDebug.LogWarning("[Achievement] failed to report " + p_id);
            }
        });
    }
}
