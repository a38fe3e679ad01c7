// Stand-in for Steamworks.SteamFriends (Steamworks.NET): an uninitialised Steam client knows no names.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return "";
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return "";
        }
    }
}
