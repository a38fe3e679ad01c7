/// <summary>
/// What a text quest outcome does to the cop, read by name from the text quest data: InjuryNM
/// deals N to M points of injury.
/// </summary>
public enum CrimeResultInjury
{
    None,
    Injury12,
    Injury34,
    Injury56,
    Dead
}
