/*
 * A self-targeted perk that puts the cop on overwatch. Executing it registers the cop with the
 * phase controller, shows a lasting marker, and after half a second ends the action by spending
 * all of the cop's remaining action points. The phase controller is given ClearOverwatch so it can
 * remove that marker later.
 */
using System;

public class OverwatchTacticsAction : TacticsAction
{
  private UnitMarker marker;

  public OverwatchTacticsAction(Cop cop, Battle battle) : base(cop, battle)
  {
  }

  public override TacticsActions ActionType { get { return TacticsActions.Overwatch; } }

  public override bool IsAvailable { get { return target == Cop; } }

  public override bool IsActive
  {
    // Needs the skill, free hands, no hand injury and at least one bullet, which are the same cop
    // conditions Overwatch.CanShoot checks before firing.
    get { return CopHasSkill && !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Hand && Cop.NumBulletsInGun > 0; }
  }

  protected override void OnExecute(Action callback)
  {
    Cop.BeginExecutingAction(ActionType);
    battle.PhaseController.RegisterOverwatch(Cop, ClearOverwatch);
    VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
    SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position, 10);
    marker = UnitOverlayInfoManager.AddPermanentMarker(Cop, OverlayMarkers.Overwatch);
    CoroutineScheduler.Invoke(() =>
    {
      // Passes all of the cop's current action points, which ends the turn's remaining actions.
      Cop.EndExecutingAction(Cop.ActionPoints);
      callback();
    }, 0.5f);
  }

  private void ClearOverwatch()
  {
    marker.RemovePermanentMarker(OverlayMarkers.Overwatch);
    marker = null;
  }
}
