// Stand-in for the Steamworks platform service: ids, handles, results and the callback structs the
// game listens for.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8,
        k_EResultFileNotFound = 9
    }

    public struct AppId_t : System.IEquatable<AppId_t>
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
        public override bool Equals(object other) { return other is AppId_t && Equals((AppId_t)other); }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }

        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct CSteamID : System.IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }

        public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
        public static bool operator !=(CSteamID x, CSteamID y) { return x.m_SteamID != y.m_SteamID; }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID && Equals((CSteamID)other); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct SteamAPICall_t : System.IEquatable<SteamAPICall_t>
    {
        /// <summary>
        /// Invalid has all bits set here, unlike Steamworks, where the invalid call handle is 0.
        /// </summary>
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0xFFFFFFFFFFFFFFFF);
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }

        public static bool operator ==(SteamAPICall_t x, SteamAPICall_t y) { return x.m_SteamAPICall == y.m_SteamAPICall; }
        public static bool operator !=(SteamAPICall_t x, SteamAPICall_t y) { return x.m_SteamAPICall != y.m_SteamAPICall; }
        public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
        public override bool Equals(object other) { return other is SteamAPICall_t && Equals((SteamAPICall_t)other); }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
        public override string ToString() { return m_SteamAPICall.ToString(); }
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct FriendRichPresenceUpdate_t
    {
        public CSteamID m_steamIDFriend;
        public AppId_t m_nAppID;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public bool m_bGroupAchievement;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    /// <summary>
    /// Empty here, unlike Steamworks, where it carries the game id and a result.
    /// </summary>
    public struct GlobalStatsReceived_t
    {
    }

    public struct RemoteStorageFileWriteAsyncComplete_t
    {
        public EResult m_eResult;
    }

    public struct RemoteStorageFileReadAsyncComplete_t
    {
        public SteamAPICall_t m_hFileReadAsync;
        public EResult m_eResult;
        public uint m_nOffset;
        public uint m_cubRead;
    }
}
