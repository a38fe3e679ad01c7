/*
 * Switches the cop into hidden movement: it sets the flag, renders the cop half transparent, adds
 * a permanent marker, hooks the cop's action events and finishes at once. The mode persists across
 * later actions. It ends when the cop starts any action other than Move or MoveHidden, or when an
 * action completes with no action points left. EndMoveHidden then unhooks the events and restores
 * the flag, colour and marker.
 */
using UnityEngine;
using System;

public class MoveHiddenTacticsAction : TacticsAction
{
	private UnitMarker marker;

	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.MoveHidden;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return (UnityEngine.Object)target == (UnityEngine.Object)Cop;
		}
	}

	public override bool IsActive
	{
		get
		{
			return CopHasSkill && Cop.IsConscious && Cop.Injury != InjuryBodyParts.Leg;
		}
	}

	public MoveHiddenTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	protected override void OnExecute(Action callback)
	{
		Cop.BeginExecutingAction(ActionType);
		Cop.IsMovingHidden = true;
		// Alpha 0.5 marks the hidden state; EndMoveHidden resets the colour to opaque white only
		// when points remain.
		Cop.SetColor(new Color(1f, 1f, 1f, 0.5f));
		VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
		SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position);
		marker = UnitOverlayInfoManager.AddPermanentMarker(Cop, OverlayMarkers.MoveHidden);
		Cop.ActionStarted += OnActionStarted;
		Cop.ActionDone += OnActionDone;
		Finish(callback);
	}

	private void OnActionStarted(TacticsUnit unit, TacticsActions action)
	{
		if (action != TacticsActions.MoveHidden && action != TacticsActions.Move)
		{
			EndMoveHidden();
		}
	}

	private void OnActionDone(TacticsUnit unit)
	{
		if (!Cop.HasActionPoints)
		{
			EndMoveHidden();
		}
	}

	private void EndMoveHidden()
	{
		Cop.ActionStarted -= OnActionStarted;
		Cop.ActionDone -= OnActionDone;
		Cop.IsMovingHidden = false;
		// With no points left the cop is already dimmed as done.
		if (Cop.HasActionPoints)
		{
			Cop.SetColor(new Color(1f, 1f, 1f, 1f));
		}
		// The null check plus reset makes repeated calls remove the marker only once.
		if (marker != null)
		{
			marker.RemovePermanentMarker(OverlayMarkers.MoveHidden);
			marker = null;
		}
	}
}
