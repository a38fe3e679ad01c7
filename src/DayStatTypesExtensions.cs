/// <summary>
/// Formats a localized "Description" text for the stat with its count.
/// </summary>
public static class DayStatTypesExtensions
{
    public static string GetDescription(this DayStatTypes t, int count)
    {
        return string.Format(TextDatabase.Localize(t + "Description"), count);
    }
}
