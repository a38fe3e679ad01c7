/*
 * Runs the enemy turn as a coroutine started from OnStartPhase. Each turn it resets the per-turn
 * quotas for Offensive and Careful behaviour, then spawns at most one enemy per spawn point whose
 * cell is free. It then gives each eligible enemy its own turn coroutine in list order. Behaviour
 * is picked just before the enemy acts and reset to Passive afterwards. The phase ends when the
 * loop finishes, unless the game ended during it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBattlePhase : BattlePhase
{
  /// <summary>
  /// Spawn records for this phase, built from the battle start data. Their MaxSpawns counts are
  /// decremented here as enemies appear.
  /// </summary>
  private List<EnemySpawnPointData> spawnPoints;
  private Coroutine turnCoroutine;
  private int maxOffensiveUnits = 3;
  private int maxCarefulUnits = 3;
  private int remainingOffensiveCount;
  private int remainingCarefulCount;

  public override TeamSide Side => TeamSide.Enemy;

  public bool WaitForScriptedEnemy { get; set; }

  public int EnemiesAlive
  {
    get
    {
      int enemiesAlive = 0;
      foreach (Enemy unit in this.units)
      {
        if (!unit.IsDead)
          ++enemiesAlive;
      }
      return enemiesAlive;
    }
  }

  public int EnemiesKilled
  {
    get
    {
      int enemiesKilled = 0;
      foreach (TacticsUnit unit in this.units)
      {
        if (unit.IsDead)
          ++enemiesKilled;
      }
      return enemiesKilled;
    }
  }

  public Enemy Leader
  {
    get
    {
      foreach (Enemy unit in this.units)
      {
        if (unit.IsLeader)
          return unit;
      }
      return (Enemy) null;
    }
  }

  /// <summary>
  /// Counts enemies that are conscious, uninjured and not frozen. It is the divisor for the
  /// behaviour chances in SetOffensiveness.
  /// </summary>
  public int ActiveEnemies
  {
    get
    {
      int activeEnemies = 0;
      foreach (Enemy unit in this.units)
      {
        if (unit.IsConscious && unit.Injury == InjuryBodyParts.None && unit.FreezeTurns == 0)
          ++activeEnemies;
      }
      return activeEnemies;
    }
  }

  /// <summary>
  /// Starts as the sum of MaxSpawns over all spawn points and drops by one per spawned enemy.
  /// </summary>
  public int NumLeftToSpawn { get; private set; }

  public EnemyBattlePhase(Battle battle, Action phaseEndCallback)
    : base(battle, phaseEndCallback)
  {
    this.spawnPoints = new List<EnemySpawnPointData>();
    for (int index = 0; index < battle.StartData.EnemySpawnPoints.Count; ++index)
    {
      EnemySpawnPointData spawnPoint = battle.StartData.EnemySpawnPoints[index];
      this.NumLeftToSpawn += spawnPoint.MaxSpawns;
      this.spawnPoints.Add(new EnemySpawnPointData(spawnPoint));
    }
    this.maxOffensiveUnits = battle.MaxOffensiveEnemies;
    this.maxCarefulUnits = battle.MaxCarefulEnemies;
  }

  /// <summary>
  /// Returns true only when at most 2 enemies are active and a 40% roll succeeds. Every other case
  /// raises the alarm. In the low-activity case a failed roll also raises the offensive quota by 2
  /// for later turns.
  /// </summary>
  public bool OnSirenUsed()
  {
    if (this.ActiveEnemies > 2)
    {
      this.battle.PhaseController.RaiseAlarm();
      return false;
    }
    if ((double) UnityEngine.Random.value < 0.40000000596046448)
      return true;
    this.maxOffensiveUnits += 2;
    this.battle.PhaseController.RaiseAlarm();
    return false;
  }

  public void OnAlarmRaised()
  {
    foreach (Enemy unit in this.units)
      unit.OnAlarmRaised();
  }

  /// <summary>
  /// The coroutine is only started here, so the callback, and with it the end of preparation, runs
  /// at once while the enemy turn is still playing out.
  /// </summary>
  protected override void OnStartPhase(Action callback)
  {
    this.turnCoroutine = CoroutineScheduler.RunCoroutine(this.TurnCoroutine());
    callback();
  }

  /// <summary>
  /// Pressing F while the phase is active kills the turn coroutine and all unit coroutines, then
  /// forces the phase to end.
  /// </summary>
  public override void Update(float deltaTime)
  {
    if (!this.IsActive || !UnityEngine.Input.GetKeyDown("f"))
      return;
    if (this.turnCoroutine != null)
    {
      CoroutineScheduler.KillCoroutine(this.turnCoroutine);
      this.turnCoroutine = (Coroutine) null;
    }
    foreach (TacticsUnit unit in this.units)
      unit.StopAllCoroutines();
    this.EndPhase();
  }

  private IEnumerator TurnCoroutine()
  {
    bool allCopsInjured = true;
    for (int index = 0; index < this.battle.PhaseController.PlayerPhase.UnitsCount; ++index)
    {
      TacticsUnit unit = this.battle.PhaseController.PlayerPhase[index];
      if (unit.IsConscious && unit.Injury == InjuryBodyParts.None)
      {
        allCopsInjured = false;
        break;
      }
    }
    // If no player unit is both conscious and uninjured, every enemy may turn Offensive. The field
    // keeps this raised quota for later turns.
    if (allCopsInjured)
      this.maxOffensiveUnits = this.UnitsCount;
    this.remainingOffensiveCount = this.maxOffensiveUnits;
    this.remainingCarefulCount = this.maxCarefulUnits;
    this.SpawnNewEnemies();
    yield return (object) new WaitForSeconds(0.5f);
    yield return (object) new WaitWhile((Func<bool>) (() => this.battle.TacticsUI.ModalUIVisible));
    for (int i = 0; i < this.UnitsCount; ++i)
    {
      // While a scripted enemy is awaited, the remaining units are skipped rather than delayed, so
      // they get no turn this phase.
      if (this.WaitForScriptedEnemy)
        continue;
      Enemy unit = this[i] as Enemy;
      if (unit.IsDead || unit.RemainingStunnedTurns > 0 || unit.Injury == InjuryBodyParts.Torso || unit.IsArrested || unit.IsBeingCarried || unit.IsInSafeZone || unit.FreezeTurns > 0)
        continue;
      this.battle.Battleground.UpdateGridForCharacter((TacticsUnit) unit);
      unit.DoingTurn = true;
      this.SetOffensiveness(unit);
      yield return (object) CoroutineScheduler.RunCoroutine(unit.TurnCoroutine());
      unit.DoingTurn = false;
      // Resetting to Passive makes the next SetOffensiveness call roll again.
      unit.Behaviour = AIBehaviours.Passive;
      if (unit.IsVisible)
        yield return (object) new WaitForSeconds(0.5f);
      // Leaves without calling EndPhase once the battle is over.
      if (this.battle.GameEnded)
        yield break;
    }
    yield return (object) new WaitWhile((Func<bool>) (() => this.WaitForScriptedEnemy));
    yield return (object) new WaitForSeconds(0.5f);
    this.EndPhase();
    this.turnCoroutine = (Coroutine) null;
  }

  /// <summary>
  /// Offensive enemies stay Offensive and hand-injured ones become Passive. Otherwise the offensive
  /// quota is filled first and the careful quota second. Example: with 1 offensive slot left and 4
  /// active enemies, a healthy enemy turns Offensive with chance 1/4. If not, it turns Careful with
  /// chance remainingCareful/4. Leg injuries, or enough slots for every active enemy, skip the
  /// roll.
  /// </summary>
  private void SetOffensiveness(Enemy enemy)
  {
    if (enemy.Behaviour == AIBehaviours.Offensive)
      return;
    if (enemy.Injury == InjuryBodyParts.Hand)
    {
      enemy.Behaviour = AIBehaviours.Passive;
    }
    else
    {
      if (this.remainingOffensiveCount >= this.ActiveEnemies || enemy.Injury == InjuryBodyParts.Leg)
        enemy.Behaviour = AIBehaviours.Offensive;
      else
        enemy.Behaviour = (double) UnityEngine.Random.value < (double) this.remainingOffensiveCount / (double) this.ActiveEnemies ? AIBehaviours.Offensive : AIBehaviours.Passive;
      if (enemy.Behaviour == AIBehaviours.Passive)
        enemy.Behaviour = (double) UnityEngine.Random.value < (double) this.remainingCarefulCount / (double) this.ActiveEnemies ? AIBehaviours.Careful : AIBehaviours.Passive;
      if (enemy.Behaviour == AIBehaviours.Offensive)
        --this.remainingOffensiveCount;
      if (enemy.Behaviour != AIBehaviours.Careful)
        return;
      --this.remainingCarefulCount;
    }
  }

  private void SpawnNewEnemies()
  {
    for (int index = 0; index < this.spawnPoints.Count; ++index)
    {
      EnemySpawnPointData spawnPoint = this.spawnPoints[index];
      // Points with no spawns left are skipped, and an occupied cell blocks spawning at that point
      // this phase.
      if (spawnPoint.MaxSpawns != 0)
      {
        CellData cellBy2dCoords = this.battle.grid.GetCellBy2DCoords(spawnPoint.X, spawnPoint.Y);
        if (!(this.battle.Battleground.GetObjectInCell(cellBy2dCoords.PositionX, cellBy2dCoords.PositionY) != null))
        {
          Enemy enemy = UnityEngine.Object.Instantiate<Enemy>(this.battle.EnemyPrefabs[this.battle.EnemyPrefabNames[spawnPoint.MeshIndex]] as Enemy);
          enemy.transform.position = CellData.GetCellWorldPos3D(spawnPoint.X, spawnPoint.Y);
          enemy.transform.rotation = cellBy2dCoords.ContentRotation;
          enemy.GridX = spawnPoint.X;
          enemy.GridY = spawnPoint.Y;
          enemy.Initialize(this.battle, new EnemyData());
          // Spawning happens before the unit loop, so new enemies act this same phase as Offensive
          // with full action points.
          enemy.Behaviour = AIBehaviours.Offensive;
          enemy.ActionPoints = enemy.MaxActionPointsCount;
          this.battle.Battleground.AddObject((TacticsObject) enemy);
          this.AddUnit((TacticsUnit) enemy);
          --spawnPoint.MaxSpawns;
          --this.NumLeftToSpawn;
        }
      }
    }
  }
}
