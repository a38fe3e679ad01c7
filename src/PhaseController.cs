/*
 * Alternates the player and enemy phases and keeps the battle's turn count. Both phases report
 * their end to PhaseEnded. It switches the current phase, advances the counters, removes units due
 * to disappear, checks mission state and raises OnPhaseEnded. The next phase starts only when
 * StartNextPhase is called. It also holds the alarm state, the sniper cooldown and the cops'
 * overwatches, which fire one shot at a time when an enemy triggers them.
 */
using System;
using System.Collections.Generic;

public class PhaseController
{
  private Battle battle;
  private TeamSide startSide;
  private TeamSide activeSide;
  private BattlePhase currentPhase;
  private const float SniperSuccessChance = 0.95f;

  public event System.Action OnPhaseEnded;

  public event Action OnTurnsCountUpdated;

  public PlayerBattlePhase PlayerPhase { get; private set; }

  public EnemyBattlePhase EnemyPhase { get; private set; }

  /// <summary>
  /// Before StartGame assigns a phase, this reports the side the controller was created with.
  /// </summary>
  public TeamSide CurrentSide => this.currentPhase == null ? this.startSide : this.currentPhase.Side;

  public int PhaseNumber { get; private set; }

  public int TurnNumber { get; private set; }

  public int MaxTurnsCount { get; private set; }

  public bool HasTurnLimit => this.MaxTurnsCount > 0;

  /// <summary>
  /// One turn is left while TurnNumber equals MaxTurnsCount: with MaxTurnsCount 10, turn 10 gives 1
  /// and turn 11 gives 0. A MaxTurnsCount of 0 or less makes HasTurnLimit false.
  /// </summary>
  public int TurnsLeft => Math.Max(0, this.MaxTurnsCount + 1 - this.TurnNumber);

  public bool AlarmIsRaised { get; private set; }

  public int SniperCooldownTurns { get; private set; }

  public bool PostponeUsed { get; private set; }

  public PhaseController(TeamSide startSide, int maxTurns, Battle battle)
  {
    this.startSide = startSide;
    this.activeSide = startSide;
    this.TurnNumber = 1;
    this.PhaseNumber = 1;
    this.SniperCooldownTurns = 0;
    this.MaxTurnsCount = maxTurns;
    this.battle = battle;
    this.PlayerPhase = new PlayerBattlePhase(battle, new Action(this.PhaseEnded));
    this.EnemyPhase = new EnemyBattlePhase(battle, new Action(this.PhaseEnded));
  }

  public void StartGame()
  {
    this.PlayerPhase.StartGame();
    switch (this.activeSide)
    {
      case TeamSide.Player:
        this.currentPhase = (BattlePhase) this.PlayerPhase;
        break;
      case TeamSide.Enemy:
        this.currentPhase = (BattlePhase) this.EnemyPhase;
        break;
    }
    Action onTurnsCountUpdated = this.OnTurnsCountUpdated;
    if (onTurnsCountUpdated != null)
      onTurnsCountUpdated();
    // The alarm starts raised for the two tactics ids checked here.
    if (!(GameManager.State.Tactics.Id == "TACTICS0004") && !(GameManager.State.Tactics.Id == "PoliceStation"))
      return;
    this.RaiseAlarm();
  }

  /// <summary>
  /// Sets the limit so TurnsLeft equals turnsLeft. At turn 3 with 2 turns left, MaxTurnsCount
  /// becomes 4, and TurnsLeft is 4 + 1 - 3 = 2.
  /// </summary>
  public void SetReminingTurns(int turnsLeft) => this.MaxTurnsCount = this.TurnNumber - 1 + turnsLeft;

  public void PostponeTheEnd(int turns)
  {
    this.PostponeUsed = true;
    this.MaxTurnsCount += turns;
  }

  public void Update(float deltaTime)
  {
    this.PlayerPhase.Update(deltaTime);
    this.EnemyPhase.Update(deltaTime);
  }

  /// <summary>
  /// Takes effect once; later calls return at once. The alarm callout waits 2.5 seconds and uses a
  /// random conscious cop.
  /// </summary>
  public void RaiseAlarm()
  {
    if (this.AlarmIsRaised)
      return;
    this.AlarmIsRaised = true;
    this.EnemyPhase.OnAlarmRaised();
    Action onTurnsCountUpdated = this.OnTurnsCountUpdated;
    if (onTurnsCountUpdated != null)
      onTurnsCountUpdated();
    this.battle.CheckMissionState();
    CoroutineScheduler.Invoke((Action) (() => TacticsCallOuts.AlarmState(this.PlayerPhase.GetRandomConsiousCop())), 2.5f);
  }

  public void OnSniperPinPointedRoom() => this.SniperCooldownTurns = 4;

