/// <summary>
/// Localizes a characteristic's title by its enum name, and its description by that name plus
/// Description.
/// </summary>
public static class CharacteristicsExtensions
{
    public static string GetTitle(this Characteristics c)
    {
        return TextDatabase.Localize(c.ToString());
    }

    public static string GetDescription(this Characteristics c)
    {
        return TextDatabase.Localize(c + "Description");
    }
}
