/// <summary>
/// Unique characters compared with Employee.CharacterPreset as (int); the numbers continue those
/// of CharacterPreset.
/// </summary>
public enum CharacterPresets
{
    Mumbler = 15
}
