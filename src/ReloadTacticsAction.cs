/*
 * Reloads the cop's gun. A cop with a leg injury stands up first and sits back down afterwards.
 * The showOnCop flag chooses between two ways of offering the action: one instance appears when
 * the cop targets itself, the other appears for any target once the gun is empty.
 */
using System;

public class ReloadTacticsAction : TacticsAction
{
  private bool showOnCop;

  public ReloadTacticsAction(Cop cop, Battle battle, bool showOnCop) : base(cop, battle)
  {
    this.showOnCop = showOnCop;
  }

  public override TacticsActions ActionType { get { return TacticsActions.Reload; } }

  public override bool IsAvailable
  {
    // Example: with showOnCop false and 0 bullets it is available whatever the target; with
    // showOnCop true it needs target == Cop, however many bullets are loaded.
    get { return (target == Cop && showOnCop) || (!showOnCop && Cop.NumBulletsInGun == 0); }
  }

  public override bool IsActive
  {
    get { return !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Hand && Cop.CanReload; }
  }

  protected override void OnExecute(Action callback)
  {
    UnitOverlayInfoManager.AddMarker(Cop, OverlayMarkers.Reload);
    SoundEffectManager.PlaySound3D("TacticsReload", Cop.transform.position, 10);
    Cop.BeginExecutingAction(ActionType);
    // Order: marker and sound, stand if needed, reload animation, then the actual Reload, then sit
    // again if needed, and Finish last.
    StandIfNeeded(null, () =>
    {
      Cop.AnimationLibrary.Reload(() =>
      {
        Cop.Reload();
        SitIfNeeded(() =>
        {
          Finish(callback);
        });
      });
    });
  }

  private void StandIfNeeded(Nullable<UnityEngine.Vector3> targetPosition, Action callback)
  {
    // Only a leg injury changes the pose; the targetPosition argument has no effect here.
    if (Cop.Injury == InjuryBodyParts.Leg)
    {
      Cop.AnimationLibrary.StandUp(callback);
    }
    else
    {
      callback();
    }
  }

  protected void SitIfNeeded(Action callback)
  {
    if (Cop.Injury == InjuryBodyParts.Leg)
    {
      Cop.AnimationLibrary.SitDown(callback);
    }
    else
    {
      callback();
    }
  }
}
