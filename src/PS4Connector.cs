/// <summary>
/// Presence service with an empty update method, plus a nested six-state availability enum.
/// </summary>
public class PS4Connector : UnityEngine.MonoBehaviour, IPresenceService
{
    public enum PS4NPAvailability
    {
        Available,
        NotSignedUp,
        RequiredPatch,
        NetworkError,
        AgeRestriction,
        Other
    }

    void IPresenceService.UpdatePresence()
    {
    }
}
