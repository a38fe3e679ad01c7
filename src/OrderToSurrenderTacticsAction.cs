/*
 * Orders a living enemy to surrender. It is active when the cop has the skill and is not carrying,
 * and the enemy is not stunned, not torso-injured and not already arrested. Chance comes from
 * GetOrdeToSurrenderChance when the target is set. OnExecute passes the roll to DoAction. Success
 * stops the enemy looking, stands it if needed, arrests it and plays its surrender before the cop
 * stops aiming. Failure shows a Miss marker and notifies the enemy. Both paths end through
 * FinishAction and then Finish.
 */
using System;
using UnityEngine;

public class OrderToSurrenderTacticsAction : TacticsAction
{
	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.OrderToSurrender;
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
			return CopHasSkill && !Cop.IsCarrying && (target as Enemy).RemainingStunnedTurns == 0 && (target as Enemy).Injury != InjuryBodyParts.Torso && !(target as Enemy).IsArrested;
		}
	}

	public OrderToSurrenderTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	public override void SetTarget(TacticsObject target)
	{
		base.SetTarget(target);
		Chance = Cop.GetOrdeToSurrenderChance(target as TacticsUnit);
	}

	protected override void OnExecute(Action callback)
	{
		VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
		SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position);
		Enemy enemy = target as Enemy;
		Cop.BeginExecutingAction(ActionType);
		Cop.DoAction(ActionType, enemy, delegate(bool success)
		{
			// Vertical aiming stops before the branch, so it is shared by both outcomes.
			Cop.VerticalAim.StopAiming();
			if (success)
			{
				Cop.StopEnemyLooking(enemy, delegate
				{
					StandEnemyIFNeeded(delegate
					{
						// The arrest is applied before the surrender animation starts, so the
						// enemy is already arrested while it plays.
						enemy.Arrest();
						UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Surrender);
						enemy.AnimationLibrary.Surrender(delegate
						{
							Cop.AnimationLibrary.StopAiming(delegate
							{
								Cop.FinishAction(enemy, success, delegate
								{
									Finish(callback);
								});
							});
						});
					});
				});
			}
			else
			{
				UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Miss);
				enemy.OnCopActionFailed();
				Cop.AnimationLibrary.StopAiming(delegate
				{
					Cop.FinishAction(enemy, success, delegate
					{
						Finish(callback);
					});
				});
			}
			return 0f;
		}, delegate
		{
		});
	}
}
