/// <summary>
/// Progress of a backlog message. No progress value is set anywhere yet, so a message keeps the
/// default 0.
/// </summary>
public enum BacklogItemProgress
{
}
