// Stand-in for Steamworks.SteamAPI (Steamworks.NET): the game was not started through Steam.
namespace Steamworks
{
    public static class SteamAPI
    {
        // True: Steam would have to start the game again, as the game was not started through it.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return true;
        }
    }
}
