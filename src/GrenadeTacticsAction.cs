/*
 * Throws a stun grenade at a chosen cell between 3 and 7 cells away and stuns eligible units
 * around where it lands. The throw's impact callback applies the stun and removes one grenade from
 * the cop's items. It then finishes the action one second later, passing the landing cell along.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrenadeTacticsAction : TacticsAction
{
    /// <summary>
    /// throwEffectRange is the half-width of the square scanned around the landing cell, so 2 gives
    /// a 5 by 5 square.
    /// </summary>
    private const int throwMinRange = 3;
    private const int throwMaxRange = 7;
    private const int throwEffectRange = 2;

    public GrenadeTacticsAction(Cop cop, Battle battle) : 
        base(cop, battle)
    {
    }

    public override TacticsActions ActionType 
    {
        get { return TacticsActions.StunGrenade; } 
    }

    public override bool IsAvailable
    {
        get { return target == Cop; }
    }

    public override bool IsActive
    {
        get { return !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Hand && Cop.Items.Contains(TacticsItems.StunGrenade); }
    }

    protected override void OnExecute(Action callback)
    {
        battle.CameraController.ResetTarget();
        battle.InputManager.SelectThrowTarget(throwMinRange, throwMaxRange, throwEffectRange, (int x, int y) =>
        {
            // A -1 coordinate means no cell was chosen, so nothing is thrown.
            if (x != -1 && y != -1)
            {
                DoThrow(x, y, callback);
            }
        });
    }

    private void DoThrow(int x, int y, Action callback)
    {
        Cop.BeginExecutingAction(ActionType);
        Cop.DoThrow(x, y, throwMinRange, throwMaxRange, () =>
        {
            VibrationManager.PlayVibration(VibrationTypes.BigHit);
            DoStun(x, y);

            Cop.Items.Remove(TacticsItems.StunGrenade);
            CoroutineScheduler.Invoke(() =>
            {
                Finish(callback, null, x, y);
            }, 1f);
        }, () =>
        {
        });
    }

    private void DoStun(int x, int y)
    {
        // For example, a landing at (10,4) scans x 8 to 12 and y 2 to 6. CanGrenadeAffect then
        // drops cells the blast does not reach.
        for (int offsetX = -throwEffectRange; offsetX <= throwEffectRange; offsetX++)
        {
            for (int offsetY = -throwEffectRange; offsetY <= throwEffectRange; offsetY++)
            {
                if (battle.Battleground.CanGrenadeAffect(x, y, x + offsetX, y + offsetY, throwEffectRange))
                {
                    TacticsUnit unit = battle.Battleground.GetObjectInCell(x + offsetX, y + offsetY) as TacticsUnit;
                    // Any unit type can be stunned, not only enemies. Units are skipped if they
                    // have a torso injury, are dead, are in a safe zone, are carrying or being
                    // carried, or are arrested enemies.
                    if (unit != null && unit.Injury != InjuryBodyParts.Torso && !unit.IsDead && !unit.IsInSafeZone &&
                        !unit.IsCarrying && !unit.IsBeingCarried && !(unit is Enemy && (unit as Enemy).IsArrested))
                    {
                        UnitOverlayInfoManager.AddMarker(unit, OverlayMarkers.Grenade);
                        unit.GetStunned(2);
                    }
                }
            }
        }
    }
}