  /// <summary>
  /// Starts the 4-turn cooldown whatever the outcome. On 95% of calls the enemy takes a head hit;
  /// otherwise a miss marker shows. In both cases the alarm is raised a second later.
  /// </summary>
  public void SniperKill(Enemy enemy)
  {
    this.SniperCooldownTurns = 4;
    if (UnityEngine.Random.value < SniperSuccessChance)
    {
      CoroutineScheduler.Invoke((Action) (() => TacticsCallOuts.SniperShot()), 0.5f);
      enemy.TakeDamage(InjuryBodyParts.Head, true, (Action) (() => {}));
    }
    else
    {
      CoroutineScheduler.Invoke((Action) (() => TacticsCallOuts.SniperMiss()), 0.5f);
      UnitOverlayInfoManager.AddMarker((TacticsObject) enemy, OverlayMarkers.Miss);
    }
    CoroutineScheduler.Invoke((Action) (() => this.RaiseAlarm()), 1f);
  }

  private List<Overwatch> overwatches = new List<Overwatch>();

  public void RegisterOverwatch(Cop cop, Action callback) => this.overwatches.Add(new Overwatch(cop, this.battle, callback));

  /// <summary>
  /// Returns whether any overwatch can shoot this enemy now, telling the caller to stop. The
  /// callback fires only in that case, after every shot is resolved.
  /// </summary>
  public bool RegisterEnemyForOverwatch(Enemy enemy, Cop possibleTarget, Action<bool> callback)
  {
    bool shouldStop = false;
    foreach (Overwatch overwatch in this.overwatches)
    {
      if (overwatch.CanShoot(enemy, (UnityEngine.Object) possibleTarget == (UnityEngine.Object) overwatch.Cop))
      {
        shouldStop = true;
        break;
      }
    }
    this.RunOverwatch(enemy, possibleTarget, 0, false, (Action<bool>) (shotAt =>
    {
      if (!shouldStop)
        return;
      callback(shotAt);
    }));
    return shouldStop;
  }

  /// <summary>
  /// Fires overwatches in turn. It skips those that can't shoot, fires the first that can, and
  /// resumes from the next index in that shot's callback. With three overwatches where only the
  /// first and third can shoot, the third fires after the first finishes. The callback gets true if
  /// either shot reported true.
  /// </summary>
  private void RunOverwatch(Enemy enemy, Cop possibleTarget, int index, bool shotAt, Action<bool> callback)
  {
    while (index < this.overwatches.Count)
    {
      if (!this.overwatches[index].CanShoot(enemy, (UnityEngine.Object) possibleTarget == (UnityEngine.Object) this.overwatches[index].Cop))
        ++index;
      else
        break;
    }
    if (index >= this.overwatches.Count)
      callback(shotAt);
    else
      this.overwatches[index].Shoot(enemy, (Action<bool>) (s => this.RunOverwatch(enemy, possibleTarget, index + 1, s || shotAt, callback)));
  }

  public void StartNextPhase() => this.currentPhase.StartPhase();

  private void PhaseEnded()
  {
    // Overwatches last through the enemy phase and are cancelled and dropped when it ends.
    if (this.activeSide == TeamSide.Enemy)
    {
      foreach (Overwatch overwatch in this.overwatches)
        overwatch.Cancel();
      this.overwatches.Clear();
    }
    this.SwitchToTheNextPhase();
    this.IncrementTurnsCounters();
    if (this.OnPhaseEnded == null)
      return;
    this.OnPhaseEnded();
  }

  private void SwitchToTheNextPhase()
  {
    switch (this.activeSide)
    {
      case TeamSide.Player:
        this.activeSide = TeamSide.Enemy;
        this.currentPhase = (BattlePhase) this.EnemyPhase;
        break;
      case TeamSide.Enemy:
        this.activeSide = TeamSide.Player;
        this.currentPhase = (BattlePhase) this.PlayerPhase;
        break;
    }
  }

  private void IncrementTurnsCounters()
  {
    ++this.PhaseNumber;
    // TurnNumber grows only when play comes back to the starting side, so one turn spans both
    // phases. The sniper cooldown counts down in these turns.
    if (this.activeSide == this.startSide)
    {
      ++this.TurnNumber;
      if (this.SniperCooldownTurns > 0)
        --this.SniperCooldownTurns;
    }
    this.DisapperUnits();
    this.battle.CheckMissionState();
    Action onTurnsCountUpdated = this.OnTurnsCountUpdated;
    if (onTurnsCountUpdated == null)
      return;
    onTurnsCountUpdated();
  }

  /// <summary>
  /// Removes from the battleground the units whose PhaseToDisappear equals the new phase number.
  /// </summary>
  private void DisapperUnits()
  {
    for (int index = 0; index < this.battle.Battleground.Units.Count; ++index)
    {
      TacticsUnit unit = this.battle.Battleground.Units[index];
      if (unit.PhaseToDisappear == this.PhaseNumber)
      {
        unit.Disappear();
        this.battle.Battleground.RemoveObject((TacticsObject) unit);
      }
    }
  }
}
