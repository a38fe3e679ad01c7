/*
 * Vibration pattern kinds with implicit numbers, from BigHit at 0 to UIConfirm at 18. Inserting an
 * entry would shift every later number, so order matters.
 */
using UnityEngine;

/// <summary>
/// Base vibration types
/// </summary>
public enum VibrationTypes
{
    BigHit,
    MediumHit,
    SmallHit,
    LowFrequency,
    HighFrequency,
    HeartBeat,
    CarEngine,
    Stress,
    SmallHit2,
    LightNotice,
    HardNotice,
    PerkUsed,
    Shot,
    Miss,
    LightHit,
    ExtremeHit,
    LargeHit,
    LargeHit2,
    UIConfirm
}
