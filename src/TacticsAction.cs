/*
 * Base class for every cop action offered in the tactics menus. It keeps the current target, lets
 * SetTarget, SetTutorialAction and ReduceCoolDown pass down through nested SubActions, and works
 * out IsEnabled from availability, activity and tutorial state. Execute plays a confirmation
 * call-out for most action types and then calls the subclass's OnExecute. Finish and FinishGunshot
 * are the usual endings: they register noise, restart the cooldown, spend action points and call
 * the callback. The pose helpers stand the cop up or sit it back down around an animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class TacticsAction
{
  protected readonly Battle battle;
  protected TacticsObject target;

	public TacticsAction(Cop cop, Battle battle)
	{
    this.Cop = cop;
    this.battle = battle;
    IsActiveTutorial = true;
    // Chance defaults to a certain hit (1) and tutorial gating defaults to allowed.
    Chance = 1f;
	}

  public abstract TacticsActions ActionType { get; }

  public Sprite Icon { get { return TacticsDatabase.GetActionIcon(ActionType); } }

  public string Title { get { return ActionType.GetName(); } }

  public virtual bool ShouldBeRed { get { return false; } }

  public string Description { get { return ActionType.GetDescription(); } }

  public virtual string AdditionalInfo { get { return null; } }

  /// <summary>
  /// The base setter is private and never called, so this is false unless a subclass overrides it.
  /// </summary>
  public virtual bool IsAvailable { get; private set; }

  public virtual bool IsActive
  {
    // Default rule: available and with no cooldown left. Many subclasses replace it entirely.
    get { return IsAvailable && RemainingCoolDownTurns == 0; }
  }

  public bool IsActiveTutorial { get; private set; }

  public bool IsEnabled { get { return IsAvailable && IsActive && IsActiveTutorial; } }

  public bool CopHasSkill
  {
    get { return Cop.Skills.Contains(ActionType.GetSkill()); }
  }

  public virtual float Chance { get; set; }

  public virtual int ActionPointCost { get { return 1; } }

  public virtual int NumCoolDownTurns { get { return 0; } }

  public int RemainingCoolDownTurns { get; private set; }

  /// <summary>
  /// Counts down one turn, stopping at zero, and does the same for every sub-action.
  /// </summary>
  public void ReduceCoolDown()
  {
    RemainingCoolDownTurns--;
    if (RemainingCoolDownTurns < 0)
    {
      RemainingCoolDownTurns = 0;
    }

    if (SubActions != null)
    {
      foreach (var action in SubActions)
      {
        action.ReduceCoolDown();
      }
    }
  }

  protected Cop Cop { get; private set; }

  public virtual void SetTarget(TacticsObject target)
  {
    this.target = target;
    var enemy = target as Enemy;
    if (enemy != null)
    {
      // For these two action types only, the chance is 0 against an enemy using a rifle and 1
      // against any other enemy; a non-enemy target leaves Chance unchanged.
      if (ActionType == TacticsActions.Interrogate || ActionType == TacticsActions.PostponeTheEnd)
      {
        if (enemy.IsUsingRifle)
        {
          Chance = 0;
        }
        else
        {
          Chance = 1;
        }
      }
    }

    if (SubActions != null)
    {
      foreach (var action in SubActions)
      {
        action.SetTarget(target);
      }
    }
  }

  public void SetTutorialAction(TacticsActions allowedAction)
  {
    // A parent stays enabled in a tutorial if it or any of its direct sub-actions matches the
    // allowed action, so the player can still reach the nested one.
    IsActiveTutorial = ActionType == allowedAction;
 
    if (SubActions != null)
    {
      foreach (var action in SubActions)
      {
        if (action.ActionType == allowedAction)
        {
          IsActiveTutorial = true;
        }
        action.SetTutorialAction(allowedAction);
      }
    }
  }

  public List<TacticsAction> SubActions { get; protected set; }

  public void Execute(Action callback)
  {
    // These action types skip the generic confirmation call-out.
    if (ActionType != TacticsActions.Arrest &&
        ActionType != TacticsActions.OrderToSurrender &&
        ActionType != TacticsActions.Interrogate &&
        ActionType != TacticsActions.PostponeTheEnd &&
        ActionType != TacticsActions.Triangulation &&
        ActionType != TacticsActions.MisterFreeze)
    {
      TacticsCallOuts.Confirmation(Cop, battle.IsTutorialLevel);
    }
    OnExecute(callback);
  }

  protected abstract void OnExecute(Action callback);

  /// <summary>
  /// A leg-injured cop stands up; a cop in half cover leaves it while facing the target if one is
  /// given; otherwise the callback runs at once.
  /// </summary>
  protected void StandUpIfNeeded(Vector3? targetPosition, Action callback)
  {
    if (Cop.Injury == InjuryBodyParts.Leg)
    {
      Cop.AnimationLibrary.StandUp(callback);
    }
    else if (Cop.Cover.IsInHalfCover)
    {
      Vector3? lookDirection = null;
      if (targetPosition != null)
      {
        // The direction from the cop to the target, normalized, is used to turn the cop as it
        // leaves cover.
        lookDirection = (targetPosition.Value - Cop.transform.position).normalized;
      }
      Cop.AnimationLibrary.ChangeCover(false, lookDirection, callback);
    }
    else
    {
      callback();
    }
  }

  public Enemy Enemy { get { return target as Enemy; } }

  public bool TargetIsAliveEnemy { get { return Enemy != null && !Enemy.IsDead && !Enemy.IsInSafeZone; } }

  public bool TargetCanBeStunned { get { return TargetIsAliveEnemy && !Enemy.IsBeingCarried && Enemy.Injury != InjuryBodyParts.Torso && !Enemy.IsArrested; } }

  public bool TargetIsStunned { get { return target != null && target is TacticsUnit && (target as TacticsUnit).RemainingStunnedTurns > 0; } }

  public bool ChanceVisible { get { return IsEnabled && ActionType.HasChance(); } }

  public InjuryBodyParts TargetInjury { get { return target == null || !(target is TacticsUnit) ? InjuryBodyParts.None : (target as TacticsUnit).Injury; } }

  /// <summary>
  /// Assumes the target is an Enemy; a null target would fail at the Injury check.
  /// </summary>
  public void StandEnemyIFNeeded(Action callback)
  {
    var enemy = target as Enemy;
    if (enemy.Injury == InjuryBodyParts.Leg)
    {
      enemy.AnimationLibrary.StandUp(callback);
    }
    else if (enemy.Cover.IsInHalfCover)
    {
      enemy.AnimationLibrary.ChangeCover(false, null, callback);
    }
    else
    {
      callback();
    }
  }

  protected void SitDownIfNeeded(Action callback)
  {
    if (Cop.Injury == InjuryBodyParts.Leg)
    {
      Cop.AnimationLibrary.SitDown(callback);
    }
    else if (Cop.Cover.IsInCover)
    {
      // Cover is recomputed first so the cop faces the currently suggested direction, and goes
      // back into half cover only if that still applies.
      Cop.Cover.Update();
      Cop.LookAtPosition(Cop.transform.position + Cop.Cover.SuggestedDirection, false, false, () => 
      {
        if (Cop.Cover.IsInHalfCover)
        {
          Cop.AnimationLibrary.ChangeCover(true, null, callback);
        }
        else
        {
          callback();
        }
      });
    }
    else
    {
      callback();
    }
  }

  protected void Finish(Action callback, TacticsActions? overrideAction = null, int? overrideX = null, int? overrideY = null)
  {
    // Example: Finish(cb, null, 4, 7) registers this action's noise type and range at cell (4, 7)
    // instead of the cop's cell.
    var action = overrideAction != null ? overrideAction.Value : ActionType;
    int x = (overrideX != null ? overrideX.Value : Cop.GridX);
    int y = (overrideY != null ? overrideY.Value : Cop.GridY);
    battle.Battleground.RegisterNoise(x, y, action.GetNoiseType(), action.GetNoiseRange());
    // The cooldown restarts from NumCoolDownTurns, which is 0 by default, and then the cost is
    // spent.
    RemainingCoolDownTurns = NumCoolDownTurns;
    Cop.EndExecutingAction(ActionPointCost);
    callback();
  }

  protected void FinishGunshot(Action callback)
  {
    Cop.IsDoingAimedShot = false;
    Cop.IsDoingMultipleShots = false;
    // With the silencer skill, the first gunshot marks it used and makes no noise; later gunshots
    // register loud gun noise.
    if (UsingSilencer)
    {
      Cop.UsedSilencer = true;
    }
    else
    {
      battle.Battleground.RegisterNoise(Cop.GridX, Cop.GridY, NoiseTypes.Loud, NoiseTypesExtensions.GetNoiseRange(TacticsActions.Gun));
    }
    RemainingCoolDownTurns = NumCoolDownTurns;
    Cop.EndExecutingAction(ActionPointCost);
    callback();
  }

  protected bool UsingSilencer
  {
    get { return Cop.Skills.Contains(TacticsSkills.SilentShooter) && !Cop.UsedSilencer; }
  }
}
