/// <summary>
/// Steps of GameSettings.FXQuality, stored there as an int (2 is the default, high).
/// </summary>
public enum FXQuality
{
    Low = 0,
    High = 2
}
