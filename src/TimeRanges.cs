/// <summary>
/// Time ranges: NotRandom at 0, then all-day, work and after-work spans.
/// </summary>
public enum TimeRanges
{
    NotRandom,
    AllDay,
    Work,
    AfterWork
}
