/*
 * Overlay marker kinds with implicit numbers, from Miss at 0 to Trap at 33. Inserting an entry
 * would shift every later number, so order matters.
 */
using UnityEngine;

public enum OverlayMarkers
{
    Miss,
    HandInjury,
    LegInjury,
    Death,
    Stun,
    Arrest,
    Surrender,
    SafeZone,
    ForceOpen,
    LockPick,
    Triangulation,
    MoveHidden,
    MultipleGunshots,
    Patience,
    Overwatch,
    AimedShot,
    Interrogate,
    PostponeTheEnd,
    MisterFreeze,
    Reload,
    AdrenalineRush,
    Interrogated,
    Suspicious,
    Alarmed,
    Interact,
    Carry,
    Baton,
    Grenade,
    Gun,
    PepperSpray,
    Shocker,
    Taser,
    Knife,
    Trap,
}
