/*
 * Kinds of tactics actions, defeats, items and skills, all with implicit numbers. Actions start at
 * Move -1, so Tools is 0. Skills start at None -1, so ForceOpen is 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public enum TacticsActions
{
    Move = -1,
    Tools,
    Baton,
    Shocker,
    Knife,
    PepperSpray,
    Taser,
    StunGrenade,
    Arrest,
    Gun,
    ShootHand,
    ShootLeg,
    ShootTorso,
    ShootHead,
    Reload,
    KillOff,
    Carry,
    Perks,
    /// <summary>
    /// ForceOpen through AdrenalineRush repeat TacticsSkills in the same order, so each of these
    /// actions equals its skill value plus 17. For example, ForceOpen is 17 here and 0 there, and
    /// AdrenalineRush is 40 here and 23 there.
    /// </summary>
    ForceOpen,
    LockPick,
    Triangulation,
    MoveHidden,
    MultipleGunshots,
    Patience,
    Overwatch,
    AimedShot,
    OrderToSurrender,
    Interrogate,
    PostponeTheEnd,
    MisterFreeze,
    HeavyHitter,
    CrossFences,
    CarryFar,
    SeeAndDisarmTraps,
    SeeFar,
    SilentShooter,
    AllCoversFull,
    Ninja,
    Evasion,
    MoveFar,
    BetterShot,
    AdrenalineRush,
    PutDown,
    TaserCartridge,
    Interact,
    OpenBackDoor,
    LightSwitch,
    CameraFeed,
    DiffuseBomb
}

public enum TacticsDefeats
{
    Generic,
    ChurchBomb,
    WarehhouseBomb
}

/// <summary>
/// Items start at None 0. Their order differs from the weapon actions above, where Knife sits
/// between Shocker and PepperSpray.
/// </summary>
public enum TacticsItems
{
    None,
    Baton,
    Shocker,
    PepperSpray,
    Taser,
    TaserCartridge,
    StunGrenade
}

public enum TacticsSkills
{
    None = -1,
    ForceOpen,
    LockPick,
    Triangulation,
    MoveHidden,
    MultipleGunshots,
    Patience,
    Overwatch,
    AimedShot,
    OrderToSurrender,
    Interrogate,
    PostponeTheEnd,
    MisterFreeze,
    HeavyHitter,
    CrossFences,
    CarryFar,
    SeeAndDisarmTraps,
    SeeFar,
    SilentShooter,
    AllCoversFull,
    Ninja,
    Evasion,
    MoveFar,
    BetterShot,
    AdrenalineRush
}
