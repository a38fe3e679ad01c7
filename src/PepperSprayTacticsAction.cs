/// <summary>
/// Stuns a reachable enemy for three turns and uses up the cop's pepper spray item. Reach is worked
/// out in SetTarget with a two-cell shot check, and the result is cached in isActive. IsActive
/// combines that cached value with owning the item. AdditionalInfo shows a localized distance
/// warning when the action is inactive and the target is outside that range.
/// </summary>
public class PepperSprayTacticsAction : TacticsAction
{
  /// <summary>
  /// Recomputed on every SetTarget, so it is false until a target has been set.
  /// </summary>
  private bool isActive;
  public PepperSprayTacticsAction(Cop cop, Battle battle) : base(cop, battle)
  {
  }

  public override TacticsActions ActionType { get { return TacticsActions.PepperSpray; } }

  public override bool IsAvailable { get { return TargetCanBeStunned; } }

  public override bool IsActive
  {
    get { return isActive && Cop.Items.Contains(TacticsItems.PepperSpray); }
  }

  public override string AdditionalInfo
  {
    get
    {
      // The range check is repeated here because IsActive can also be false just for a missing
      // item; the warning only appears when range is the reason.
      if (!IsActive && !battle.Battleground.CanShoot(Cop, target as TacticsUnit, 2))
      {
        return TextDatabase.Localize("PepperSprayDistanceWarning");
      }
      return null;
    }
  }

  public override void SetTarget(TacticsObject target)
  {
    base.SetTarget(target);
    // Carrying or a hand injury blocks the spray; the range check runs only when neither applies.
    isActive = !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Hand;
    if (isActive)
    {
      bool canShoot = battle.Battleground.CanShoot(Cop, target as TacticsUnit, 2);
      isActive = isActive && canShoot;
    }
  }

  protected override void OnExecute(System.Action callback)
  {
    var enemy = target as Enemy;
    Cop.BeginExecutingAction(ActionType);
    Cop.DoAction(TacticsActions.PepperSpray, enemy,
      success =>
      {
        // The marker and the stun are applied in the result callback, whatever success value it
        // passes.
        UnitOverlayInfoManager.AddMarker(enemy, OverlayMarkers.PepperSpray);
        (target as Enemy).GetStunned(3);
        return 0;
      },
      () =>
      {
        // The item is removed only after the action animation ends, and Finish then registers
        // noise and spends action points.
        Cop.Items.Remove(TacticsItems.PepperSpray);
        Finish(callback);
      });
  }
}
