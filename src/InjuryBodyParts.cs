/// <summary>
/// Body parts that can be injured; None, at 0, means no injury.
/// </summary>
public enum InjuryBodyParts
{
    None,
    Hand,
    Leg,
    Torso,
    Head
}
