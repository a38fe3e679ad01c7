/// <summary>
/// Resource kinds numbered 0 to 2, one more entry than the two in ResourceTypes.
/// </summary>
public enum OldResourceTypes
{
    Officer,
    Swat,
    PaddyWagon
}
