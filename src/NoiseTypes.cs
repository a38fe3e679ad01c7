/// <summary>
/// Noise kinds, numbered from Generic at 0 to Gunshot at 3.
/// </summary>
public enum NoiseTypes
{
    Generic,
    Loud,
    Quiet,
    Gunshot
}
