/// <summary>
/// Steps of GameSettings.FXQuality as int constants, for comparing with that int.
/// </summary>
public static class QualitySetting
{
    public const int Minimum = 0;
    public const int Medium = 1;
}
