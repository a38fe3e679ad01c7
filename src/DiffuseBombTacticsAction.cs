/*
 * Attempts to defuse a bomb that is still armed in the cop's own cell. The success chance is read
 * from the cop once, at construction. Execution turns the cop to the front of the cell and plays
 * the interaction; the bomb then attempts the defusal and a miss marker is shown if it exploded.
 */
using UnityEngine;

public class DiffuseBombTacticsAction : CloseRangeTacticsAction
{
    public DiffuseBombTacticsAction(Cop cop, Battle battle) : 
        base(cop, battle)
    {
        Chance = cop.GetDiffuseBombChance();
    }

    public override TacticsActions ActionType 
    { 
        get { return TacticsActions.DiffuseBomb; } 
    }

    public override bool IsAvailable
    {
        get
        {
            TacticsBomb bomb = battle.Battleground.GetBomb(Cop.GridX, Cop.GridY);
            return (target == Cop && bomb != null && !bomb.IsDefused);
        }
    }

    protected override void OnExecute(System.Action callback)
    {
        Cop.BeginExecutingAction(ActionType);
        TacticsBomb bomb = battle.Battleground.GetBomb(Cop.GridX, Cop.GridY);
        CellData cellData = battle.grid.GetCellBy2DCoords(Cop.GridX, Cop.GridY);
        Vector3 switchPos = Cop.GridWorldPosition3D + cellData.ContentRotation * Vector3.forward;
        StandUpIfNeeded(switchPos, () =>
        {
            Cop.LookAtPosition(switchPos, false, false, () =>
            {
                Cop.AnimationLibrary.Interact(() =>
                {
                    bomb.TryToDiffuse(Cop);
                    if(bomb.IsExploded)
                    {
                        UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Miss);
                    }
                    // The mission state is re-evaluated after every attempt, whether the bomb was
                    // defused or exploded.
                    battle.CheckMissionState();
                    SitDownIfNeeded(() => Finish(callback));
                });
            });
        });
    }
}
