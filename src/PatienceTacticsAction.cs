/*
 * A self-targeted perk that spends all remaining action points now in return for a turn-start
 * step. At the next turn start the camera focuses on the cop, the Patience marker is removed, and
 * the turn continues half a second later. Finish runs half a second after execution.
 */
using System;

public class PatienceTacticsAction : TacticsAction
{
  private UnitMarker marker;

  public PatienceTacticsAction(Cop cop, Battle battle) : base(cop, battle)
  {
  }

  public override TacticsActions ActionType { get { return TacticsActions.Patience; } }

  public override bool IsAvailable { get { return target == Cop; } }

  public override bool IsActive
  {
    // Only allowed before the cop has executed any other action this turn.
    get { return CopHasSkill && Cop.IsConscious && !Cop.ExecutedActionInThisTurn; }
  }

  /// <summary>
  /// The cost equals whatever points the cop has left, so Finish ends the cop's turn.
  /// </summary>
  public override int ActionPointCost { get { return Cop.ActionPoints; } }

  protected override void OnExecute(Action callback)
  {
    Cop.BeginExecutingAction(TacticsActions.Patience);
    Cop.UsedPatience = true;
    VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
    SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position, 10);
    marker = UnitOverlayInfoManager.AddPermanentMarker(Cop, OverlayMarkers.Patience);
    // This delegate must call turnStartCallback, after a 0.5 second delay, or the turn-start
    // sequence never continues.
    Cop.RegisterActionOnTurnStar(
      turnStartCallback =>
      {
        battle.CameraController.SetTarget(Cop.transform, -battle.TacticsUI.RadialMenu.CenterOffset, false,
          () =>
          {
            marker.RemovePermanentMarker(OverlayMarkers.Patience);
            marker = null;;
            CoroutineScheduler.Invoke(turnStartCallback, 0.5f);
          });
      });
    CoroutineScheduler.Invoke(() =>
    {
      Finish(callback);
    }, 0.5f);
  }
}
