/*
 * Taser attack for a cop, usable on targets that can be stunned. It is active only when the cop
 * carries no one, has an uninjured hand, and holds both a taser and a cartridge. SetTarget turns
 * the battleground's line-of-fire check into a hit chance. OnExecute plays the attack and finishes
 * once both the hit result and the animation are done.
 */
using System;

public class TaserAttackTacticsAction : TacticsAction
{
  public override TacticsActions ActionType => TacticsActions.Taser;

  public override bool IsAvailable => this.TargetCanBeStunned;

  public override bool IsActive => !this.Cop.IsCarrying && this.Cop.Injury != InjuryBodyParts.Hand && this.Cop.Items.Contains(TacticsItems.Taser) && this.Cop.Items.Contains(TacticsItems.TaserCartridge);

  public TaserAttackTacticsAction(Cop cop, Battle battle)
    : base(cop, battle)
  {
  }

  public override void SetTarget(TacticsObject target)
  {
    base.SetTarget(target);
    Enemy enemy = target as Enemy;
    // Targets that are not enemies get a chance of 0.
    if (enemy == null)
    {
      this.Chance = 0.0f;
    }
    else
    {
      int hitChance;
      int cover;
      int injuryPenalty;
      int effectPenalty;
      int penaltyForMoving;
      int distancePenalty;
      // A blocked line of fire or a target beyond the cop's current shot range also gives a chance
      // of 0.
      if (!this.battle.Battleground.CanShoot((TacticsUnit) this.Cop, (TacticsUnit) enemy, out hitChance, out cover, out injuryPenalty, out effectPenalty, out penaltyForMoving, out distancePenalty, this.Cop.CurrentShotRange))
        this.Chance = 0.0f;
      else
        this.Chance = this.Cop.GetActionChance(TacticsActions.Taser, (TacticsUnit) enemy, hitChance, cover, effectPenalty, penaltyForMoving, distancePenalty);
    }
  }

  protected override void OnExecute(Action callback)
  {
    Enemy enemy = this.target as Enemy;
    this.Cop.EffectManager.SetTarget((TacticsObject) enemy);
    this.Cop.BeginExecutingAction(this.ActionType);
    bool stunDone = false;
    bool animationDone = false;
    this.Cop.DoAction(this.ActionType, (TacticsUnit) enemy, (Func<bool, float>) (success =>
    {
      VibrationManager.PlayVibration(VibrationTypes.HighFrequency, false);
      // One cartridge is spent per shot, hit or miss.
      this.Cop.Items.Remove(TacticsItems.TaserCartridge);
      if (success)
      {
        UnitOverlayInfoManager.AddMarker((TacticsObject) enemy, OverlayMarkers.Taser, 0);
        // A hit stuns the enemy for 4 turns.
        enemy.GetStunned(4, true);
      }
      else
      {
        UnitOverlayInfoManager.AddMarker((TacticsObject) enemy, OverlayMarkers.Miss);
        enemy.OnCopActionFailed();
      }
      // The result and the animation end can arrive in either order. Each sets its flag, and
      // whichever comes second calls Finish, so it runs once.
      stunDone = true;
      if (animationDone)
        this.Finish(callback);
      return 0.0f;
    }), (Action) (() =>
    {
      animationDone = true;
      if (!stunDone)
        return;
      this.Finish(callback);
    }));
  }
}
