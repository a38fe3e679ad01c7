/// <summary>
/// Preset numbers of the unique characters that DispatchWindow checks by name. Employee.CharacterPreset
/// holds the number from the employee data ("character_preset"); 0 is no unique character. The
/// numbers the code names as literals (2, 3, 6, 7, 8, 10, 12) belong to other characters.
/// </summary>
public static class CharacterPreset
{
    public const int Chen = 1;
    public const int Brea = 4;
    public const int ScaredButAbove = 5;
    public const int Cindy = 9;
    public const int Strauss = 11;
    public const int Malcolm = 13;
    public const int Isabel = 14;
}
