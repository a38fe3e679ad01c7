/*
 * Freezes a conscious enemy that is not already frozen and can be shot at the cop's current range.
 * Chance comes from GetFreezeChance when the target is set. OnExecute hands the roll to DoAction.
 * On success the enemy stops looking, is stood up if needed and is frozen; on failure a Miss
 * marker appears and the enemy is notified. Both paths wait 1 s, stop aiming and go through
 * FinishAction before Finish.
 */
using System;
using UnityEngine;

public class MisterFreezeTacticsAction : TacticsAction
{
	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.MisterFreeze;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return TargetIsAliveEnemy;
		}
	}

	public override bool IsActive
	{
		get
		{
			Enemy enemy = target as Enemy;
			return CopHasSkill && enemy.FreezeTurns == 0 && enemy.IsConscious && battle.Battleground.CanShoot(Cop, enemy, Cop.CurrentShotRange);
		}
	}

	public MisterFreezeTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	public override void SetTarget(TacticsObject target)
	{
		base.SetTarget(target);
		Chance = Cop.GetFreezeChance(target as TacticsUnit);
	}

	protected override void OnExecute(Action callback)
	{
		VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
		SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position);
		Enemy enemy = target as Enemy;
		Cop.BeginExecutingAction(ActionType);
		Cop.DoAction(ActionType, enemy, delegate(bool success)
		{
			if (success)
			{
				Cop.StopEnemyLooking(enemy, delegate
				{
					StandEnemyIFNeeded(delegate
					{
						enemy.Freeze();
						CoroutineScheduler.Invoke(delegate
						{
							Cop.AnimationLibrary.StopAiming(delegate
							{
								Cop.FinishAction(enemy, success, delegate
				{
					Finish(callback);
				});
							});
						}, 1f);
					});
				});
			}
			else
			{
				UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Miss);
				enemy.OnCopActionFailed();
				CoroutineScheduler.Invoke(delegate
				{
					Cop.AnimationLibrary.StopAiming(delegate
					{
						Cop.FinishAction(enemy, success, delegate
				{
					Finish(callback);
				});
					});
				}, 1f);
			}
			// Returning 0 adds no delay; the end callback is empty, so completion comes only from
			// the nested calls above.
			return 0f;
		}, delegate
		{
		});
	}
}
