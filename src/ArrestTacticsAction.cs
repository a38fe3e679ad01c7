/// <summary>
/// Implements the arrest action a cop uses on an adjacent enemy. IsAvailable and IsActive decide
/// whether the action is offered and usable, and SetTarget stores the cop's arrest chance for an
/// enemy target. OnExecute hands the enemy to the cop's DoAction, whose callback receives the
/// outcome. A success arrests the enemy and chains three animations before Finish runs. A failure
/// marks a miss, raises the alarm and finishes once aiming stops, so the callback fires only after
/// the last animation of either branch.
/// </summary>
public class ArrestTacticsAction : CloseRangeTacticsAction {
    public ArrestTacticsAction(Cop cop, Battle battle) : base(cop, battle) {
    }
    public override TacticsActions ActionType {
        get {
            return TacticsActions.Arrest;
        }
    }
    public override bool IsAvailable {
        get {
            // An enemy with a Torso injury is not offered the action at all, even when it is close
            // and alive.
            return TargetIsCloseRange && TargetIsAliveEnemy && !(((object)target as Enemy).Injury == InjuryBodyParts.Torso);
        }
    }
    public override bool IsActive {
        get {
            return TargetIsRightNextCell && !this.Cop.IsCarrying && this.Cop.Injury != InjuryBodyParts.Hand && !((object)target as Enemy).IsArrested;
        }
    }
    public override string AdditionalInfo {
        get {
            // Only the distance reason produces this warning; a carrying or hand-injured cop, or
            // an already arrested enemy, leaves the action inactive with no text.
            if (!IsActive && !TargetIsRightNextCell) {
                return TextDatabase.Localize("ArrestDistanceWarning", true);
            }
            return null;
        }
    }
    public override void SetTarget(TacticsObject target) {
        base.SetTarget(target);
        Enemy a = target as Enemy;
        if (a != null) {
            // A non-enemy target leaves Chance at its previous value.
            Chance = this.Cop.GetArrestChance(a);
        }
    }
    protected override void OnExecute(System.Action callback) {
        VibrationManager.PlayVibration(VibrationTypes.PerkUsed, false);
        SoundEffectManager.PlaySound3D("TacticsPerkUsed", ((UnityEngine.Component)this.Cop).transform.position, 10f);
        Enemy enemy = (object)target as Enemy;
        this.Cop.BeginExecutingAction(ActionType);
        this.Cop.DoAction(ActionType, enemy, new System.Func<bool, float>((bool success) => {
            if (success) {
                enemy.Arrest();
                UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Arrest, 0);
                enemy.AnimationLibrary.Arrest(new System.Action(() => {
                    this.Cop.VerticalAim.StopAiming();
                    this.Cop.AnimationLibrary.StopAiming(null);
                    this.Cop.AnimationLibrary.FinishArrest(new System.Action(() => {
                        ((UnityEngine.Component)this.Cop).transform.position = CellData.GetCellWorldPos3D(this.Cop.GridX, this.Cop.GridY);
                        Finish(callback, default(System.Nullable<TacticsActions>), default(System.Nullable<int>), default(System.Nullable<int>));
                    }));
                }), null);
            } else {
                UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Miss, 0);
                battle.PhaseController.RaiseAlarm();
                this.Cop.VerticalAim.StopAiming();
                this.Cop.AnimationLibrary.StopAiming(new System.Action(() => {
                    Finish(callback, default(System.Nullable<TacticsActions>), default(System.Nullable<int>), default(System.Nullable<int>));
                }));
            }
            return 0f;
        }), new System.Action(() => {
            return;
        }));
    }
}
