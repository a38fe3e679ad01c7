/// <summary>
/// Two skin colours, with White as the default value 0.
/// </summary>
public enum SkinColors
{
    White,
    Black
}
