/*
 * A close-range shocker attack that stuns an enemy for three turns and uses up the shocker item.
 * The cop stands or leaves half cover, faces the target, and plays the attack. The first animation
 * callback applies the effect and stun, and the second one registers quiet noise, restores the
 * pose, removes the item and spends action points.
 */
using System;

public class ShockerAttackTacticsAction : CloseRangeTacticsAction
{
  public ShockerAttackTacticsAction(Cop cop, Battle battle) : base(cop, battle)
  {
  }

  public override TacticsActions ActionType { get { return TacticsActions.Shocker; } }

  /// <summary>
  /// Needs the target to be in close range and also stunnable (alive, not carried, no torso injury,
  /// not arrested).
  /// </summary>
  public override bool IsAvailable { get { return TargetIsCloseRange && TargetCanBeStunned; } }

  public override bool IsActive
  {
    get
    {
      return !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Hand && Cop.Items.Contains(TacticsItems.Shocker);
    }
  }

  protected override void OnExecute(Action callback)
  {
    Cop.BeginExecutingAction(ActionType);
    StandUpIfNeeded(target.transform.position, () =>
    {
      Cop.LookAtPosition(target.transform.position, false, false, () =>
      {
        Cop.AnimationLibrary.ShockerAttack(() => 
        {
          VibrationManager.PlayVibration(VibrationTypes.HighFrequency);
          (target as Enemy).TaserShockEffect.gameObject.SetActive(true);
          SoundEffectManager.PlaySound3D("TacticsShocker", Cop.transform.position, 10);
          UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Shocker);
          (target as Enemy).GetStunned(3);
        }, 
        () =>
        {
          battle.Battleground.RegisterNoise(Cop.GridX, Cop.GridY, NoiseTypes.Quiet, NoiseTypesExtensions.GetNoiseRange(ActionType));
          SitDownIfNeeded(() => 
          {
            Cop.Items.Remove(TacticsItems.Shocker);
            // Ends the action directly instead of through Finish, so the quiet noise above is the
            // only noise registered.
            Cop.EndExecutingAction(ActionPointCost);
            callback();
          });
        });
      });
    });
  }
}
