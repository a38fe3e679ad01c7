/// <summary>
/// The game's achievements. Each name is the achievement's id in the store (SteamConnector checks
/// every name with Enum.GetNames), so a name must not be changed.
/// </summary>
public enum Achievements
{
    ANewBroom,
    AllCop,
    AvanesTheDripper,
    CaesarTheMerciful,
    FriedChicken,
    GangOver,
    Headshot,
    JusticeForAll,
    LikeAPoliceChief,
    MadeInAbyss,
    YourOnlyPrinciple,
    YouveTalkedEnough
}
