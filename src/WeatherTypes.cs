/// <summary>
/// Weather kinds: None at 0, plus rain and snow.
/// </summary>
public enum WeatherTypes
{
    None,
    Rain,
    Snow
}
