/*
 * Lets a carrying cop choose a cell and set down what they carry there. The chosen cell comes back
 * through SelectCarryTarget. The cop turns toward that cell and then puts down a carried unit or
 * else a box. The grid is updated for the cop before Finish spends the action point.
 */
using UnityEngine;
using System;

public class PutDownTacticsAction : TacticsAction
{
  public PutDownTacticsAction(Cop cop, Battle battle) : base(cop, battle)
  {
  }

  public override TacticsActions ActionType { get { return TacticsActions.PutDown; } }

  public override bool IsAvailable { get { return target == Cop; } }

  public override bool IsActive
  {
    get { return Cop.IsCarrying; }
  }

  protected override void OnExecute(Action callback)
  {
    battle.InputManager.SelectCarryTarget(false, (x,y) => 
    {
      // Coordinates of -1 mean no cell was chosen; nothing starts and the callback is never
      // called.
      if (x != -1 && y != -1)
      {
        Cop.BeginExecutingAction(ActionType);        
        Cop.LookAtPosition(CellData.GetCellWorldPos3D(x, y), false, true, () =>
        {
          // A carried unit takes priority; any other carried object is put down as a box.
          if (Cop.CarryingUnit)
          {
            Cop.PutDownBody(x, y, () =>
            {
              // The grid is refreshed before Finish, so the noise and action-point step see the
              // cop's new state.
              battle.Battleground.UpdateGridForCharacter(Cop);
              Finish(callback);
            });  
          }
          else
          {
            Cop.PutDownBox(x, y, () => 
            {
              battle.Battleground.UpdateGridForCharacter(Cop);
              Finish(callback);
            });
          }
        });
      }
    });
  }
}
