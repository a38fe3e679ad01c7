/*
 * Runs a three-stage mission on a Battle. Stage 1 needs the enemy leader dead and four barrel
 * switches used, in any order. Stage 2 enables the generator switch and waits for it, and stage 3
 * gives five turns to get the cops into the safe zone. CheckMissionState reads the battle state,
 * sets the flags and calls ProceedToNextStage, which moves the camera, objective texts and
 * battleground settings on. Raising the alarm at any point loses the mission.
 */
using System;
using UnityEngine;

public class TacticsCircusMission
{
	private Battle battle;

	private const string GeneratorSwitchId = "Generator";

	private const string BarrelSwitchId = "Barrel";

	private bool checkingMissionState;

	private const int NumBarrels = 4;

	/// <summary>
	/// Counts the barrels still unused and shown in the objective text; it changes only when the
	/// counted total differs from it.
	/// </summary>
	private int remainingBarrels = NumBarrels;

	private int stage = 1;

	public bool AllBarrelsSabotaged
	{
		get;
		private set;
	}

	public bool GeneratorSabotaged
	{
		get;
		private set;
	}

	public bool GuyKilled
	{
		get;
		private set;
	}

	/// <summary>
	/// Starts with the safe zone hidden and the generator switch disabled until stage 1 ends; the
	/// banner lists all four objectives, while the top panel shows only the first two.
	/// </summary>
	public TacticsCircusMission(Battle battle)
	{
		this.battle = battle;
		battle.InputManager.SafeZoneVisualizer.ShouldBeVisible = false;
		battle.Battleground.DisabledSwitches.Add(GeneratorSwitchId);
		remainingBarrels = NumBarrels;
		battle.TacticsUI.TopPanel.SetMissionObjectives(new string[2]
		{
			string.Format(TextDatabase.Localize("TACTICS0007_OBJECTIVE1Multiple", true), remainingBarrels),
			TextDatabase.Localize("TACTICS0007_OBJECTIVE2", true)
		});
		battle.TacticsUI.ObjectiveBanner.SetMultipleObjective(new string[4]
		{
			string.Format(TextDatabase.Localize("TACTICS0007_OBJECTIVE1Multiple", true), remainingBarrels),
			TextDatabase.Localize("TACTICS0007_OBJECTIVE2", true),
			TextDatabase.Localize("TACTICS0007_OBJECTIVE3", true),
			TextDatabase.Localize("TACTICS0007_OBJECTIVE4", true)
		});
	}

	/// <summary>
	/// The flag stops re-entry while a check runs; the early returns after a win or loss leave it
	/// set, so any later call returns at once.
	/// </summary>
	public void CheckMissionState()
	{
		if (checkingMissionState)
		{
			return;
		}
		checkingMissionState = true;
		if (battle.PhaseController.AlarmIsRaised)
		{
			battle.LoseTheGame();
			return;
		}
		if (stage == 3)
		{
			int unitsInSafeZone = 0;
			for (int i = 0; i < battle.PhaseController.PlayerPhase.UnitsCount; i++)
			{
				TacticsUnit tacticsUnit = battle.PhaseController.PlayerPhase[i];
				if (tacticsUnit.IsInSafeZone)
				{
					unitsInSafeZone++;
				}
			}
			// Every player unit has to report being in the safe zone to win before the turns run
			// out.
			if (unitsInSafeZone == battle.PhaseController.PlayerPhase.UnitsCount)
			{
				KillTheRestOfEnemies();
				battle.WinTheGame();
				return;
			}
			// When the turns run out, cops outside the zone are killed, and the mission is won if
			// at least one cop made it in.
			if (battle.PhaseController.TurnsLeft == 0)
			{
				KillAllCopsOutsideSafeZone();
				if (unitsInSafeZone == 0)
				{
					battle.LoseTheGame();
				}
				else
				{
					KillTheRestOfEnemies();
					battle.WinTheGame();
				}
			}
		}
		if (!GuyKilled && battle.PhaseController.EnemyPhase.Leader.IsDead)
		{
			GuyKilled = true;
			ProceedToNextStage();
		}
		if (!AllBarrelsSabotaged)
		{
			int sabotagedBarrels = 0;
			// Counts used switch IDs that contain "Barrel" as a substring, so each barrel's own ID
			// matches as long as it contains that text.
			for (int j = 0; j < battle.Battleground.SwitchesUsed.Count; j++)
			{
				if (battle.Battleground.SwitchesUsed[j].Contains(BarrelSwitchId))
				{
					sabotagedBarrels++;
				}
			}
			if (NumBarrels - sabotagedBarrels != remainingBarrels)
			{
				remainingBarrels = NumBarrels - sabotagedBarrels;
				// Updates the count text before ProceedToNextStage, so a stage change that follows
				// overwrites it.
				UpdatePart1Objective();
				if (remainingBarrels <= 0)
				{
					AllBarrelsSabotaged = true;
					ProceedToNextStage();
				}
			}
		}
		// Unlike the barrels, the generator needs an exact ID match in the list.
		if (!GeneratorSabotaged && battle.Battleground.SwitchesUsed.Contains(GeneratorSwitchId))
		{
			GeneratorSabotaged = true;
			ProceedToNextStage();
		}
		checkingMissionState = false;
	}

