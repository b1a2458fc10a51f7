// Stand-in for the Steamworks platform service: one local user, callbacks queued by the service
// calls and delivered by RunCallbacks, achievements, stats and rich presence kept in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static bool initialized;
        private static List<Action> pending = new List<Action>();
        private static readonly List<string> errors = new List<string>();

        /// <summary>
        /// Always succeeds here, unlike Steamworks, where Init returns false when the Steam client
        /// is not running or the app cannot be identified.
        /// </summary>
        public static bool Init()
        {
            initialized = true;
            return true;
        }

        public static void Shutdown()
        {
            initialized = false;
            pending.Clear();
        }

        /// <summary>
        /// Reports only whether Init has been called since the last Shutdown, not whether a Steam
        /// client process exists.
        /// </summary>
        public static bool IsSteamRunning() { return initialized; }

        public static string[] GetAllErrors() { return errors.ToArray(); }

        // Delivers what was queued before this call; anything queued by a handler waits for the next.
        public static void RunCallbacks()
        {
            if (!initialized || pending.Count == 0) return;
            List<Action> now = pending;
            pending = new List<Action>();
            for (int i = 0; i < now.Count; i++) now[i]();
        }

        internal static void Post<T>(T value) { pending.Add(() => Callback<T>.Dispatch(value)); }

        // Host/test: back to a fresh, uninitialised service (files on disk stay).
        public static void Reset()
        {
            Shutdown();
            errors.Clear();
            CallbackRegistry.Clear();
            SteamFriends.Reset();
            SteamUserStats.Reset();
            SteamRemoteStorage.Reset();
        }
    }

    internal static class CallbackRegistry
    {
        internal static readonly List<Action> clearers = new List<Action>();

        internal static void Clear()
        {
            for (int i = 0; i < clearers.Count; i++) clearers[i]();
        }
    }

    public sealed class Callback<T> : IDisposable
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();
        private DispatchDelegate func;

        static Callback() { CallbackRegistry.clearers.Add(() => registered.Clear()); }

        private Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> cb = new Callback<T>(func);
            registered.Add(cb);
            return cb;
        }

        public void Unregister() { registered.Remove(this); }
        public void Dispose() { Unregister(); func = null; }

        internal static void Dispatch(T value)
        {
            Callback<T>[] now = registered.ToArray();
            for (int i = 0; i < now.Length; i++)
            {
                if (now[i].func != null) now[i].func(value);
            }
        }
    }

    public static class SteamUser
    {
        /// <summary>
        /// Always the fixed id 1 here, not a real account id.
        /// </summary>
        public static CSteamID GetSteamID() { return SteamFriends.LocalUser; }
    }

    public static class SteamUtils
    {
        public static AppId_t AppId = new AppId_t(0);

        public static AppId_t GetAppID() { return AppId; }

        // Host/test: the user opens or closes the overlay; GameOverlayActivated_t follows on RunCallbacks.
        public static void SimulateOverlay(bool active)
        {
            GameOverlayActivated_t t;
            t.m_bActive = (byte)(active ? 1 : 0);
            SteamAPI.Post(t);
        }
    }

    public static class SteamFriends
    {
        internal static readonly CSteamID LocalUser = new CSteamID(1);
        private static readonly Dictionary<string, string> richPresence = new Dictionary<string, string>();

        /// <summary>
        /// The operating system's user name stands in for the Steam display name.
        /// </summary>
        public static string PersonaName = Environment.UserName;

        public static string GetPersonaName() { return PersonaName; }

        /// <summary>
        /// Accepts a key or value of any length here, while Steamworks returns false when one is
        /// too long or too many keys are set.
        /// </summary>
        public static bool SetRichPresence(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            if (string.IsNullOrEmpty(value)) richPresence.Remove(key);
            else richPresence[key] = value;
            FriendRichPresenceUpdate_t t;
            t.m_steamIDFriend = LocalUser;
            t.m_nAppID = SteamUtils.GetAppID();
            SteamAPI.Post(t);
            return true;
        }

        // Only the local user's presence is known here.
        public static string GetFriendRichPresence(CSteamID steamIDFriend, string key)
        {
            string v;
            if (steamIDFriend != LocalUser || !richPresence.TryGetValue(key, out v)) return string.Empty;
            return v;
        }

        internal static void Reset()
        {
            richPresence.Clear();
            PersonaName = Environment.UserName;
        }
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        private static readonly HashSet<string> unlockedSinceStore = new HashSet<string>();
        private static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
        private static bool statsReceived;

        private static ulong GameId { get { return new CGameID(SteamUtils.GetAppID()).m_GameID; } }

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.IsSteamRunning()) return false;
            // Stats count as received at once, so achievement and stat calls work before
            // UserStatsReceived_t is delivered, while in Steamworks they fail until that callback
            // arrives.
            statsReceived = true;
            UserStatsReceived_t t;
            t.m_nGameID = GameId;
            t.m_eResult = EResult.k_EResultOK;
            t.m_steamIDUser = SteamFriends.LocalUser;
            SteamAPI.Post(t);
            return true;
        }

        public static bool SetAchievement(string name)
        {
            // Any non-empty name is accepted here, while Steamworks returns false for an
            // achievement not defined for the app.
            if (!statsReceived || string.IsNullOrEmpty(name)) return false;
            bool had;
            if (!achievements.TryGetValue(name, out had) || !had) unlockedSinceStore.Add(name);
            achievements[name] = true;
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            if (!statsReceived || string.IsNullOrEmpty(name)) return false;
            achievements[name] = false;
            unlockedSinceStore.Remove(name);
            return true;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = false;
            if (!statsReceived || string.IsNullOrEmpty(name)) return false;
            achievements.TryGetValue(name, out achieved);
            return true;
        }

        public static bool SetStat(string name, int data)
        {
            if (!statsReceived || string.IsNullOrEmpty(name)) return false;
            intStats[name] = data;
            return true;
        }

        // A stat never set reads 0 once the current stats have been requested.
        public static bool GetStat(string name, out int data)
        {
            data = 0;
            if (!statsReceived || string.IsNullOrEmpty(name)) return false;
            intStats.TryGetValue(name, out data);
            return true;
        }

        // UserStatsStored_t, then one UserAchievementStored_t per achievement unlocked since the last store.
        public static bool StoreStats()
        {
            if (!statsReceived) return false;
            UserStatsStored_t stored;
            stored.m_nGameID = GameId;
            stored.m_eResult = EResult.k_EResultOK;
            SteamAPI.Post(stored);
            foreach (string name in unlockedSinceStore)
            {
                UserAchievementStored_t a;
                a.m_nGameID = GameId;
                a.m_bGroupAchievement = false;
                a.m_rgchAchievementName = name;
                a.m_nCurProgress = 0;
                a.m_nMaxProgress = 0;
                SteamAPI.Post(a);
            }
            unlockedSinceStore.Clear();
            return true;
        }

        internal static void Reset()
        {
            achievements.Clear();
            unlockedSinceStore.Clear();
            intStats.Clear();
            floatStats.Clear();
            statsReceived = false;
        }
    }
}
