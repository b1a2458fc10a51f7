/*
 * Keys and checks for the global save (the save data manager's GetGlobalStats file): the last
 * version played, the minutes played and one play count per mode and per robot model.
 * The platform services call OnStartCheck once at start and OnEndCheck once at quit.
 */
using UnityEngine;

public static class rwGlobalSaveData
{
    public const string lastPlayedMajor = "last_played_major";
    public const string lastPlayedMinor = "last_played_minor";
    public const string lastPlayedIteration = "last_played_iteration";
    public const string minutesPlayed = "minutes_played";

    /// <summary>
    /// Key of the play count for a mode or model name, e.g. "Dodgeball" gives "Dodgeball_play_count".
    /// </summary>
    public static string GetAsPlayCountKey(string name)
    {
        return string.Format("{0}_play_count", name);
    }

    // a save from an earlier run may already meet an achievement
    public static void OnStartCheck()
    {
        rwSaveDataManager sdm = rwPersistanceManager.GetSDM();
        if (sdm != null)
        {
            sdm.GetGlobalStats(OnGlobalStatsLoaded);
        }
    }

    // nothing with changes is left unwritten at quit
    public static void OnEndCheck()
    {
        rwSaveDataManager sdm = rwPersistanceManager.GetSDM();
        if (sdm != null)
        {
            sdm.SaveAll();
        }
    }

    /// <summary>
    /// Unlocks the achievements the global save meets: ACH_NONREFUNDABLE once the minutes played
    /// reach its configured count.
    /// </summary>
    public static void CheckSaveDataForAch(rwJSONObj saveData)
    {
        if (saveData == null)
        {
            return;
        }

        pcAchievementManager achievements = rwPersistanceManager.Achievements;
        if (achievements == null)
        {
            return;
        }

        if (saveData.GetAsInt(minutesPlayed) >= achievements.GetCountFor(pcAchievements.ACH_NONREFUNDABLE))
        {
            achievements.Unlock(pcAchievements.ACH_NONREFUNDABLE);
        }
    }

    private static void OnGlobalStatsLoaded(bool succeeded, rwJSONObj globalStats)
    {
        if (succeeded)
        {
            CheckSaveDataForAch(globalStats);
        }
    }
}
