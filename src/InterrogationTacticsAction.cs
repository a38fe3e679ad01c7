/*
 * Lets a cop interrogate an arrested enemy that has not been interrogated yet, at close range.
 * When that enemy does not use a rifle, every hidden enemy that is neither arrested nor dead is
 * revealed: the camera pans to each one and outlines it. Execution is a chain of callbacks: stand
 * up, face the enemy and play the perk feedback. After 1.5 s it either walks the enemy list or
 * shows a miss, then sits the cop down and calls Finish. Outlines gathered during the reveal stay
 * in a list until the phase controller reports the phase end; that handler then unsubscribes
 * itself and clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InterrogationTacticsAction : CloseRangeTacticsAction
{
	/// <summary>
	/// Filled by ShowEnemy and emptied only by ClearOutlines, so the outlines last beyond the
	/// action itself.
	/// </summary>
	private List<OutlineEffect> outlines = new List<OutlineEffect>();

	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.Interrogate;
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
			return CopHasSkill && !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Hand && TargetIsCloseRange && !(target as Enemy).IsInterrogated && (target as Enemy).IsArrested;
		}
	}

	public InterrogationTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	protected override void OnExecute(Action callback)
	{
		Cop.BeginExecutingAction(ActionType);
		// Subscribed on each execution; OnPhaseEnded removes itself, so the outlines stay visible
		// until the current phase ends.
		battle.PhaseController.OnPhaseEnded += OnPhaseEnded;
		Enemy enemy = target as Enemy;
		StandUpIfNeeded(target.transform.position, delegate
		{
			Cop.LookAtPosition(enemy.transform.position, false, false, delegate
			{
				TacticsCallOuts.Interrogate(Cop);
				VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
				SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position);
				// A null or rifle-using target gets a Miss marker and skips the reveal, going
				// straight to sitting down and Finish.
				if (enemy != null && !enemy.IsUsingRifle)
				{
					UnitOverlayInfoManager.AddMarker(Cop, OverlayMarkers.Interrogate);
					CoroutineScheduler.Invoke(delegate
					{
						// The camera stays zoomed out for the whole tour and is reset only once
						// ShowEnemy has panned back to the cop.
						battle.CameraController.IsZoomedOut = true;
						ShowEnemy(0, delegate
						{
							battle.CameraController.IsZoomedOut = false;
							enemy.IsInterrogated = true;
							UnitOverlayInfoManager.AddMarker(enemy, OverlayMarkers.Interrogated);
							CoroutineScheduler.Invoke(delegate
							{
								SitDownIfNeeded(delegate
								{
									Finish(callback);
								});
							}, 1.5f);
						});
					}, 1.5f);
				}
				else
				{
					UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Miss);
					CoroutineScheduler.Invoke(delegate
					{
						SitDownIfNeeded(delegate
						{
							Finish(callback);
						});
					}, 1.5f);
				}
			});
		});
	}

	/// <summary>
	/// Recursive walk over the enemy-phase units starting at index. It outlines the first hidden,
	/// unarrested, living unit, pans to it, and continues from index + 1 in the camera callback.
	/// Example with units 0..3 where only 1 and 3 qualify: ShowEnemy(0) pans to 1, ShowEnemy(2)
	/// pans to 3, and ShowEnemy(4) finds none, so it returns to the cop and runs callback.
	/// </summary>
	private void ShowEnemy(int index, Action callback)
	{
		Enemy enemy = null;
		while (index < battle.PhaseController.EnemyPhase.UnitsCount)
		{
			Enemy candidate = battle.PhaseController.EnemyPhase[index] as Enemy;
			if (!candidate.IsVisible && !candidate.IsArrested && !candidate.IsDead)
			{
				enemy = candidate;
				break;
			}
			index++;
		}
		if (enemy != null)
		{
			outlines.Add(OutlineEffectManager.SetOutline(enemy.gameObject, null, Enemy.OutlineColor, true));
			battle.CameraController.SetTarget(enemy.transform, Vector2.zero, false, delegate
			{
				ShowEnemy(index + 1, callback);
			});
		}
		else
		{
			// No candidates remain, so the camera goes back to the cop before the caller's
			// callback runs.
			battle.CameraController.SetTarget(Cop.transform, Vector2.zero, true, delegate
			{
				callback();
			});
		}
	}

	private void OnPhaseEnded()
	{
		battle.PhaseController.OnPhaseEnded -= OnPhaseEnded;
		ClearOutlines();
	}

	private void ClearOutlines()
	{
		foreach (OutlineEffect item in outlines)
		{
			item.ClearOutline();
		}
		outlines.Clear();
	}
}
