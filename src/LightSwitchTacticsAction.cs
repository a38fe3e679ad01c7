/*
 * Toggles the light of the room whose switch occupies the cop's own cell. The cop stands, faces a
 * point one unit along the switch's content rotation and plays an interact animation. The camera
 * then pans to the room centre, where the light toggles with a matching sound. After 1 s the
 * camera returns to the cop, the grid is updated for the cop, and the cop sits before Finish.
 */
using System;
using UnityEngine;

public class LightSwitchTacticsAction : TacticsAction
{
	/// <summary>
	/// An empty GameObject that serves only as the camera target at the room centre; it is created
	/// on the first execution and reused afterwards.
	/// </summary>
	private GameObject fakeTarget;

	public override TacticsActions ActionType
	{
		get
		{
			return TacticsActions.LightSwitch;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return target == Cop && battle.grid.GetCellBy2DCoords(Cop.GridX, Cop.GridY).Content == CellContent.LightSwitch;
		}
	}

	public LightSwitchTacticsAction(Cop cop, Battle battle) : base(cop, battle)
	{
	}

	protected override void OnExecute(Action callback)
	{
		Cop.BeginExecutingAction(ActionType);
		CellData cellBy2DCoords = battle.grid.GetCellBy2DCoords(Cop.GridX, Cop.GridY);
		int roomId = battle.StartData.GetLightSwitchData(cellBy2DCoords).RoomId;
		// Room ids are 1-based here: room 1 maps to RoomBounds[0].
		Vector3 center = battle.grid.RoomBounds[roomId - 1].Center;
		if (fakeTarget == null)
		{
			fakeTarget = new GameObject("LightSwitchRoomCenter");
		}
		fakeTarget.transform.position = center;
		Vector3 switchPos = Cop.GridWorldPosition3D + cellBy2DCoords.ContentRotation * Vector3.forward;
		StandUpIfNeeded(switchPos, delegate
		{
			Cop.LookAtPosition(switchPos, false, false, delegate
			{
				Cop.AnimationLibrary.Interact(delegate
				{
					battle.CameraController.SetTarget(fakeTarget.transform, Vector2.zero, false, delegate
					{
						battle.Battleground.ToggleLight(roomId);
						bool isLightOn = battle.Battleground.IsLightOn(roomId);
						SoundEffectManager.PlaySound3D(isLightOn ? "LampOn" : "LampOff", center);
						CoroutineScheduler.Invoke(delegate
						{
							battle.CameraController.SetTarget(Cop.transform, Vector2.zero, true, delegate
							{
								// The grid is recomputed for the cop only after the light has
								// changed and the camera is back.
								battle.Battleground.UpdateGridForCharacter(Cop);
								SitDownIfNeeded(delegate
								{
									Finish(callback);
								});
							});
						}, 1f);
					});
				});
			});
		});
	}
}
