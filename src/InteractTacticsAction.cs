/*
 * Uses a switch in the cop's cell that can still be used. The cop turns to the point in front of
 * the cell, interacts, plays the switch's sound if it has one, and the camera pans to the object
 * the switch turns on. If the alarm is not raised, some enemies become suspicious of the switch's
 * target cell. Two seconds later the camera returns to the cop, and the cop sits down. The
 * battleground then records the switch as used and the action finishes.
 */
using System;
using UnityEngine;

public class InteractTacticsAction : TacticsAction
{
    public InteractTacticsAction(Cop cop, Battle battle) :
        base(cop, battle)
    {
    }

    public override TacticsActions ActionType 
    { 
        get { return TacticsActions.Interact; } 
    }

    public override bool IsAvailable
    {
        get { return target == Cop && battle.grid.GetCellBy2DCoords(Cop.GridX, Cop.GridY).Content == CellContent.Switch && battle.Battleground.CanSwitchBeUsed(Cop.GridX, Cop.GridY); }
    }

    protected override void OnExecute(Action callback)
    {
        Cop.BeginExecutingAction(ActionType);
        CellData cellData = battle.grid.GetCellBy2DCoords(Cop.GridX, Cop.GridY);
        SwitchData switchData = battle.StartData.GetSwitchData(cellData);
        Vector3 switchPos = Cop.GridWorldPosition3D + cellData.ContentRotation * Vector3.forward;
        StandUpIfNeeded(switchPos, () =>
        {
            Cop.LookAtPosition(switchPos, false, false, () =>
            {
                Cop.AnimationLibrary.Interact(() =>
                {
                    if(!string.IsNullOrEmpty(switchData.SoundEffect))
                    {
                        SoundEffectManager.PlaySound3D(switchData.SoundEffect, switchPos, 20f);
                    }
                    ShowObject(switchData.ObjectToTurnOn, () =>
                    {
                        if(!battle.PhaseController.AlarmIsRaised)
                        {
                            for(int i = 0; i < battle.Battleground.Enemies.Count; i++)
                            {
                                Enemy e = battle.Battleground.Enemies[i] as Enemy;
                                // Only conscious enemies that are not already checking something
                                // are considered, and each is picked independently with
                                // probability 0.5.
                                if(e.IsConscious && !e.CheckingSuspicious && UnityEngine.Random.value < 0.5)
                                {
                                    e.RegisterSuspiciousActivity(switchData.TargetX, switchData.TargetY, true);
                                }
                            }
                        }
                        CoroutineScheduler.Invoke(() =>
                        {
                            battle.CameraController.SetTarget(Cop.transform, Vector2.zero, true, () =>
                            {
                                SitDownIfNeeded(() =>
                                {
                                    // The switch is recorded as used only after the camera has
                                    // returned and the cop has sat down.
                                    battle.Battleground.OnSwitchUsed(switchData.Id);
                                    Finish(callback);
                                });
                            });
                        }, 2);
                    });
                });
            });
        });
    }

    private void ShowObject(GameObject obj, Action callback)
    {
        // With no object to show, the camera stays put and the chain continues immediately.
        if (obj == null)
        {
            callback();
            return;
        }

        // Deactivating then reactivating makes Unity run the object's disable and enable callbacks
        // even if it was already active.
        obj.SetActive(false);
        obj.SetActive(true);
        battle.CameraController.SetTarget(obj.transform, Vector2.zero, false, callback);
    }
}
