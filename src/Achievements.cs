/*
 * Keeps per-achievement progress from 0 to 1 in arrays indexed by each config entry's integer id,
 * and reports to the Social platform only entries whose progress rose. The string-id overloads
 * check the id against GameCenter_GPGSConfig.instance.achievements and map it to that integer id
 * before calling the int overload. Refresh replaces local progress with the server's values, then
 * clears every report mark so loaded values are not sent back. The arrays are sized by the config
 * count, so every integer id must be below it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class Achievements
{
	static float[] progress;
	static bool[] dirty; // Needs reporting

    /// <summary>
    /// The static constructor reads GameCenter_GPGSConfig.instance, so that instance must already
    /// be set when this class is first used.
    /// </summary>
    static Achievements()
    {
        Clear();
    }

    public static bool IdIsValid(string id)
    {
        return GameCenter_GPGSConfig.instance.achievements.ContainsKey(id);
    }

    /// <summary>
    /// Replaces both arrays, dropping all progress and report marks, with sizes taken from the
    /// current config count.
    /// </summary>
    public static void Clear()
    {
        var count = GameCenter_GPGSConfig.instance.achievements.Count;

        progress = new float[count];
		dirty = new bool[count];
    }

    public static void SetProgress(int id, float progress)
    {
		// An achievement is marked for reporting only when progress rises. Setting lower progress
		// clears the mark; setting the same progress leaves it as it is.
		if (Achievements.progress[id] != progress)
			Achievements.dirty[id] = Achievements.progress[id] < progress;
        Achievements.progress[id] = progress;
    }

    public static void SetProgress(string id, bool complete)
    {
        if (!IdIsValid(id))
        {
            return;
        }

        SetProgress(id, complete ? 1.0f : 0.0f);
    }

    public static void SetProgress(string id, float progress)
    {
        if (!IdIsValid(id))
        {
            return;
        }

        var gcAchievement = GameCenter_GPGSConfig.instance.achievements[id];

        SetProgress(gcAchievement.id, progress);
    }

	/// <summary>
	/// Turns a count toward a target into a fraction clamped to 0..1. For example, 3 of 10 gives
	/// 0.3 and 12 of 10 gives 1.
	/// </summary>
	public static void SetProgress(string id, int progress, int target) 
	{
		SetProgress(id, Mathf.Clamp01((float)progress / target));
	}

	public static float GetProgress(string id) {
		return IdIsValid(id) ? progress[GameCenter_GPGSConfig.instance.achievements[id].id] : 0;
	}

	/// <summary>
	/// Clears every report mark but keeps the stored progress.
	/// </summary>
	public static void NoReport() {
		for (int i = 0; i < GameCenter_GPGSConfig.instance.achievements.Count; ++i)
			dirty[i] = false;
	}

	/// <summary>
	/// Sends progress as a percentage (0.3 becomes 30) for marked entries that have a GPGS id.
	/// Marks are not cleared here, so a repeat call sends the same entries again unless NoReport or
	/// Clear runs first.
	/// </summary>
	public static void ReportAll()
    {
        foreach(var ach in GameCenter_GPGSConfig.instance.achievements.Values)
        {
			if (!dirty[ach.id])
				continue;
			
            if (string.IsNullOrEmpty(ach.gpgsID))
            {
                continue;
            }
            
            Social.ReportProgress(ach.gpgsID, progress[ach.id] * 100.0f, null);
        }
    }

    /// <summary>
    /// Scans the entries in order and returns the first whose GPGS id matches, or null if none
    /// does.
    /// </summary>
    public static GameCenter_GPGSConfig.Achievement GetAchievementFromGPGSID(string idStr)
    {
        foreach (var ach in GameCenter_GPGSConfig.instance.achievements.Values)
        {
            if(ach.gpgsID == idStr)
            {
                return ach;
            }
        }

        return null;
    }

    public static GameCenter_GPGSConfig.Achievement GetAchievementFromGCID(string idStr)
    {
        foreach (var ach in GameCenter_GPGSConfig.instance.achievements.Values)
        {
            if (ach.gamecenterID == idStr)
            {
                return ach;
            }
        }

        return null;
    }

    public static void Refresh()
    {
        // Clear runs inside the callback, so local progress is wiped only once the load result
        // arrives. Each loaded percentage is scaled to 0..1 (100 becomes 1.0), and the NoReport
        // call afterwards stops ReportAll from sending those values back.
        Social.LoadAchievements(achievements =>
        {
            Clear();
            foreach (IAchievement achievement in achievements)
            {
                var gcAchievement = GetAchievementFromGPGSID(achievement.id);
                if (gcAchievement == null)
                    continue;

                var completed = achievement.percentCompleted;

                // GPGS returns 100 or 0 here, though we'll do a minor convert here in case other providers return float(0-1)... its alright. the underlying class does checks...
                SetProgress(gcAchievement.id, (float)(completed * 0.01));
            }
            NoReport();
        });
    }

    public static void Show()
    {
        Social.ShowAchievementsUI();
    }

    public static void Reset()
    {
        Clear();
    }
}
