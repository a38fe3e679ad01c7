/// <summary>
/// Two resource kinds: Officer at 0 and Sniper at 1.
/// </summary>
public enum ResourceTypes
{
    Officer,
    Sniper
}
