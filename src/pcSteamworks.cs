/*
 * Steam-backed platform services. OnStart initialises the Steam API, registers handlers for
 * overlay, stats, achievement and remote-storage events, then initialises the Steam save manager
 * and starts preloading saves. Update pumps SteamAPI.RunCallbacks only if Steam was running at
 * start, and that is when the handlers fire; remote-storage results are forwarded to the save
 * manager's read queue. Achievement, stat and rich-presence calls do nothing when Steam is not
 * running.
 */
using UnityEngine;
using Steamworks;
using System.IO;
using SimpleJSON;

public class pcSteamworks : pcPlatformServices
{
    /// <summary>
    /// These fields hold the registered callback objects, so they stay referenced for as long as
    /// this component lives.
    /// </summary>
    protected Callback<GameOverlayActivated_t> gameOverlayActivated;
    protected Callback<FriendRichPresenceUpdate_t> richPresenceUpdate;
    protected Callback<UserAchievementStored_t> userAchievementsStored;
    protected Callback<UserStatsReceived_t> userStatsReceived;
    protected Callback<UserStatsStored_t> userStatsStored;
    protected Callback<GlobalStatsReceived_t> globalStatsReceived;
    protected Callback<RemoteStorageFileWriteAsyncComplete_t> fileWriteAsyncRecieved;
    protected Callback<RemoteStorageFileReadAsyncComplete_t> fileReadAsyncRecieved;
    private CGameID gameID;
    /// <summary>
    /// Set only when Steam is running at start; it gates RunCallbacks in Update.
    /// </summary>
    private bool shouldRunCallbacks = false;

    private pcSteamSaveDataManager steamSaveManager;
    
    protected void PrintAllErrors()
    {
        // Null entries are skipped, but the index still counts them, so each logged number matches
        // its position in the array.
        string[] _errors = SteamAPI.GetAllErrors();

        if (_errors != null)
        {
            for (int i = 0; i < _errors.Length; ++i)
            {
                if (_errors[i] != null)
                {
                    Debug.LogFormat("Steam Err #{0}: {1}", i, _errors[i]);
                }
            }
        }
    }

    protected override void OnStart()
    {
	    // A failed Init is only logged; the running check below decides whether callbacks get
	    // pumped.
	    if(!SteamAPI.Init())
        {
            Debug.LogErrorFormat("Couldn't init steamAPI");
            PrintAllErrors();
        }

        if(SteamAPI.IsSteamRunning())
        {
            string steamDisplay = SteamFriends.GetPersonaName();
            Debug.LogFormat("Steam User: {0}", steamDisplay);

            shouldRunCallbacks = true;
        }

        //Setup callbacks for all our stats
        SetupCallbacks();

        // Needs CreateSDM to have run through the base Init, or steamSaveManager is null. Init
        // must come before PreLoadAllSaveFiles, which returns early until the manager's init has
        // succeeded.
        steamSaveManager.Init();
        steamSaveManager.PreLoadAllSaveFiles();
    }

    void Update()
    {
	    // Steam callbacks, including file read and write completions, are dispatched from this
	    // call, so they arrive on the main thread during Update.
	    if(shouldRunCallbacks)
        {
            SteamAPI.RunCallbacks();
        }
    }

    protected void SetupCallbacks()
    {
        // Without Steam running, no handlers are registered and no stats request is made.
        if (!IsSupported()) return;

        //Setup the event handlers for all steam events 
        gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        richPresenceUpdate = Callback<FriendRichPresenceUpdate_t>.Create(OnFriendRichPresenceUpdate);
        userAchievementsStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
        userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        globalStatsReceived = Callback<GlobalStatsReceived_t>.Create(OnGlobalStatsReceived);
        fileWriteAsyncRecieved = Callback<RemoteStorageFileWriteAsyncComplete_t>.Create(OnFileWriteAsyncReceived);
        fileReadAsyncRecieved = Callback<RemoteStorageFileReadAsyncComplete_t>.Create(OnFileReadAsyncReceived);

        gameID = new CGameID(SteamUtils.GetAppID());

        // Requests the user's stats; the answer arrives later through OnUserStatsReceived.
        if (!SteamUserStats.RequestCurrentStats())
        {
            Debug.LogError("Couldn't request current stats");
        }
    }

    override protected void CreateSDM()
    {
        // Only adds the component; its Init is called from OnStart.
        steamSaveManager = this.gameObject.AddComponent<pcSteamSaveDataManager>();
    }

    protected void OnGameOverlayActivated(GameOverlayActivated_t eventArgs)
    {
        if (eventArgs.m_bActive == 1)
        {
            Debug.LogFormat("Overlay active!");
        }

        // Opening the overlay pauses the game if it is not already paused, and closing it unpauses
        // only if the game is paused; any other value of m_bActive changes nothing.
        if(eventArgs.m_bActive == 1 && !rwPauseManager.IsPaused)
        {
            rwPauseManager.Pause(true, null);
        }else if(eventArgs.m_bActive == 0 && rwPauseManager.IsPaused)
        {
            rwPauseManager.Pause(false, null);
        }
    }

