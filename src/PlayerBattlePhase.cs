/*
 * Runs the player's side of a tactics battle. At phase start, each conscious disloyal cop's AI
 * plays out one after another through chained callbacks. Then the first cop that can still act is
 * selected, and after each action the selection moves on once that unit can do nothing more. Only
 * one cop has IsSelected set at a time, tracked through SelectedUnit. After the battle,
 * ApplyChangesToMainGame writes the outcome into persistent game state: deaths, loot, items,
 * professionalism changes and day and career stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerBattlePhase : BattlePhase
{
    public PlayerBattlePhase(Battle battle, System.Action phaseEndCallback)
        : base(battle, phaseEndCallback)
    {
        CollectedLoot = new List<string>();
        CollectedItems = new List<TacticsItems>();

        // Selection advances only during play; while IsPrepairing is set, a finished action leaves
        // the current selection alone.
        this.UnitDoneHisAction += (unit) =>
        {
            if (!this.IsPrepairing)
            {
                this.SelectNextAvailableUnit(unit);
            }
        };
    }

    public Cop SelectedUnit { get; private set; }
    public Cop CurrentDisloyal { get; private set; }
    public int SelectedUnitIndex { get { return this.units.IndexOf(SelectedUnit); } }
    public override TeamSide Side { get { return TeamSide.Player; } }

    public Dictionary<string, ProfessionalismChange> ProfessionalismChanges { get; private set; }
    // a collection of loot that we found, might be gathered or not gathered
    public List<string> CollectedLoot { get; private set; }

    public List<TacticsItems> CollectedItems { get; private set; }

    public bool HeavyLosses
    {
        get
        {
            int woundedOrDead = 0;
            for (int unitIndex = 0; unitIndex < this.units.Count; unitIndex++)
            {
                var unit = this.units[unitIndex];
                if (unit.Injury != InjuryBodyParts.None || unit.IsDead)
                {
                    woundedOrDead++;
                }
            }

            // Integer division rounds the threshold down. With UnitsCount 5, two wounded or dead
            // cops already count as heavy losses. With UnitsCount 1 the threshold is 0, so the
            // result is true.
            return woundedOrDead >= (UnitsCount / 2);
        }
    }

    public TacticsUnit FirstUnitToMove
    {
        get
        {
            // Priority order: first a living cop outside the safe zone who is injured or stunned,
            // then any conscious disloyal cop, and otherwise the first unit in the list.
            for (int unitIndex = 0; unitIndex < UnitsCount; unitIndex++)
            {
                var unit = this.units[unitIndex];
                if (unit.IsDead || unit.IsInSafeZone)
                {
                    continue;
                }

                if (unit.Injury != InjuryBodyParts.None || unit.RemainingStunnedTurns > 0)
                {
                    return this.units[unitIndex];
                }
            }

            for (int unitIndex = 0; unitIndex < UnitsCount; unitIndex++)
            {
                var unit = this.units[unitIndex] as Cop;
                if (unit.IsConscious && !unit.EmployeeData.Stats.IsLoyal)
                {
                    return this.units[unitIndex];
                }
            }
            return this.units[0];
        }
    }

    public void StartGame()
    {
        foreach (Cop copy in this.units)
        {
            copy.InitializeSkills();
        }
    }

    protected override void OnStartPhase(System.Action callback)
    {
        // Disloyal cops act before anything else. The phase callback runs only after their chain
        // finishes, and selection then goes to the next available unit; if there is none, the
        // phase ends at once.
        DoDisloyalCops(0, false, () =>
        {
            callback();

            var unit = GetNextAvailableUnit() as Cop;

            if (unit != null)
            {
                this.SelectUnit(unit);
            }
            else
            {
                Debug.Log("No Loyal units!");
                this.EndPhase();
            }
        });
    }

    private void DoDisloyalCops(int index, bool anyDisloyal, System.Action callback)
    {
        Cop disloyalUnit = null;
        // Scans forward from index to the next conscious disloyal cop. Any unconscious disloyal
        // cop passed on the way has its action points set to 0.
        while (index < this.UnitsCount)
        {
            var unit = this.units[index] as Cop;
            if (!unit.EmployeeData.Stats.IsLoyal)
            {
                if (!unit.IsConscious)
                {
                    unit.ActionPoints = 0;
                }
                else
                {
                    disloyalUnit = unit;
                    break;
                }
            }
            index++;
        }

        // The chain stops once no disloyal cop is left from this index. If at least one acted
        // earlier and a unit is available, callback is handed to the camera's SetTarget on that
        // unit. Otherwise callback runs at once.
        if (disloyalUnit == null)
        {
            CurrentDisloyal = null;

            if (anyDisloyal)
            {
                var unitToTarget = GetNextAvailableUnit();

                if (unitToTarget != null)
                {
                    battle.CameraController.SetTarget(unitToTarget.transform, -battle.TacticsUI.RadialMenu.CenterOffset, true, callback);
                }
                else
                {
                    callback();
                }
            }
            else
            {
                callback();
            }

            return;
        }

        CurrentDisloyal = disloyalUnit;
        // The scan resumes after this cop only when its AI reports completion, so disloyal cops
        // act one at a time in list order. For example, disloyal cops at positions 1 and 3 run 1,
        // then 3, then the camera step.
        disloyalUnit.DoDisloyalAI(() =>
        {
            this.DoDisloyalCops(index + 1, true, callback);
        });
    }

    public void SelectUnit(Cop unit)
    {
        // A cop without action points or not loyal is ignored, and the previous selection stays as
        // it was.
        if (!unit.HasActionPoints || !unit.IsLoyal)
            return;

        if (SelectedUnit != null)
        {
            SelectedUnit.IsSelected = false;
        }

        this.SelectedUnit = unit;
        unit.IsSelected = true;
        battle.Battleground.UpdateGridForCharacter(unit);
    }

    public Cop GetRandomConsiousCop()
    {
        return units.FindAll(c => c.IsConscious).GetRandomItem() as Cop;
    }

    // returns: random cop that is not wounded (injured)
    public Cop GetRandomUninjured()
    {
        return units.FindAll(c => (c.IsConscious) && (c.Injury == InjuryBodyParts.None)).GetRandomItem() as Cop;
    }

    public void ApplyChangesToMainGame()
    {
        // One specific tactics mission adds gold to the loot when it is won without raising the
        // alarm.
        if (GameManager.State.Tactics.Id == "TACTICS0003"
            && this.battle.MissionSuccessfull
            && !battle.PhaseController.AlarmIsRaised)
        {
            CollectedLoot.Add("LOOT_GOLD");
        }

        // Cops tied to exploded bombs are killed before the death scan below. Their deaths
        // therefore set copDead, and those cops get no professionalism change.
        if (this.battle.Battleground.ExplodedBombs > 0)
        {
            foreach (var bomb in this.battle.Battleground.Bombs)
            {
                if (bomb.IsExploded && bomb.CopToDiffuse != null && !bomb.CopToDiffuse.IsDead)
                {
                    bomb.CopToDiffuse.Kill();
                }
            }
        }

        bool copDead = false;
        foreach (Cop c in units)
        {
            if (c.IsDead)
            {
                copDead = true;
            }

            c.PushChangesOnMainGame();
        }

        ProfessionalismChanges = new Dictionary<string, ProfessionalismChange>();
        // Both flags hold the same condition: the mission failed while enemies are still alive.
        bool copsMustWatch = this.battle.MissionFailed && (this.battle.PhaseController.EnemyPhase.EnemiesAlive > 0);
        bool civiliansMustWatch = this.battle.MissionFailed && (this.battle.PhaseController.EnemyPhase.EnemiesAlive > 0);
        List<Employee> allEmployees = new List<Employee>();
        foreach (Cop cop in units)
        {
            allEmployees.Add(cop.EmployeeData);

            if (cop.IsDead)
            {
                continue;
            }

            if (this.battle.MissionSuccessfull && (cop.CarryingLoot != null))
            {
                cop.CarryingLoot.CollectLoot();

            }
        }

        // allEmployees is filled before the dead check, so the multiplier covers every cop's data,
        // dead cops included.
        int professionalismMultiplier = ProfessionalismChange.GetProfessionalismMultiplier(allEmployees, !this.battle.MissionFailed);

        bool assault = GameManager.State.Tactics.IsAssault;
        foreach (Cop cop in units)
        {
            if (cop.IsDead)
            {
                continue;
            }

            if (copDead)
            {
                cop.EmployeeData.WatchedCopDie = true;
            }

            if (copsMustWatch)
            {
                cop.EmployeeData.WatchedCivilianDie = true;
            }

            if (civiliansMustWatch)
            {
                cop.EmployeeData.WatchedSuspectEscape = true;
            }

            // Each surviving cop gets one entry keyed by employee Id. The base penalty or award
            // depends on whether the mission is an assault, then is scaled by the multiplier; a
            // base of 5 with a multiplier of 2 gives 10.
            if (this.battle.MissionFailed)
            {
                int toPenalize = assault ? GameParametersDatabase.Instance.AssaultProfessionalismPenalty : GameParametersDatabase.Instance.TacticsProfessionalismPenalty;
                toPenalize *= professionalismMultiplier;
                ProfessionalismChanges[cop.EmployeeData.Id] = new ProfessionalismChange(cop.EmployeeData, toPenalize);
            }
            else
            {
                int award = assault ? GameParametersDatabase.Instance.AssaultProfessionalismAward : GameParametersDatabase.Instance.TacticsProfessionalismAward;
                award *= professionalismMultiplier;
                ProfessionalismChanges[cop.EmployeeData.Id] = new ProfessionalismChange(cop.EmployeeData, award);
            }
        }

        if (this.battle.MissionSuccessfull)
        {
            // On success, every enemy still alive counts as arrested.
            GameManager.State.DayStats.CriminalsArrested += battle.PhaseController.EnemyPhase.EnemiesAlive;
        }


        GameManager.State.DayStats.CriminalsKilled += battle.PhaseController.EnemyPhase.EnemiesKilled;

        GameManager.State.Loot.AddRange(battle.PhaseController.PlayerPhase.CollectedLoot);
        GameManager.State.Inventory.Items.AddRange(battle.PhaseController.PlayerPhase.CollectedItems);

        //Check special BN missions conditions
        GameManager.State.InYourFaceMissions.CheckSpecialConditions();

        // The career stat rises only for a successful mission in which no enemy was killed.
        if (this.battle.MissionSuccessfull && this.battle.PhaseController.EnemyPhase.EnemiesKilled == 0)
        {
            GameManager.State.Stats.NumTacticsWithoutDeath++;
        }

        //Update tacticsFailed daystat for end day stats report
        if (this.battle.MissionFailed)
        {
            GameManager.State.DayStats.TacticsFailed++;
        }
    }

    protected override void OnPhaseEnded()
    {
        // Clears the flag so no cop keeps IsSelected set once the phase is over.
        if (SelectedUnit != null)
        {
            SelectedUnit.IsSelected = false;
        }

        SelectedUnit = null;
    }

    private void SelectNextAvailableUnit(TacticsUnit unit)
    {
        // Selection moves on only when the unit that just acted can execute no more actions;
        // otherwise it stays selected.
        if (!unit.CanExecuteActions)
        {
            var nextUnit = GetNextAvailableUnit();
            if (nextUnit != null)
                this.SelectUnit(nextUnit as Cop);
        }
    }
}
