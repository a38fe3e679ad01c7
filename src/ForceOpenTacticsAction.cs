/*
 * Breaks open a closed door or window beside the cop. After the perk feedback, it finds the edge,
 * and the cop stands and turns toward it. The break animation then reports two separate events.
 * The impact registers noise, breaks the edge and reveals any enemies it exposes; the animation
 * end sits the cop down. The flags enemiesShown and actionComplete let whichever branch finishes
 * last end the action, charging one point, and call the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ForceOpenTacticsAction : TacticsAction
{
    public ForceOpenTacticsAction(Cop cop, Battle battle) :
        base(cop, battle)
    {
    }

    public override TacticsActions ActionType
    {
        get { return TacticsActions.ForceOpen; }
    }

    public override bool IsAvailable
    {
        get { return target == Cop; }
    }

    public override bool IsActive
    {
        // Requires the skill, free hands, no leg or torso injury, and a door or window the cop can
        // interact with from its current cell.
        get { return CopHasSkill && !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Leg && Cop.Injury != InjuryBodyParts.Torso && CanOpenDoorOrWindow(); }
    }

    protected override void OnExecute(Action callback)
    {
        VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
        SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position, 10f);
        int edgeIndex = battle.grid.GetClosedWindowDoorEdgeIndexAroundCell(Cop.GridX, Cop.GridY);
        Vector3 edgePosition = battle.grid.GetEdgeByIndex(edgeIndex).GetWorldPosition3D();
        Cop.BeginExecutingAction(ActionType);
        // Each branch sets its own flag and then checks the other's, so the branch that completes
        // second, in either order, is the one that finishes.
        bool enemiesShown = false;
        bool actionComplete = false;
        StandUpIfNeeded(edgePosition, () =>
        {
            Cop.LookAtPosition(edgePosition, false, false, () =>
            {
                BreakAnimation(() =>
                {
                    battle.Battleground.RegisterNoise(Cop.GridX, Cop.GridY, NoiseTypes.Generic, ActionType.GetNoiseRange());
                    battle.Battleground.BreakDoorOrWindow(edgeIndex, Cop, (List<TacticsObject> enemies) =>
                    {
                        Cop.ShowDiscoveredObjects(enemies, 0, () =>
                        {
                            enemiesShown = true;
                            if(actionComplete && Cop.IsExecutingAction)
                            {
                                Cop.EndExecutingAction(1);
                                callback();
                            }
                        });
                    });
                }, () =>
                {
                    SitDownIfNeeded(() =>
                    {
                        actionComplete = true;
                        if (enemiesShown && Cop.IsExecutingAction)
                        {
                            Cop.EndExecutingAction(1);
                            callback();
                        }
                    });
                });
            });
        });
    }

    private void BreakAnimation(Action callback, Action endCallback)
    {
        // The edge index is looked up the same way as in OnExecute. A closed door gets the door
        // animation plus its impact sound, and any other edge gets the window animation.
        int edgeIndex = battle.grid.GetClosedWindowDoorEdgeIndexAroundCell(Cop.GridX, Cop.GridY);
        EdgeTypes edge = battle.grid.Edges[edgeIndex];
        if (edge == EdgeTypes.DoorClosed)
        {
            Cop.AnimationLibrary.BreakDoor( () => 
            {
                SoundEffectManager.PlaySound3D("TacticsBreakDoor", Cop.transform.position, 10f);
                callback();
            }, endCallback);
        }
        else
        {
            Cop.AnimationLibrary.BreakWindow(callback, endCallback);
        }
    }

    private bool CanOpenDoorOrWindow()
    {
        return battle.Battleground.GetNormalInteractiveDoorOrWindowForUnit(Cop.GridX, Cop.GridY) != null;
    }
}
