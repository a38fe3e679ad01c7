// Stand-in for the Steamworks.NET handle and id types (AppId_t, CGameID, CSteamID, SteamAPICall_t, SteamLeaderboard_t, SteamLeaderboardEntries_t): plain numbers.
namespace Steamworks
{
    /// <summary>
    /// Steamworks.NET's handle types also compare with == and convert to and from their numbers;
    /// these stubs only hold the number.
    /// </summary>
    public struct AppId_t
    {
        public static readonly AppId_t Invalid = new AppId_t(0);

        internal readonly uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that.m_GameID;
        }
    }

    public struct CSteamID
    {
        internal ulong m_SteamID;
    }

    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t();

        internal ulong m_SteamAPICall;
    }

    public struct SteamLeaderboard_t
    {
        internal ulong m_SteamLeaderboard;

        public override string ToString()
        {
            return m_SteamLeaderboard.ToString();
        }
    }

    public struct SteamLeaderboardEntries_t
    {
        internal ulong m_SteamLeaderboardEntries;

        public override string ToString()
        {
            return m_SteamLeaderboardEntries.ToString();
        }
    }
}
