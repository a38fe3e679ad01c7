/*
 * Holds one side's units and runs that side's phase. StartPhase marks the phase active and readies
 * the units one at a time, then runs the subclass hook OnStartPhase. Each added unit's ActionDone
 * is passed on as UnitDoneHisAction. When no unit can act any more, AllUnitsDone fires, and the
 * constructor wires that to EndPhase. EndPhase does nothing while preparation or any unit action
 * is still running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BattlePhase
{
  protected Battle battle;
  private Action phaseEndCallback;
  protected List<TacticsUnit> units = new List<TacticsUnit>();

  public abstract TeamSide Side { get; }

  public event Action<TacticsUnit> UnitDoneHisAction;

  public event Action AllUnitsDone;

  public bool IsActive { get; private set; }

  /// <summary>
  /// Set from StartPhase until every unit is prepared and OnStartPhase has invoked its callback.
  /// EndPhase is refused while it is true.
  /// </summary>
  public bool IsPrepairing { get; protected set; }

  public TacticsUnit this[int i] => this.units[i];

  public int UnitsCount => this.units.Count;

  public bool AnyUnitCanExecuteActions
  {
    get
    {
      foreach (TacticsUnit unit in this.units)
      {
        if (unit.CanExecuteActions)
          return true;
      }
      return false;
    }
  }

  public bool AnyUnitExecutingAction
  {
    get
    {
      foreach (TacticsUnit unit in this.units)
      {
        if (unit.IsExecutingAction)
          return true;
      }
      return false;
    }
  }

  protected BattlePhase(Battle battle, Action phaseEndCallback)
  {
    this.battle = battle;
    this.phaseEndCallback = phaseEndCallback;
    this.AllUnitsDone += (Action) (() => this.EndPhase());
  }

  public virtual void Update(float deltaTime)
  {
  }

  public void StartPhase()
  {
    this.IsActive = true;
    this.IsPrepairing = true;
    this.PrepaireUnits(0, (Action) (() => this.OnStartPhase((Action) (() => this.IsPrepairing = false))));
  }

  protected virtual void OnStartPhase(Action callback) => callback();

  /// <summary>
  /// Recurses through the list. Unit 0 gets OnTurnStarted, and its callback prepares unit 1, and so
  /// on. With 3 units the final callback runs after the third unit's callback; with none it runs at
  /// once.
  /// </summary>
  private void PrepaireUnits(int index, Action callback)
  {
    if (index >= this.units.Count)
    {
      callback();
    }
    else
    {
      TacticsUnit unit = this.units[index];
      unit.OnTurnStarted((Action) (() => this.PrepaireUnits(index + 1, callback)));
    }
  }

  public void EndPhase()
  {
    if (this.AnyUnitExecutingAction || this.IsPrepairing)
    {
      Debug.Log((object) "A unit is still executing some action, cannot end phase.");
    }
    else
    {
      this.IsActive = false;
      this.OnPhaseEnded();
      // The owner's callback runs before the units receive OnTurnEnded.
      this.phaseEndCallback();
      foreach (TacticsUnit unit in this.units)
        unit.OnTurnEnded();
    }
  }

  public void AddUnit(TacticsUnit unit)
  {
    if (!this.units.Contains(unit))
    {
      this.units.Add(unit);
      unit.ActionDone += (Action<TacticsUnit>) (u =>
      {
        Action<TacticsUnit> unitDoneHisAction = this.UnitDoneHisAction;
        if (unitDoneHisAction != null)
          unitDoneHisAction(u);
        // Checked after every completed action, so the phase tries to end as soon as the last unit
        // with actions left finishes.
        if (this.AnyUnitCanExecuteActions)
          return;
        Action allUnitsDone = this.AllUnitsDone;
        if (allUnitsDone == null)
          return;
        allUnitsDone();
      });
    }
    else
      Debug.LogWarning((object) string.Format("Can not add unit '{0}' to team because it's already exist.", (object) unit.Name));
  }

  public TacticsUnit GetNextAvailableUnit()
  {
    for (int index = 0; index < this.units.Count; ++index)
    {
      TacticsUnit unit = this.units[index];
      if (unit.CanExecuteActions)
        return unit;
    }
    return (TacticsUnit) null;
  }

  protected virtual void OnPhaseEnded()
  {
  }
}
