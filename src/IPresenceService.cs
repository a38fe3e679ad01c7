/// <summary>
/// Contract with one method for refreshing presence status.
/// </summary>
public interface IPresenceService
{
    void UpdatePresence();
}