	private void UpdatePart1Objective()
	{
		// With the leader dead, only the barrel line remains, and with no barrels left the stage
		// text comes from ProceedToNextStage. With the leader alive and no barrels left, only the
		// second objective shows.
		if (GuyKilled)
		{
			if (remainingBarrels == 1)
			{
				battle.TacticsUI.TopPanel.SetMissionObjectives(new string[1]
				{
					TextDatabase.Localize("TACTICS0007_OBJECTIVE1Single", true)
				});
			}
			else if (remainingBarrels > 1)
			{
				battle.TacticsUI.TopPanel.SetMissionObjectives(new string[1]
				{
					string.Format(TextDatabase.Localize("TACTICS0007_OBJECTIVE1Multiple", true), remainingBarrels)
				});
			}
		}
		else if (remainingBarrels == 1)
		{
			battle.TacticsUI.TopPanel.SetMissionObjectives(new string[2]
			{
				TextDatabase.Localize("TACTICS0007_OBJECTIVE1Single", true),
				TextDatabase.Localize("TACTICS0007_OBJECTIVE2", true)
			});
		}
		else if (remainingBarrels > 1)
		{
			battle.TacticsUI.TopPanel.SetMissionObjectives(new string[2]
			{
				string.Format(TextDatabase.Localize("TACTICS0007_OBJECTIVE1Multiple", true), remainingBarrels),
				TextDatabase.Localize("TACTICS0007_OBJECTIVE2", true)
			});
		}
		else
		{
			battle.TacticsUI.TopPanel.SetMissionObjectives(new string[1]
			{
				TextDatabase.Localize("TACTICS0007_OBJECTIVE2", true)
			});
		}
	}

	private void KillAllCopsOutsideSafeZone()
	{
		for (int i = 0; i < battle.PhaseController.PlayerPhase.UnitsCount; i++)
		{
			TacticsUnit tacticsUnit = battle.PhaseController.PlayerPhase[i];
			if (!tacticsUnit.IsInSafeZone && !tacticsUnit.IsDead)
			{
				tacticsUnit.Kill();
			}
		}
	}

	private void KillTheRestOfEnemies()
	{
		for (int i = 0; i < battle.PhaseController.EnemyPhase.UnitsCount; i++)
		{
			TacticsUnit tacticsUnit = battle.PhaseController.EnemyPhase[i];
			if (!tacticsUnit.IsDead)
			{
				tacticsUnit.Kill();
			}
		}
	}

	private void ProceedToNextStage()
	{
		// Both stage 1 conditions call this, and it advances only once both hold; until then it
		// just refreshes the objective text. In stage 3 it does nothing.
		switch (stage)
		{
		case 1:
			if (GuyKilled && AllBarrelsSabotaged)
			{
				stage++;
				// Pans the camera to the generator, and in that call's callback schedules a return
				// to the selected unit two seconds later.
				CoroutineScheduler.Invoke(delegate
				{
					battle.CameraController.SetTarget(battle.GeneratorObject.transform, Vector2.zero, false, delegate
					{
						CoroutineScheduler.Invoke(delegate
						{
							battle.CameraController.SetTarget(battle.PhaseController.PlayerPhase.SelectedUnit.transform, Vector2.zero, true, null, 0f);
						}, 2f);
					}, 0f);
				}, 0f);
				// Re-enables the generator switch that the constructor disabled.
				battle.Battleground.DisabledSwitches.Remove(GeneratorSwitchId);
				battle.TacticsUI.TopPanel.SetMissionObjectives(new string[1]
				{
					TextDatabase.Localize("TACTICS0007_OBJECTIVE3", true)
				});
			}
			else
			{
				UpdatePart1Objective();
			}
			break;
		case 2:
			if (GeneratorSabotaged)
			{
				stage++;
				CoroutineScheduler.Invoke(delegate
				{
					battle.CameraController.SetTarget(battle.CarObject.transform, Vector2.zero, false, delegate
					{
						CoroutineScheduler.Invoke(delegate
						{
							battle.CameraController.SetTarget(battle.PhaseController.PlayerPhase.SelectedUnit.transform, Vector2.zero, true, null, 0f);
						}, 2f);
					}, 0f);
				}, 0f);
				// Stage 3 gets five turns and a visible safe zone that any cop can now enter.
				battle.PhaseController.SetReminingTurns(5);
				battle.TacticsUI.TopPanel.SetMissionObjectives(new string[1]
				{
					TextDatabase.Localize("TACTICS0007_OBJECTIVE4", true)
				});
				battle.InputManager.SafeZoneVisualizer.ShouldBeVisible = true;
				battle.Battleground.AnyCopCanEnterSafeZone = true;
			}
			break;
		}
	}
}
