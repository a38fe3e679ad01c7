/*
 * Finishes off a living enemy that is injured or arrested: with a knife at close range, or
 * otherwise with a torso shot. SetTarget decides both IsActive and Chance. Chance is 0 when the
 * cop is carrying or hand-injured and 1 at close range. Otherwise it is the torso shot chance, but
 * only if the gun is loaded and the battleground reports a possible shot. OnExecute runs the
 * matching branch. In each branch two flags join the attack animation's end with the damage and
 * death sequence, so the finishing call happens once, whichever side completes last.
 */
using UnityEngine;
using System;

public class KillOffTacticsAction : CloseRangeTacticsAction
{
	/// <summary>
	/// Written only in SetTarget, so IsActive reflects the most recently chosen target.
	/// </summary>
	private bool isActive;

	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.KillOff;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return TargetIsAliveEnemy && (TargetInjury != InjuryBodyParts.None || (target as Enemy).IsArrested);
		}
	}

	public override bool IsActive
	{
		get
		{
			return isActive;
		}
	}

	public KillOffTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	public override void SetTarget(TacticsObject target)
	{
		base.SetTarget(target);
		if (Cop.IsCarrying || Cop.Injury == InjuryBodyParts.Hand)
		{
			isActive = false;
            Chance = 0;
		}
		else if (TargetIsCloseRange)
		{
			isActive = true;
            Chance = 1;
		}
		else
		{
			Enemy enemy = target as Enemy;
			// CanShoot's obstacle heights and index feed GetShotChance directly; unusedShotValue
			// is read but not passed on.
			int obstacleAHeight, backDoorObstacleAHeight, unusedShotValue, obstacleBHeight, backDoorObstacleBHeight, obstacleIndex;
			bool result = battle.Battleground.CanShoot(Cop, enemy, out obstacleAHeight, out backDoorObstacleAHeight, out unusedShotValue, out obstacleBHeight, out backDoorObstacleBHeight, out obstacleIndex, Cop.CurrentShotRange);
			if (Cop.NumBulletsInGun == 0 || !result)
			{
				isActive = false;
                Chance = 0;
			}
			else
			{
				isActive = true;
				Chance = Cop.GetShotChance(enemy, obstacleAHeight, backDoorObstacleAHeight, obstacleBHeight, backDoorObstacleBHeight, obstacleIndex, InjuryBodyParts.Torso);
			}
		}
	}

	protected override void OnExecute(Action callback)
	{
		Cop.BeginExecutingAction(ActionType);
		// Each completion sets its own flag and checks the other, so whichever callback fires
		// second calls Finish.
		bool damageIsDone = false;
		bool attackIsDone = false;
		Enemy enemy = target as Enemy;
		if (TargetIsCloseRange)
		{
			Cop.LookAtPosition(target.transform.position, false, false, delegate
			{
				Cop.VerticalAim.StartAiming(enemy.AimTarget);
				Cop.AnimationLibrary.KnifeAttack(false, delegate
				{
					Cop.VerticalAim.StopAiming();
					VibrationManager.PlayVibration(VibrationTypes.SmallHit2);
					BattleFieldEffectsManager.AddBlood(target.GridX, target.GridY, true, enemy.BloodlossTurnsTillDeath);
					UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Knife);
					enemy.Kill();
					enemy.AnimationLibrary.Death(false, delegate
					{
						damageIsDone = true;
						if (attackIsDone)
						{
							// The knife branch passes TacticsActions.Knife to Finish rather than
							// this action's own type.
							Finish(callback, TacticsActions.Knife);
						}
					});
				}, delegate
				{
					attackIsDone = true;
					if (damageIsDone)
					{
						Finish(callback, TacticsActions.Knife);
					}
				});
			});
		}
		else
		{
			bool adrenalineRush = false;
			// Adrenaline rush needs at least two rounds, one of which this shot spends.
			if (Cop.Skills.Contains(TacticsSkills.AdrenalineRush) && Cop.NumBulletsInGun >= 2)
			{
				adrenalineRush = true;
			}
			TacticsUnit tacticsUnit = target as TacticsUnit;
			// The integer Random.Range excludes its upper bound, so the animation index is 0 or 1.
			Cop.AnimationLibrary.SetShootAnimIndex(UnityEngine.Random.Range(0, 2));
			Cop.DoAction(TacticsActions.ShootTorso, tacticsUnit, delegate (bool success) {
				Cop.VerticalAim.StopAiming();
				SoundEffectManager.PlaySound3D(UsingSilencer ? "TacticsSilencedGunshot" : "TacticsGunshot", Cop.transform.position, 50f);
				VibrationManager.PlayVibration(success ? VibrationTypes.LargeHit2 : VibrationTypes.LargeHit);
				// A round is spent on both hit and miss.
				Cop.NumBulletsInGun--;
				if (success)
				{
					BattleFieldEffectsManager.AddBlood(target.GridX, target.GridY, true, enemy.BloodlossTurnsTillDeath);
					tacticsUnit.Kill();
					tacticsUnit.AnimationLibrary.Death(true, delegate
					{
						damageIsDone = true;
						if (attackIsDone)
						{
							FinishGunshot(callback);
						}
					});
					// On a hit the delegate returns 0 right away, so the adrenaline check below is
					// reached only after a miss.
					return 0f;
				}
				else
				{
					UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Miss);
					if (attackIsDone)
					{
						FinishGunshot(callback);
					}
				}
				if (adrenalineRush)
				{
					UnitOverlayInfoManager.AddMarker(Cop, OverlayMarkers.AdrenalineRush);
					adrenalineRush = false;
					// The flag is cleared so this 0.1–0.3 s value is returned at most once per
					// execution; damageIsDone is left unset on this path.
					return UnityEngine.Random.Range(0.1f, 0.3f);
				}
				damageIsDone = true;
				return 0f;
			}, delegate
			{
				attackIsDone = true;
				if (damageIsDone)
				{
					FinishGunshot(callback);
				}
			});
		}
	}
}
