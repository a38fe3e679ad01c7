/*
 * A self-targeted perk that adds five turns to a level that has a turn limit, usable once per
 * battle. It refreshes the top panel's turns-left display right away, and after one second ends
 * the action at a cost of one action point.
 */
using System;

public class PostponeTacticsAction : TacticsAction
{
  public PostponeTacticsAction(Cop cop, Battle battle) : base(cop, battle)
  {
  }

  public override TacticsActions ActionType { get { return TacticsActions.PostponeTheEnd; } }

  public override bool IsAvailable
  {
    get { return target == Cop; }
  }

  public override bool IsActive
  {
    // MaxTurnsCount > 0 requires a turn limit to exist; PostponeUsed limits the perk to a single
    // use.
    get { return Cop.Skills.Contains(TacticsSkills.PostponeTheEnd) && battle.PhaseController.MaxTurnsCount > 0 && !battle.PhaseController.PostponeUsed; }
  }

  public override bool ShouldBeRed
  {
    // Once used, the entry is drawn red as well as being inactive.
    get { return battle.PhaseController.PostponeUsed; }
  }

  protected override void OnExecute(Action callback)
  {
    Cop.BeginExecutingAction(ActionType);
    TacticsCallOuts.Postpone(Cop);
    battle.PhaseController.PostponeTheEnd(5);
    // The turns-left display is updated here because PostponeTheEnd itself is not shown to refresh
    // it.
    battle.TacticsUI.TopPanel.SetTurnsLeft(battle.PhaseController.TurnsLeft, battle.PhaseController.AlarmIsRaised);
    CoroutineScheduler.Invoke(() =>
    {
      Cop.EndExecutingAction(1);
    }, 1f);
  }
}
