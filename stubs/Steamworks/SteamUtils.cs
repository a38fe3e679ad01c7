// Stand-in for Steamworks.SteamUtils (Steamworks.NET): an uninitialised Steam client knows no app id.
namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return AppId_t.Invalid;
        }
    }
}
