/// <summary>
/// How an enemy (or a disloyal cop) spends its turn. Passive is value 0, the stance every enemy
/// returns to after its turn.
/// </summary>
public enum AIBehaviours
{
    Passive,
    Careful,
    Offensive
}
