/// <summary>
/// Why Jack is arrested at the end of a day; None means he is not.
/// </summary>
public enum ArrestReasons
{
    None,
    TooFewCops
}
