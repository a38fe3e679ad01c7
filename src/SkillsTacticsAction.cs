/*
 * Groups the cop's perk actions under one Perks entry. The constructor builds a fixed list of
 * sub-actions, each of which decides on its own whether it can be used. The group counts as active
 * when at least one sub-action is fully enabled. Executing the group does nothing, because the
 * sub-actions are the ones that get run.
 */
using System;
using System.Collections.Generic;

public class SkillsTacticsAction : TacticsAction
{
  public SkillsTacticsAction(Cop cop, Battle battle) : base(cop, battle)
  {
    SubActions = new List<TacticsAction>();
    // Two gunshot variants are built with opposite flag pairs.
    SubActions.Add(new GunshotTacticsAction(cop, battle, true, false));
    SubActions.Add(new GunshotTacticsAction(cop, battle, false, true));
    SubActions.Add(new ForceOpenTacticsAction(cop, battle));
    SubActions.Add(new LockPickTacticsAction(cop, battle));
    SubActions.Add(new OrderToSurrenderTacticsAction(cop, battle));
    SubActions.Add(new TriangulationTacticsAction(cop, battle));
    SubActions.Add(new OverwatchTacticsAction(cop, battle));
    SubActions.Add(new MoveHiddenTacticsAction(cop, battle));
    SubActions.Add(new PatienceTacticsAction(cop, battle));
    SubActions.Add(new InterrogationTacticsAction(cop, battle));
    SubActions.Add(new MisterFreezeTacticsAction(cop, battle));
    SubActions.Add(new PostponeTacticsAction(cop, battle));
  }

  /// <summary>
  /// The group is always listed, but IsActive below can still grey it out.
  /// </summary>
  public override bool IsAvailable { get { return true; } }

  public override bool IsActive
  {
    get
    {
      foreach (var action in SubActions)
      {
        // IsEnabled combines availability, activity and tutorial state, so one usable perk is
        // enough to enable the group.
        if (action.IsEnabled)
        {
          return true;
        }
      }

      return false;
    }
  }

  public override TacticsActions ActionType { get { return TacticsActions.Perks; } }

  protected override void OnExecute(Action callback)
  {
  }
}
