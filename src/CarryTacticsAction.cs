/*
 * Lets the cop pick up a unit or a loot box from one of the four orthogonally adjacent cells.
 * Whether the action is usable is worked out when a target is set and cached in isActive, not
 * recomputed on each read. On execution the player chooses a cell, and the cop stands up, turns
 * and picks the object up. The grid is then refreshed for the cop and the action finishes.
 */
using System;
using UnityEngine;

public class CarryTacticsAction : TacticsAction 
{
    private bool isActive;

    public CarryTacticsAction(Cop cop, Battle battle) :
        base(cop, battle)
    {
    }

    public override bool IsAvailable
    {
        get { return target == Cop; }
    }

    public override bool IsActive
    {
        get { return isActive; } 
    }

    public override TacticsActions ActionType 
    {
        get { return TacticsActions.Carry; } 
    }

    public override void SetTarget(TacticsObject target)
    {
        base.SetTarget(target);
        if (target == Cop)
        {
            // The action is usable only if the cop is not already carrying, has enough action
            // points and is uninjured, and at least one neighbouring cell passes the
            // battleground's CanPickup test.
            isActive = !Cop.IsCarrying && Cop.ActionPoints >= ActionPointCost && Cop.Injury == InjuryBodyParts.None &&
                        (CanPickup(1, 0) || CanPickup(-1, 0) || CanPickup(0, 1) || CanPickup(0, -1));
        }
        else
        {
            isActive = false;
        }
    }

    protected override void OnExecute(Action callback)
    {
        battle.InputManager.SelectCarryTarget(true, (int x, int y) =>
        {
            // A -1 coordinate means no cell was chosen; then no action begins and the callback is
            // not called.
            if (x != -1 && y != -1)
            {
                TacticsObject obj = battle.Battleground.GetObjectInCell(x, y);
                Cop.BeginExecutingAction(ActionType);
                StandUpIfNeeded(obj.transform.position, () =>
                {
                    Cop.LookAtPosition(obj.transform.position, false, true, () =>
                    {
                        Pickup(obj, () =>
                        {
                            battle.Battleground.UpdateGridForCharacter(Cop);
                            Finish(callback);
                        });
                    });
                });
            }
        });
    }

    private void Pickup(TacticsObject obj, Action callback)
    {
        // Anything that is not a unit is handled as a loot box.
        if (obj is TacticsUnit)
        {
            Cop.PickUp(obj as TacticsUnit, callback);
        }
        else
        {
            Cop.PickUpBox(obj as TacticsLootBox, callback);
        }
    }

    private bool CanPickup(int xOffset, int yOffset)
    {
        return battle.Battleground.CanPickup(Cop.GridX, Cop.GridY, Cop.GridX + xOffset, Cop.GridY + yOffset);
    }
}
