/*
 * Opens a back door from the cop's cell, together with a second back door found in an adjacent
 * cell. It is available when the cop targets itself and the battleground reports a back door here
 * that can be opened. It is active when the cop is not carrying and is conscious. OnExecute stands
 * the cop, faces the closed edge and plays the door animation. Its action callback registers quiet
 * noise, opens the neighbouring door and then the main edge, and shows discovered objects. The end
 * callback sits the cop down, and the action ends once both branches are done.
 */
using UnityEngine;
using System;

public class OpenBackdoorTacticsAction : CloseRangeTacticsAction
{
	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.OpenBackDoor;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return target == Cop && CanOpenDoorOrWindow();
		}
	}

	public override bool IsActive
	{
		get
		{
			return !Cop.IsCarrying && Cop.IsConscious;
		}
	}

	public OpenBackdoorTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	protected override void OnExecute(Action callback)
	{
		VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
		SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position);
		int closedWindowDoorEdgeIndexAroundCell = battle.grid.GetClosedWindowDoorEdgeIndexAroundCell(Cop.GridX, Cop.GridY);
		Vector3 edgePosition = battle.grid.GetEdgeByIndex(closedWindowDoorEdgeIndexAroundCell).GetWorldPosition3D();
		Cop.BeginExecutingAction(ActionType);
		bool enemiesShown = false;
		bool actionComplete = false;
		StandUpIfNeeded(edgePosition, delegate
		{
			Cop.LookAtPosition(edgePosition, false, false, delegate
			{
				Cop.AnimationLibrary.OpenDoor(delegate
				{
					battle.Battleground.RegisterNoise(Cop.GridX, Cop.GridY, NoiseTypes.Quiet, ActionType.GetNoiseRange());
					// The neighbouring door is opened before the main edge, within the same
					// animation callback.
					OpenSecondDoor();
					battle.Battleground.OpenDoorOrWindow(closedWindowDoorEdgeIndexAroundCell, Cop.GridX, Cop.GridY, delegate(System.Collections.Generic.List<TacticsObject> enemies)
					{
						Cop.ShowDiscoveredObjects(enemies, 0, delegate
						{
							enemiesShown = true;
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

	/// <summary>
	/// Both a back door and its CanBeOpened check from the cop's cell are required.
	/// </summary>
	private bool CanOpenDoorOrWindow()
	{
		TacticsDoor backDoorForUnit = battle.Battleground.GetBackDoorForUnit(Cop.GridX, Cop.GridY);
		return backDoorForUnit != null && backDoorForUnit.CanBeOpened(Cop.GridX, Cop.GridY);
	}

	/// <summary>
	/// Looks for a second back door beside the cop, across the axis on which the door lies. If the
	/// door is offset mostly along x, it checks the cell one row below and then one row above;
	/// otherwise one column left and then right. Example: with an offset of (1.0, 0, 0.2), |x| &gt;
	/// |z|, so (x, y-1) is tried and then (x, y+1). It dereferences the back door, relying on
	/// CanOpenDoorOrWindow having found one.
	/// </summary>
	private void OpenSecondDoor()
	{
		TacticsDoor tacticsDoor = null;
		TacticsDoor backDoorForUnit = battle.Battleground.GetBackDoorForUnit(Cop.GridX, Cop.GridY);
		Vector3 toDoor = backDoorForUnit.transform.position - Cop.transform.position;
		int gridX = Cop.GridX;
		int gridY = Cop.GridY;
		if (Mathf.Abs(toDoor.x) > Mathf.Abs(toDoor.z))
		{
			gridY = Cop.GridY - 1;
			tacticsDoor = battle.Battleground.GetBackDoorForUnit(gridX, gridY);
			if (tacticsDoor == null)
			{
				gridY = Cop.GridY + 1;
				tacticsDoor = battle.Battleground.GetBackDoorForUnit(gridX, gridY);
			}
		}
		else
		{
			gridX = Cop.GridX - 1;
			tacticsDoor = battle.Battleground.GetBackDoorForUnit(gridX, gridY);
			if (tacticsDoor == null)
			{
				gridX = Cop.GridX + 1;
				tacticsDoor = battle.Battleground.GetBackDoorForUnit(gridX, gridY);
			}
		}
		if (!(tacticsDoor == null))
		{
			// Opened from the neighbouring cell's coordinates using the overload without a result
			// callback, unlike the main edge.
			battle.Battleground.OpenDoorOrWindow(tacticsDoor.EdgeIndex, gridX, gridY);
		}
	}
}