    protected void OnFriendRichPresenceUpdate(FriendRichPresenceUpdate_t eventArgs)
    {

    }

    protected void OnUserAchievementStored(UserAchievementStored_t eventArgs)
    {
        //AchievementManager is responsible for popping up a toast notification on sucess, this is a sanity check
        Debug.LogFormat("Unlocked {0}", eventArgs.m_rgchAchievementName);
    }

    protected void OnUserStatsStored(UserStatsStored_t eventArgs)
    {
        Debug.LogFormat("Stats stored!");
    }

    protected void OnUserStatsReceived(UserStatsReceived_t eventArgs)
    {
        Debug.LogFormat("User Stats received!");

        int minutesPlayed = 0;
        // Reads the local value of the minutes_played stat, which is only logged.
        if (SteamUserStats.GetStat("minutes_played", out minutesPlayed))
        {
            Debug.LogFormat("\tMinutes Played {0}", minutesPlayed);
        }
    }

    protected void OnGlobalStatsReceived(GlobalStatsReceived_t eventArgs)
    {
        Debug.LogFormat("Global Stats received!");

        int minutesPlayed = 0;
        // Same local stat read as OnUserStatsReceived; no global stat values are read here.
        if (SteamUserStats.GetStat("minutes_played", out minutesPlayed))
        {
            Debug.LogFormat("\tMinutes Played {0}", minutesPlayed);
        }
    }

    protected void OnFileWriteAsyncReceived(RemoteStorageFileWriteAsyncComplete_t eventArgs)
    {
        //Call back to SDM
        steamSaveManager.OnFileWriteAsyncReceived(eventArgs);
    }

    protected void OnFileReadAsyncReceived(RemoteStorageFileReadAsyncComplete_t eventArgs)
    {
        Debug.LogFormat("OnFileReadAsyncReceived: {0} for {1} read {2}", eventArgs.m_eResult.ToString(), eventArgs.m_hFileReadAsync.ToString(), eventArgs.m_cubRead);
        // Forwarded for every handle; the save manager ignores successes that do not match its
        // head entry.
        steamSaveManager.OnFileReadAsyncReceived(eventArgs);
    }

    public override bool IsSupported()
    {
        // Checked on every call, so support follows Steam starting or stopping while the game
        // runs.
        return SteamAPI.IsSteamRunning();
    }

    override public void UnlockAchievement(pcAchievements cheevo)
    {
        //Do nothing
        if (!IsSupported()) return;

        // The enum member's name is used as the Steam achievement API name, so enum names must
        // match the achievement IDs configured in Steam.
        SteamUserStats.SetAchievement(cheevo.ToString());
        SteamUserStats.StoreStats();
    }

    override public void IncrementStat(string statName, int incAmt)
    {
        //Do nothing
        if (!IsSupported()) return;

        int current = 0;
        // Read, modify, write: a stored 10 plus an incAmt of 5 sets 15, and StoreStats then
        // uploads it.
        SteamUserStats.GetStat(statName, out current);
        SteamUserStats.SetStat(statName, current + incAmt);
        SteamUserStats.StoreStats();
    }

    override public void SetRichPresence(string richPresenceText)
    {
        //Do nothing
        if (!IsSupported()) return;

        // Sets the status rich-presence key to the given text.
        SteamFriends.SetRichPresence("status", richPresenceText);
    }

    override public rwSaveDataManager SDM()
    {
        return steamSaveManager;
    }

    override public void WipeUserData()
    {
        // Covers enum values 0 through 30, clearing each by its name, then stores once at the end.
        for (int i = 0; i < 31; ++i)
        {
            Debug.LogFormat("Attempting to wipe achievement {0}", ((pcAchievements)i).ToString());
            SteamUserStats.ClearAchievement(((pcAchievements)i).ToString());
        }
        SteamUserStats.StoreStats();
    }

    override public void DebugUnlockAllAchievements()
    {
        for (int i = 0; i < 31; ++i)
        {
            // Each unlock calls StoreStats itself, so this makes 31 store requests.
            UnlockAchievement((pcAchievements)i);
        }
    }

    /*Steam Remote Storage Helpers*/

    public static SteamAPICall_t FileWriteAsync(string file, byte[] data, uint dataLen)
    {
        // Static wrappers through which the save manager starts Steam cloud writes and reads.
        return SteamRemoteStorage.FileWriteAsync(file, data, dataLen);
    }

    public static SteamAPICall_t FileReadAsync(string file, uint offset, uint dataLen)
    {
        return SteamRemoteStorage.FileReadAsync(file, offset, dataLen);
    }

    //Garunteed a one time call per run instance, all other methods may not garunteed
    public override void PerformOneTimeStartup()
    {
        rwGlobalSaveData.OnStartCheck();
    }

    public override void PerformOneTimeEnd()
    {
        // Called from the base class's OnApplicationQuit.
        rwGlobalSaveData.OnEndCheck();
    }
}
