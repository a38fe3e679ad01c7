// Stand-in for SteamManager (the helper component shipped with Steamworks.NET): Steam isn't running here, so it is never initialised.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return false; }
    }
}
