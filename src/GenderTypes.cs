/// <summary>
/// Two gender values; Male is 0 and therefore the default.
/// </summary>
public enum GenderTypes
{
    Male,
    Female
}
