/*
 * Kills an uninjured living enemy at close range with a knife; it is active while the cop is
 * neither carrying nor hand-injured. OnExecute stands the cop up and turns it toward the target,
 * then plays a knife attack. The hit callback kills the enemy and plays its death, while the end
 * callback sits the cop down. Finish runs once both have completed, in either order.
 */
using UnityEngine;
using System;

public class KnifeAttackTacticsAction : CloseRangeTacticsAction
{
	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.Knife;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return TargetIsCloseRange && TargetIsAliveEnemy && (target as Enemy).Injury == InjuryBodyParts.None;
		}
	}

	public override bool IsActive
	{
		get
		{
			return !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Hand;
		}
	}

	public KnifeAttackTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	protected override void OnExecute(Action callback)
	{
		Cop.BeginExecutingAction(ActionType);
		bool attackIsDone = false;
		bool damageIsDone = false;
		StandUpIfNeeded(target.transform.position, delegate
		{
			Cop.LookAtPosition(target.transform.position, false, false, delegate
            {
                // The backstab animation is chosen when the enemy is not arrested and both units
                // face within 45 degrees of the same direction, meaning the cop stands behind the
                // target.
                bool fromBackstab = !Enemy.IsArrested && Vector3.Angle(Cop.transform.forward, target.transform.forward) < 45;
                Cop.AnimationLibrary.KnifeAttack(fromBackstab, delegate
				{
					VibrationManager.PlayVibration(VibrationTypes.SmallHit);
					UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Knife);
					(target as Enemy).Kill();
					(target as Enemy).AnimationLibrary.Death(false, delegate
					{
						damageIsDone = true;
						if (attackIsDone)
						{
							Finish(callback);
						}
					});
				}, delegate
				{
					SitDownIfNeeded(delegate
					{
						attackIsDone = true;
						if (damageIsDone)
						{
							Finish(callback);
						}
					});
				});
			});
		});
	}
}
