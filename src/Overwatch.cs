/*
 * Runs one cop's overwatch reaction shot at an enemy. CanShoot decides whether the cop may fire,
 * and Shoot moves the camera to the cop and then to the enemy before opening a radial menu of four
 * zero-cost body-part shots. Choosing a shot leads to ShootInternal, and closing the menu reports
 * false through the stored enemy callback. The target enemy, the callback and the outline live in
 * fields between these calls. Shot is set by the first Shoot, after which CanShoot and Cancel do
 * nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Overwatch
{
  /// <summary>
  /// Upper limit on range for a plain overwatch reaction; CanShoot lifts it when the enemy wants to
  /// shoot this cop.
  /// </summary>
  private const int OverwatchShotRange = 8;
  private Battle battle;
  private Action copOverwatchCallback;
  private Enemy enemy;
  private OutlineEffect outline;
  private Action<bool> enemyCallback;

  private List<TacticsAction> actions = new List<TacticsAction>();

  /// <summary>
  /// Each of the four menu entries sends its choice to OnABodyPartSelected. The callback given here
  /// is kept for Shoot and Cancel.
  /// </summary>
  public Overwatch(Cop cop, Battle battle, Action callback)
  {
    this.Cop = cop;
    this.battle = battle;
    this.copOverwatchCallback = callback;
    actions.Add(new GunshotBodyPartAction(Cop, battle, TacticsActions.ShootHand, OnABodyPartSelected));
    actions.Add(new GunshotBodyPartAction(Cop, battle, TacticsActions.ShootLeg, OnABodyPartSelected));
    actions.Add(new GunshotBodyPartAction(Cop, battle, TacticsActions.ShootTorso, OnABodyPartSelected));
    actions.Add(new GunshotBodyPartAction(Cop, battle, TacticsActions.ShootHead, OnABodyPartSelected));
  }

  /// <summary>
  /// A radial-menu entry that is always available and active, costs no action points, and passes
  /// its own action type to the owner's handler when it runs.
  /// </summary>
  private class GunshotBodyPartAction : TacticsAction
  {
    private TacticsActions bodyPartAction;
    private Action<TacticsActions, Action> callback;

    public GunshotBodyPartAction(Cop cop, Battle battle, TacticsActions bodyPartAction, Action<TacticsActions, Action> callback) : base(cop, battle)
    {
      this.bodyPartAction = bodyPartAction;
      this.callback = callback;
    }

    public override TacticsActions ActionType { get { return bodyPartAction; } }

    public override bool IsAvailable { get { return true; } }

    public override bool IsActive { get { return true; } }

    public override int ActionPointCost { get { return 0; } }

    protected override void OnExecute(Action callback)
    {
      this.callback(bodyPartAction, callback);
    }

    private InjuryBodyParts GetBodyPart(TacticsActions bodyPartAction)
    {
      switch (bodyPartAction)
      {
        case TacticsActions.ShootHand: return InjuryBodyParts.Hand;
        case TacticsActions.ShootLeg: return InjuryBodyParts.Leg;
        case TacticsActions.ShootTorso: return InjuryBodyParts.Torso;
        case TacticsActions.ShootHead: return InjuryBodyParts.Head;
      }

      throw new Exception("Invalid action: " + bodyPartAction);
    }
  }

  /// <summary>
  /// Shoot switched input to Default while the menu was open, so this puts Tactics input back. The
  /// menu's callback is not used; the result goes out later through FinishShot.
  /// </summary>
  private void OnABodyPartSelected(TacticsActions action, Action callback)
  {
    InputManager.CurrentMapCategory = InputMapCategories.Tactics;
    ShootInternal(action);
  }

  public Cop Cop { get; private set; }

  public bool Shot { get; private set; }

  /// <summary>
  /// Checks run in order: the cop's state first (no shot yet, conscious, no hand injury, bullets
  /// left), then whether the enemy is alive and on a cell it can stop on.
  /// </summary>
  public bool CanShoot(Enemy enemy, bool wantsToShootThisCop)
  {
    if (Shot) return false;
    if (!Cop.IsConscious) return false;    
    if (Cop.Injury == InjuryBodyParts.Hand) return false;
    if (Cop.NumBulletsInGun == 0) return false;

    if (enemy.IsDead) return false;
    if (!battle.Battleground.CanUnitStopOnCell(enemy, enemy.GridX, enemy.GridY)) return false;

    // For example, with CurrentShotRange 12 an ordinary overwatch uses Min(8, 12) = 8, while an
    // enemy that wants to shoot this cop can be hit at 12.
    int shotRange = wantsToShootThisCop ? Cop.CurrentShotRange : Mathf.Min(OverwatchShotRange, Cop.CurrentShotRange);
    // Before the alarm is raised, or while the enemy is moving, the enemy's cover is cleared, so
    // it gives no protection for the range check below.
    if (!battle.PhaseController.AlarmIsRaised || enemy.IsMoving)
    {
      enemy.Cover.Clear();
    }

    return battle.Battleground.CanShoot(Cop, enemy, shotRange);
  }

  public void Shoot(Enemy enemy, Action<bool> enemyCallback)
  {
    // Set first so that a later CanShoot or Cancel sees the overwatch as spent, even if the player
    // then closes the menu without firing.
    Shot = true;
    if (!battle.PhaseController.AlarmIsRaised || enemy.IsMoving)
    {
      enemy.Cover.Clear();
    }

    // ShootInternal and FinishShot read these fields once the player picks a body part.
    this.enemy = enemy;
    this.enemyCallback = enemyCallback;
    // Fills in each menu entry's hit chance before the menu appears.
    UpdateChances(enemy);

    battle.CameraController.SetTarget(Cop.transform, -battle.TacticsUI.RadialMenu.CenterOffset, false,
      () =>
      {
        // Reported to the overwatch owner once the camera has reached the cop, then after 1.5
        // seconds the enemy is outlined and brought into view.
        copOverwatchCallback();
        CoroutineScheduler.Invoke(() =>
        {
          outline = OutlineEffectManager.SetOutline(enemy.gameObject, null, Enemy.OutlineColor, true);
          battle.CameraController.SetTarget(enemy.transform, -battle.TacticsUI.RadialMenu.CenterOffset, false,
            () =>
            {
              InputManager.CurrentMapCategory = InputMapCategories.Default;

              // The last delegate runs when the menu is closed without a choice: it restores the
              // enemy's cover and Tactics input, removes the outline, and reports false.
              battle.TacticsUI.RadialMenu.Show(actions, null, null,
                () =>
                {
                  enemy.Cover.Update();
                  if (outline != null)
                  {
                    outline.ClearOutline();
                  }
                  outline = null;
                  InputManager.CurrentMapCategory = InputMapCategories.Tactics;
                  enemyCallback(false);
                });               
            });
        }, 1.5f);        
      });
  }

  private void ShootInternal(TacticsActions bodyPart)
  {
    // The outline is removed before the shot animation starts.
    if (outline != null)
    {
      outline.ClearOutline();
    }
    outline = null;
    Cop.HideCoverMeshes();

    // The hit callback and the action-end callback can finish in either order. Each one sets its
    // own flag and calls FinishShot only if the other flag is already set, so FinishShot runs
    // once, after both.
    bool shotDone = false;
    bool actionDone = false;

    Cop.DoAction(bodyPart, enemy,
      success =>
      {
        SoundEffectManager.PlaySound3D("TacticsGunshot", Cop.transform.position, 50);
        VibrationManager.PlayVibration(VibrationTypes.SmallHit);
        // The bullet is used and loud gun noise is registered whether the shot hits or misses.
        Cop.NumBulletsInGun--;
        battle.Battleground.RegisterNoise(Cop.GridX, Cop.GridY, NoiseTypes.Loud, NoiseTypesExtensions.GetNoiseRange(TacticsActions.Gun));
        if (!success)
        {
          enemy.Cover.Update();
          UnitOverlayInfoManager.AddMarker(enemy, OverlayMarkers.Miss);
          shotDone = true;
          if (actionDone)
          {
            FinishShot();
          }
        }
        else
        {
          // On a hit, shotDone is only set after the damage sequence completes, so FinishShot
          // waits for it.
          enemy.TakeDamage(bodyPart.GetBodyPart(), true, () =>
          {
            shotDone = true;
            if (actionDone)
            {
              FinishShot();
            }
          });
        }

        return 0;
      },
      () =>
      {
        actionDone = true;
        if (shotDone)
        {
          FinishShot();
        }
      });
  }

  public void UpdateChances(Enemy enemy)
  {
    for (int i = 0; i < actions.Count; i++)
    {
      var action = actions[i];
      // Each chance is worked out for the body part that matches that entry's action type.
      action.Chance = GetChance(enemy, action.ActionType.GetBodyPart());
    }
  }

  private float GetChance(Enemy enemy, InjuryBodyParts bodyPart)
  {
    if (enemy == null)
    {
      return 0;
    }

    int shotChanceX;
    int shotChanceY;
    int shotChanceZ;
    int shotRangeX;
    int shotRangeY;
    int shotRangeZ;
    // Uses the cop's full current shot range, not the 8-cell overwatch cap.
    bool canShoot = battle.Battleground.CanShoot(Cop, enemy, out shotChanceX, out shotChanceY, out shotChanceZ, out shotRangeX, out shotRangeY, out shotRangeZ, Cop.CurrentShotRange);
    if (!canShoot)
    {
      return 0;
    }

    float chanceToHit = Cop.GetShotChance(enemy, shotChanceX, shotChanceY, shotRangeX, shotRangeY, shotRangeZ, bodyPart);
    // Reset after the chance calculation. A false result from CanShoot returns 0 earlier and skips
    // this reset.
    Cop.IsDoingMultipleShots = false;

    return chanceToHit;
  }

  private void FinishShot()
  {
    Cop.UpdateCoverMesh();
    // A completed shot reports true, while a closed menu reports false.
    enemyCallback(true);
  }

  public void Cancel()
  {
    // After Shoot has started, Cancel does nothing, so the owner callback is never invoked twice
    // through this path.
    if (Shot) return;

    copOverwatchCallback();
  }
}
