/// <summary>
/// An employee's stats. The six trained stats are numbered from 1 and share their numbers with
/// FriendServices (a service casts to the stat it trains); CopLevelUpWindow indexes its stat panels
/// with the value minus one. None (0) is no stat. Loyalty is not one of the six: it has no value in
/// UnitStats' indexer.
/// </summary>
public enum Characteristics
{
    None = 0,
    Strength = 1,
    Intelligence = 2,
    Speed = 3,
    Stealth = 4,
    Shooting = 5,
    Negotiation = 6,
    Loyalty = 7
}
