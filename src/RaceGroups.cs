/// <summary>
/// Three race groups, with Caucasian as the default value 0.
/// </summary>
public enum RaceGroups
{
    Caucasian,
    African,
    Asian
}
