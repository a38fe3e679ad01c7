/*
 * Uses a camera-feed cell the cop stands on. The cop interacts with it, and then the camera pans
 * to each hidden enemy in the linked room and outlines it before returning to the cop. ShowEnemy
 * walks the enemy-phase list one match at a time and waits for each camera move before searching
 * on. Outlines stay in the shared list after the action finishes. OnPhaseEnded clears them when
 * the phase ends and then unsubscribes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraFeedTacticsAction : TacticsAction
{
    private List<OutlineEffect> outlines = new List<OutlineEffect>();

    public CameraFeedTacticsAction(Cop cop, Battle battle) :
        base(cop, battle)
    {
    }

    public override TacticsActions ActionType 
    {
        get { return TacticsActions.CameraFeed; } 
    }

    public override bool IsAvailable
    {
        get { return target == Cop && battle.grid.GetCellBy2DCoords(Cop.GridX, Cop.GridY).Content == CellContent.CameraFeed; }
    }

    protected override void OnExecute(Action callback)
    {
        Cop.BeginExecutingAction(ActionType);
        CellData cellData = battle.grid.GetCellBy2DCoords(Cop.GridX, Cop.GridY);
        int roomId = battle.StartData.GetCameraFeedData(cellData).RoomId;
        // The interaction point is one unit in front of the cell, rotated by the cell content's
        // rotation.
        Vector3 switchPos = Cop.GridWorldPosition3D + cellData.ContentRotation * Vector3.forward;
        StandUpIfNeeded(switchPos, () =>
        {
            Cop.LookAtPosition(switchPos, false, false, () =>
            {
                Cop.AnimationLibrary.Interact(() =>
                {
                    // The subscription is made before any outline is added, so every outline is
                    // cleared at the end of the phase, and the handler fires only once.
                    battle.PhaseController.OnPhaseEnded += OnPhaseEnded;
                    ShowEnemy(0, roomId, () => 
                    {
                        SitDownIfNeeded(() => Finish(callback));
                    });
                });
            });
        });
    }

    private void ShowEnemy(int index, int roomId, Action callback)
    {
        Enemy enemyToShow = null;
        // The search starts at the given index and stops at the first enemy that is hidden, not
        // arrested, alive and in the room. For example, with matches at 1 and 4, the first call
        // shows 1, the recursive call starts at 2 and shows 4, and the next call finds none.
        for(; index < battle.PhaseController.EnemyPhase.UnitsCount; ++index)
        {
            Enemy e = battle.PhaseController.EnemyPhase[index] as Enemy;
            int cellIndex = battle.grid.GetCellIndex(e.GridX, e.GridY);
            int enemyRoomId = battle.grid.CellRoomIds[cellIndex];
            if(!e.IsVisible && !e.IsArrested && !e.IsDead && enemyRoomId == roomId)
            {
                enemyToShow = e;
                break;
            }
        }
        if (enemyToShow != null)
        {
            outlines.Add(OutlineEffectManager.SetOutline(enemyToShow.gameObject, null, Enemy.OutlineColor, true));
            battle.CameraController.SetTarget(enemyToShow.transform, Vector2.zero, false, () =>
            {
                ShowEnemy(index + 1, roomId, callback);
            });
        }
        else
        {
            // Once no match is left, the camera returns to the cop and zooms back in before the
            // callback.
            battle.CameraController.SetTarget(Cop.transform, Vector2.zero, true, () => 
            { 
                battle.CameraController.IsZoomedOut = false;
                callback();
            });
        }
    }

    private void OnPhaseEnded()
    {
        battle.PhaseController.OnPhaseEnded -= OnPhaseEnded;
        ClearOutlines();
    }
     
    private void ClearOutlines()
    {
        foreach (OutlineEffect outline in outlines)
        {
            outline.ClearOutline();
        }
        outlines.Clear();
    }
}
