/// <summary>
/// Whether an employee's day-off reason is true, read by name from the day-off data ("severity").
/// 0, the default for a missing severity, is a reason that is not the truth.
/// </summary>
public enum DayOffReasonSeverity
{
    Truth = 1
}
