/// <summary>
/// Progress of a backlog message. No progress is set anywhere yet, so a message keeps None, which
/// the save stores by name.
/// </summary>
public enum BacklogItemProgress
{
    None
}
