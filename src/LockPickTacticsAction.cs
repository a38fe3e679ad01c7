/*
 * Lets a cop with the skill open a closed door or window next to its cell. This requires that it
 * is not carrying, not torso-injured, and that the battleground reports an interactive door or
 * window there. OnExecute finds the closed edge, stands up and faces it, then plays a door or
 * window animation. The animation's action callback registers quiet noise, opens the edge and
 * shows discovered objects, while its end callback sits the cop down. Two flags make the final
 * callback run once, after both branches finish and only while the cop still executes the action.
 */
using UnityEngine;
using System;

public class LockPickTacticsAction : TacticsAction
{
	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.LockPick;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return target == Cop;
		}
	}

	public override bool IsActive
	{
		get
		{
			return CopHasSkill && !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Torso && CanOpenDoorOrWindow();
		}
	}

	public LockPickTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	protected override void OnExecute(Action callback)
	{
		VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
		SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position);
		// The edge index is looked up here and again in OpenAnimation, both times from the cop's
		// current cell.
		int edgeIndex = battle.Battleground.Grid.GetClosedWindowDoorEdgeIndexAroundCell(Cop.GridX, Cop.GridY);
		Vector3 edgePosition = battle.Battleground.Grid.GetEdgeByIndex(edgeIndex).GetWorldPosition3D();
		Cop.BeginExecutingAction(ActionType);
		bool enemiesShown = false;
		bool actionComplete = false;
		StandUpIfNeeded(edgePosition, delegate
		{
			Cop.LookAtPosition(edgePosition, false, false, delegate
			{
				OpenAnimation(delegate
				{
					battle.Battleground.RegisterNoise(Cop.GridX, Cop.GridY, NoiseTypes.Quiet, ActionType.GetNoiseRange());
					battle.Battleground.OpenDoorOrWindow(edgeIndex, Cop.GridX, Cop.GridY, delegate(System.Collections.Generic.List<TacticsObject> enemies)
					{
						Cop.ShowDiscoveredObjects(enemies, 0, delegate
						{
							enemiesShown = true;
							// Guarding on IsExecutingAction as well as the flag means the action
							// is ended and called back only if it is still running.
							if (actionComplete && Cop.IsExecutingAction)
							{
								Cop.EndExecutingAction();
								callback();
							}
						});
					});
				}, delegate
				{
					SitDownIfNeeded(delegate
					{
						actionComplete = true;
						if (enemiesShown && Cop.IsExecutingAction)
						{
							Cop.EndExecutingAction();
							callback();
						}
					});
				});
			});
		});
	}

	private void OpenAnimation(Action callback, Action endCallback)
	{
		// A DoorClosed edge uses the door animation; any other edge type is treated as a window,
		// with its sound and the interact animation.
		int closedWindowDoorEdgeIndexAroundCell = battle.Battleground.Grid.GetClosedWindowDoorEdgeIndexAroundCell(Cop.GridX, Cop.GridY);
		EdgeTypes edgeTypes = battle.Battleground.Grid.Edges[closedWindowDoorEdgeIndexAroundCell];
		if (edgeTypes == EdgeTypes.DoorClosed)
		{
			Cop.AnimationLibrary.OpenDoor(callback, endCallback);
		}
		else
		{
			SoundEffectManager.PlaySound3D("TacticsOpenWindow", Cop.transform.position);
			Cop.AnimationLibrary.Interact(delegate
			{
				callback();
			}, endCallback);
		}
	}

	private bool CanOpenDoorOrWindow()
	{
		return battle.Battleground.GetNormalInteractiveDoorOrWindowForUnit(Cop.GridX, Cop.GridY) != null;
	}
}
