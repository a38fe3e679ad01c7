// Stand-in for Steamworks.CallResult<T> (Steamworks.NET): keeps the handler for the result of one Steam call; with Steam not running, no call is made and no result comes.
namespace Steamworks
{
    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate func;
        private SteamAPICall_t hAPICall = SteamAPICall_t.Invalid;

        private CallResult(APIDispatchDelegate func)
        {
            this.func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        // A null handler keeps the one given before.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
                this.func = func;
            this.hAPICall = hAPICall;
        }
    }
}
