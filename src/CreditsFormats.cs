/// <summary>
/// How a credits line is set, read by name from the credits data ("type"). 0, the default for a
/// missing or unknown type, is plain text.
/// </summary>
public enum CreditsFormats
{
    Small = 1,
    Bold = 2
}
