/*
 * Groups the baton, taser, shocker and pepper spray attacks as sub-actions of one Tools entry. It
 * is available only for a living enemy target with at least one sub-action available, and active
 * only while the cop carries no one. Executing the group itself has no effect.
 */
using System;
using System.Collections.Generic;

public class ToolsTacticsAction : TacticsAction
{
  public override TacticsActions ActionType => TacticsActions.Tools;

  public override bool IsAvailable
  {
    get
    {
      if (!this.TargetIsAliveEnemy)
        return false;
      foreach (TacticsAction subAction in this.SubActions)
      {
        if (subAction.IsAvailable)
          return true;
      }
      return false;
    }
  }

  public override bool IsActive => this.Cop.CarryingUnit == null;

  public ToolsTacticsAction(Cop cop, Battle battle)
    : base(cop, battle)
  {
    this.SubActions = new List<TacticsAction>();
    this.SubActions.Add((TacticsAction) new BatonAttackTacticsAction(cop, battle));
    this.SubActions.Add((TacticsAction) new TaserAttackTacticsAction(cop, battle));
    this.SubActions.Add((TacticsAction) new ShockerAttackTacticsAction(cop, battle));
    this.SubActions.Add((TacticsAction) new PepperSprayTacticsAction(cop, battle));
  }

  protected override void OnExecute(Action callback)
  {
  }
}
