/*
 * Maps a tactics action to how far its noise carries and what kind of noise it is. Both switches
 * group the same actions. Melee and close-range tools are quiet with range 2. The stun grenade is
 * loud with range 7, every shooting action is a gunshot with range 15, and forcing a door open is
 * generic with range 5.
 */
using UnityEngine;

public static class NoiseTypesExtensions
{
    public static int GetNoiseRange(this TacticsActions action)
    {
        switch (action)
        {
            case TacticsActions.Baton:
            case TacticsActions.Shocker:
            case TacticsActions.Knife:
            case TacticsActions.PepperSpray:
            case TacticsActions.Taser:
                return 2;
            case TacticsActions.StunGrenade:
                return 7;
            case TacticsActions.Gun:
            case TacticsActions.ShootHand:
            case TacticsActions.ShootLeg:
            case TacticsActions.ShootTorso:
            case TacticsActions.ShootHead:
                return 15;
            case TacticsActions.ForceOpen:
                return 5;
            // Any other action gets a noise range of 0, though GetNoiseType still reports it as
            // Generic.
            default:
                return 0;
        }
    }

    public static NoiseTypes GetNoiseType(this TacticsActions action)
    {
        switch (action)
        {
            case TacticsActions.Baton:
            case TacticsActions.Shocker:
            case TacticsActions.Knife:
            case TacticsActions.PepperSpray:
            case TacticsActions.Taser:
                return NoiseTypes.Quiet;
            case TacticsActions.StunGrenade:
                return NoiseTypes.Loud;
            case TacticsActions.Gun:
            case TacticsActions.ShootHand:
            case TacticsActions.ShootLeg:
            case TacticsActions.ShootTorso:
            case TacticsActions.ShootHead:
                return NoiseTypes.Gunshot;
            case TacticsActions.ForceOpen:
                return NoiseTypes.Generic;
            default:
                return NoiseTypes.Generic;
        }
    }
}
