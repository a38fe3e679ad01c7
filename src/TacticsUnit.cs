using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TacticsUnit : TacticsObject {

    #region Public events

    public event Action<TacticsUnit> TurnStarted;
    public event Action<TacticsUnit, TacticsActions> ActionStarted;
    public event Action<TacticsUnit> ActionDone;

    #endregion

    #region Editor fields

    [SerializeField]
    public TacticsUnitController UnitController;

    [SerializeField]
    private CharacterAnimation CharacterAnimation;

    [SerializeField]
    [Tooltip("Used for improving the aiming.")]
    public Transform AimTarget;

    [SerializeField]
    public CharacterEffectManager EffectManager;

    [SerializeField]
    public GameObject TaserShockEffect;

    [SerializeField]
    private float MinRunDistance = 4f;

    [SerializeField]
    public CharacterVerticalAim VerticalAim;

    [SerializeField]
    private CharacterFootStep FootSteps;

    #endregion

    #region Public fields

    /// <summary>
    /// The id of this unit.
    /// </summary>
    public string Id { get; private set; }

    public string Name { get; private set; }

    /// <summary>
    /// Whether this unit can currently execute any actions or not.
    /// </summary>
    public bool HasActionPoints { get { return ActionPoints > 0; } }

    /// <summary>
    /// The actions points left for this unit.
    /// </summary>
    public int ActionPoints { get; set; }

    /// <summary>
    /// The action points before starting an action. Mainly used when doing something with a gun that is later cancelled.
    /// </summary>
    public int PrevActionPoints { get; set; }

    public virtual int MaxActionPointsCount { get { return 2; } }

    public InjuryBodyParts Injury { get; set; }

    /// <summary>
    /// Remaining turns until the unit will die because of its injury.
    /// </summary>
    public int BloodlossTurnsTillDeath { get; private set; }

    /// <summary>
    /// How many turns this had to loose blood before dying.
    /// </summary>
    public int BloodlossTurns { get; private set; }

    public bool IsDead { get; private set; }

    /// <summary>
    /// True if the unit managed to leave their unit through the exit.
    /// </summary>
    public bool IsInSafeZone { get; private set; }

    /// <summary>
    /// The phase in which this unit will automatically disappear.
    /// They disappear if are dead or left to a safe zone.
    /// </summary>
    public int PhaseToDisappear { get; private set; }

    /// <summary>
    /// Remaining turns that the unit will be unabled to act.
    /// </summary>
    public int RemainingStunnedTurns { get; set; }

    /// <summary>
    /// How many turns this unit will be unable to act.
    /// </summary>
    public int StunnedTurns { get; private set; }

    public CharacterAnimation AnimationLibrary { get { return CharacterAnimation; } }

    public bool IsMoving { get; protected set; }

    public bool IsRotating { get { return UnitController.DoingLookAtTarget; } }

    /// <summary>
    /// The action that the unit is currently executing.
    /// </summary>
    public TacticsActions ExecutingAction { get; private set; }

    /// <summary>
    /// True if the unit is executing any action, like: Attack, Arrest, Order to Surrender, Drag corpse...
    /// </summary>
    public bool IsExecutingAction { get; private set; }

    /// <summary>
    /// True if this unit executed any action in this turn.
    /// </summary>
    public bool ExecutedActionInThisTurn { get; private set; }

    /// <summary>
    /// True if the unit is not unconscious and isn't being carried by any other unit.
    /// </summary>
    public virtual bool IsConscious {
        get {
            return !IsDead && RemainingStunnedTurns == 0 && !IsBeingCarried && !IsInSafeZone && Injury != InjuryBodyParts.Torso;
        }
    }

    /// <summary>
    /// True if this unit can execute any actions (conscious and with action points left).
    /// </summary>
    public bool CanExecuteActions { get { return IsConscious && ActionPoints > 0; } }

    /// <summary>
    /// True if the unit can shoot or tries to do (if the shot could be aborted).
    /// This is true until the player clicks on a targeted cell.
    /// </summary>
    public virtual bool CanShootAtAll { get { return IsConscious && Injury != InjuryBodyParts.Hand; } }

    /// <summary>
    /// True if the unit can move.
    /// </summary>
    public bool CanMove { get { return CanExecuteActions && Injury != InjuryBodyParts.Leg; } }

    /// <summary>
    /// How many cells the unit can move (using movement points).
    /// </summary>
    public virtual int MaxMoveDistance { get { return 6; } }

    /// <summary>
    /// How far the unit can 'see' other units.
    /// </summary>
    public virtual int ViewDistance { get { return 10; } }

    public UnitCover Cover { get; private set; }

    /// <summary>
    /// How far the unit can shoot other units (at most). See also <see cref="ViewDistance"/>.
    /// </summary>
    public virtual int MaxShotRange { get { return 10; } }

    public int CurrentShotRange {
        get {
            return Mathf.Min(MaxShotRange, ViewDistance);
        }
    }

    public TacticsUnit CarryingUnit { get; private set; }

    public TacticsUnit UnitCarryingThis { get; private set; }

    /// <summary>
    /// The loot box that the unit is carrying. Not supported for dragging corpses.
    /// </summary>
    public TacticsLootBox CarryingLoot { get; private set; }

    /// <summary>
    /// True if the unit is carrying another unit or a loot box.
    /// </summary>
    public bool IsCarrying { get { return CarryingUnit != null || CarryingLoot != null; } }

    /// <summary>
    /// True if the unit is being carried by another unit.
    /// </summary>
    public bool IsBeingCarried { get; private set; }

    /// <summary>
    /// The GameObject that the unit is carrying (unit or loot box).
    /// </summary>
    public GameObject CarryingGameObject {
        get {
            if (CarryingUnit != null) return CarryingUnit.gameObject;
            if (CarryingLoot != null) return CarryingLoot.gameObject;
            return null;
        }
    }

    public override bool BlocksCell {
        get {
            // Blocks the cell if alive and not unconscious.
            return !IsDead && Injury != InjuryBodyParts.Torso;
        }
    }

    public override bool CanUnitStopOnCell {
        get {
            return IsDead;
        }
    }

    #endregion

    #region Other fields

    [NonSerialized]
    private Battle battle;

    private int lastCoverEdgeUsed;
    private int lastTargetCoverEdgeUsed;

    private const float BestDistanceChance = 0.5f;
    private const float WorstDistanceChance = -0.5f;
    private const float ShotChanceMultiplier = 0.95f;

    private List<Action<Action>> turnStartActions = new List<Action<Action>>();
    private List<int> rayCastEdges = new List<int>();

    #endregion

    #region General

    public void RegisterActionOnTurnStar(Action<Action> action) {
        turnStartActions.Add(action);
    }

    /// <summary>
    /// Order: event, skip if gone, refill points, queued turn-start actions, then bleed and stun
    /// ticks. A torso-injured unit keeps 0 points because the refill is skipped.
    /// </summary>
    public virtual void OnTurnStarted(Action callback) {
        if (TurnStarted != null) {
            TurnStarted(this);
        }
        if (IsDead || IsInSafeZone) {
            callback();
            return;
        }
        if (Injury != InjuryBodyParts.Torso) {
            ActionPoints = MaxActionPointsCount;
        }
        ExecutedActionInThisTurn = false;
        // Bleed and stun only tick after every registered turn-start action has completed, and the
        // camera only moves when one of them applies.
        DoActionsOnTurnStart(0, () => {
            if (Injury != InjuryBodyParts.None || RemainingStunnedTurns > 0) {
                FocusCamera(() => {
                    DoInjury(() => {
                        DoStun(callback);
                    });
                });
            }
            else {
                callback();
            }
        });
    }

    /// <summary>
    /// Runs the registered actions one after another, each waiting for the previous one's
    /// continuation. The list is cleared, so registrations last for one turn only.
    /// </summary>
    private void DoActionsOnTurnStart(int index, Action callback) {
        if (index >= turnStartActions.Count) {
            turnStartActions.Clear();
            callback();
            return;
        }
        turnStartActions[index](() => DoActionsOnTurnStart(index + 1, callback));
    }

    protected void FocusCamera(Action callback) {
        // If the unit type is enemy and it hasn't been discovered, don't focus the camera.
        if (this is Enemy && !IsVisible) {
            callback();
            return;
        }

        var offset = -battle.TacticsUI.RadialMenu.CenterOffset;
        battle.CameraController.SetTarget(transform, offset, false, callback, .1f);
    }

    private void DoInjury(Action callback) {
        if (Injury == InjuryBodyParts.None) {
            callback();
            return;
        }

        // The counter drops before the check, so a unit with N bloodloss turns dies at the start
        // of its Nth turn after injury.
        BloodlossTurnsTillDeath--;
        // Hidden enemies skip the marker and animation so nothing is revealed; the death check
        // still runs.
        if (this is Enemy && (this as Enemy).IsVisible == false) {
            if (BloodlossTurnsTillDeath == 0) {
                Kill();
            }
            callback();
            return;
        }

        // The marker gets the count before and after this tick, plus the total, to animate the
        // change.
        UnitOverlayInfoManager.AddBloodlossMarker(transform.position, BloodlossTurnsTillDeath + 1, BloodlossTurnsTillDeath, BloodlossTurns, () => {
            if (BloodlossTurnsTillDeath == 0) {
                Kill();
                // A carried unit that dies must be dropped by its carrier, which also plays the
                // drop animation.
                if (IsBeingCarried) {
                    UnitCarryingThis.ThrowDownBody(callback);
                }
                else {
                    AnimationLibrary.Death(false, () => callback());
                }
            }
            else {
                callback();
            }
        });
    }

    private void DoStun(Action callback) {
        if (IsDead || RemainingStunnedTurns == 0) {
            callback();
            return;
        }

        // Stun ends when the counter reaches 0 at turn start, so a 1-turn stun costs one turn.
        RemainingStunnedTurns--;
        if (this is Enemy && (this as Enemy).IsVisible== false) {
            if (RemainingStunnedTurns == 0) {
                OnStunStateChanged();
                AnimationLibrary.EndStun();
                Cover.Update();
                if (Cover.IsInHalfCover) AnimationLibrary.ChangeCover(true);
            }
            callback();
            return;
        }

        UnitOverlayInfoManager.AddStunMarker(transform.position, RemainingStunnedTurns + 1, RemainingStunnedTurns, StunnedTurns, () => {
            if (RemainingStunnedTurns == 0) {
                OnStunStateChanged();
                AnimationLibrary.EndStun();
                Cover.Update();
                // A unit that wakes in half cover crouches back into it before the turn continues.
                if (Cover.IsInHalfCover) AnimationLibrary.ChangeCover(true, callback: callback);
                else callback();
            }
            else {
                callback();
            }
        });
    }

    public virtual void OnTurnEnded() {

    }

    /// <summary>
    /// Mark this unit as arrived to the safezone.
    /// </summary>
    public void EnterSafeZone() {
        UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.SafeZone, 0);
        ActionPoints = 0;
        IsInSafeZone = true;
        // The unit disappears two phases from now.
        PhaseToDisappear = battle.PhaseController.PhaseNumber + 2;
        SetColor(disabledColor);
        battle.CheckMissionState();
        if (battle.Battleground.AnyCopCanEnterSafeZone) {
            battle.Battleground.RemoveObject(this);
            Disappear();
            // A phase of 0 marks a unit that was removed at once rather than later.
            PhaseToDisappear = 0;
            battle.grid.ChangeCellStatus(GridX, GridY, true);
            battle.grid.UpdateNeighborsAroundCell(GridX, GridY);
        }
        else if (this is Cop) {
            TacticsCallOuts.CopEvacuated(battle.PhaseController.PlayerPhase.GetRandomConsiousCop());
        }
    }

    /// <summary>
    /// Kill the unit. This is only done by taking damage or checking its injuries.
    /// </summary>
    public void Kill() {
        Cover.Update();
        AnimationLibrary.CancelIdleAnimation();
        UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Death, 0);
        IsDead = true;
        PhaseToDisappear = battle.PhaseController.PhaseNumber + 2;
        battle.CheckMissionState();
        // A carried body is already off the grid, so only its cell's neighbours need updating.
        if (!IsBeingCarried)
            battle.Battleground.MakeCellPassable(GridX, GridY);
        battle.grid.UpdateNeighborsAroundCell(GridX, GridY);
        BattleFieldEffectsManager.AddBlood(GridX, GridY, true, 0);
        OnDeath();
    }

    /// <summary>
    /// Orders the unit controller to move the unit along the given path.
    /// Handles entering/exitting cover and shows the corresponding animations.
    /// </summary>
    /// <param name="cells">The cells that the unit had to walk through to arrive to
    /// its destination cell (wich is the last one in the row).
    /// </param>
    /// <param name="canRun">True if the unit can run between cells.</param>
    /// <param name="canMoveFast">A function that receives (previousCell, newCell) and
    /// returns true if the unit is allowed to switch the step speed to move through the newCell. This is used to handle entering/exiting cover.</param>
    /// <param name="newCellCallback">A function that receives (previousCell, newCell) and
    /// returns the PatchActions value to continue or stop the path.</param>
    /// <param name="pathEndCallback">A function that receives the last cell that the unit walked through and the
    /// PathActions value to indicate if the path ended without issues or was aborted early.
    /// This function performs the remaining actions based on the returned value. ie: "Observe".
    /// </param>
    /// <param name="continuing">True if the path movement is a continuation of the current one.</param>
    protected void FollowPath(
        List<CellData> cells,
        bool canRun,
        Func<CellData, CellData, bool> canMoveFast,
        Func<CellData, CellData, PathActions> newCellCallback,
        Action<CellData, PathActions> pathEndCallback,
        bool continuing = false
    ) {
        // Once the alarm is raised, units always run. Before that they only run on paths longer
        // than MinRunDistance when allowed. A carrying unit never runs.
        var shouldRun = battle.PhaseController.AlarmIsRaised;
        if (!battle.PhaseController.AlarmIsRaised) {
            shouldRun = canRun && cells.Count > MinRunDistance;
        }

        shouldRun &= !IsCarrying;

        IsMoving = true;

        // A path needs at least two cells here to face out of cover. A continuing path skips this
        // because the unit has already left cover.
        if (Cover.IsInHalfCover && !continuing) {
            var startDirection = (cells[1].PositionWorldSpace3D - cells[0].PositionWorldSpace3D).normalized;
            AnimationLibrary.ChangeCover(false, startDirection, () => {
                FollowAfterExitingCover(cells, shouldRun, canMoveFast, newCellCallback, pathEndCallback, continuing);
            });
        }
        else {
            FollowAfterExitingCover(cells, shouldRun, canMoveFast, newCellCallback, pathEndCallback, continuing); ;
        }
    }

    /// <summary>
    /// Perform the movement of the unit.
    /// Called by <see cref="FollowPath"/> after checking to exit cover.
    /// </summary>
    private void FollowAfterExitingCover(
        List<CellData> cells,
        bool canRun,
        Func<CellData, CellData, bool> canMoveFast,
        Func<CellData, CellData, PathActions> newCellCallback,
        Action<CellData, PathActions> pathEndCallback,
        bool continuing
    ) {
        UnitController.FollowPath(
            cells, canRun, this is Cop, canMoveFast, (previousCell, newCell) =>
        {
            battle.Battleground.MoveObjectToNewCell(this, newCell.PositionX, newCell.PositionY);

            if (CarryingUnit != null)
            {
                // The carried unit is off the grid but follows the carrier's cell, so dropping it
                // and reading its position work.
                CarryingUnit.GridX = GridX;
                CarryingUnit.GridY = GridY;
            }

            // Only a hand injury, or a bleeding carried body, leaves a blood trail while moving.
            if (Injury == InjuryBodyParts.Hand)
            {
                BattleFieldEffectsManager.AddBlood(GridX, GridY, false, BloodlossTurnsTillDeath);
            } else if (CarryingUnit != null && CarryingUnit.Injury != InjuryBodyParts.None) {
                BattleFieldEffectsManager.AddBlood(GridX, GridY, false, CarryingUnit.BloodlossTurnsTillDeath);
            }

            return newCellCallback(previousCell, newCell);
        }, (cell, action) =>
        {
            // If movement ended but needs to do something (like observe), just send the callback now.
            if (action == PathActions.AbruptStop)
            {
                pathEndCallback(cell, action);
            }
            else
            {
                // Passing the same cell twice asks whether the unit may turn fast while at its
                // final cell.
                FinishFollowPath(canMoveFast(cell, cell), () => { pathEndCallback(cell, action); });
            }
        },
        continuing);
    }

    /// <summary>
    /// Performs the necessary animations to enter the cover at the destination cell.
    /// This should be called after <see cref="FollowPath"/>.
    /// </summary>
    /// <param name="canMoveFast">True if the unit can stand to cross cells. False if it needs to look to one side to cross (as when is in cover).</param>
    /// <param name="callback">Callback to be called after finishing the animations.
    /// </param>
    public void FinishFollowPath(bool canMoveFast, Action callback) {
        // IsMoving stays true until the cover turn and crouch animations finish.
        if (Cover.IsInCover) {
            UnitController.LookAtPosition(transform.position + Cover.SuggestedDirection, canMoveFast, false, () => {
                if (Cover.IsInHalfCover) {
                    AnimationLibrary.ChangeCover(callback: () => {
                        IsMoving = false;
                        callback();
                    });
                }
                else {
                    IsMoving = false;
                    callback();
                }
            });
        }
        else {
            IsMoving = false;
            callback();
        }
    }

    public void LookAtPosition(Vector3 target, bool rotateFast, bool finishCompletely, Action callback) {
        UnitController.LookAtPosition(target, rotateFast, finishCompletely, callback);
    }

    public void TakeDamage(InjuryBodyParts bodyPart, bool gunshot, Action callback) {
        // Kill if the bodypart is head, or if is already injuried.
        if (bodyPart == InjuryBodyParts.Head || Injury != InjuryBodyParts.None) {
            if (bodyPart == InjuryBodyParts.Head && Injury == InjuryBodyParts.None) {
                Kill();
                AnimationLibrary.GetInjured(InjuryBodyParts.Head, gunshot, () => callback());
            }
            else {
                Kill();
                AnimationLibrary.Death(gunshot, () => callback());
            }
        }
        else {
            Injury = bodyPart;
            UnitOverlayInfoManager.AddMarkerForInjury(this, bodyPart);
            Cover.Update();
            // Enemies and other units may get different bleed durations for the same body part.
            BloodlossTurnsTillDeath = bodyPart.GetBloodLossTurns(this is Enemy);
            BloodlossTurns = BloodlossTurnsTillDeath;

            AnimationLibrary.GetInjured(bodyPart, gunshot, () => {
                callback();
            });

            // A torso hit knocks the unit down, so its cell becomes passable and mission state may
            // change.
            if (Injury == InjuryBodyParts.Torso) {
                battle.Battleground.MakeCellPassable(GridX, GridY);
                battle.CheckMissionState();
            }

            Cover.Update();
            OnTakedamage();
        }

        if (!IsDead) {
            if (bodyPart == InjuryBodyParts.Torso) {
                BattleFieldEffectsManager.AddBlood(this.GridX, this.GridY, true, BloodlossTurnsTillDeath);
            } else {
                BattleFieldEffectsManager.AddBlood(this.GridX, this.GridY, false, BloodlossTurnsTillDeath);
            }
        }

        // Dead or downed units lose any points left this turn.
        if (IsDead || Injury == InjuryBodyParts.Torso) {
            // Remove action points.
            ActionPoints = 0;
        }
    }

    public void GetStunned(int turns, bool isTaser = false) {
        // A new stun never shortens an existing one; the total becomes the new maximum.
        RemainingStunnedTurns = Mathf.Max(RemainingStunnedTurns, turns);
        StunnedTurns = RemainingStunnedTurns;

        UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Stun, turns);

        if (Cover.IsInHalfCover) {
            // Leaving half cover is started without waiting, so it overlaps the stun animation.
            AnimationLibrary.ChangeCover(false, callback: () => { });
        }

        Cover.Update();

        AnimationLibrary.BeginStun(isTaser);

        OnStunStateChanged();
    }

    public void BeginExecutingAction(TacticsActions action) {
        IsExecutingAction = true;
        ExecutedActionInThisTurn = true;
        ExecutingAction = action;
        OnActionStarted();
        if (ActionStarted != null) {
            ActionStarted(this, action);
        }
    }

    public void EndExecutingAction(int points = 1) {
        ActionPoints -= points;
        IsExecutingAction = false;
        OnActionDone();
        if (ActionDone != null) {
            ActionDone(this);
        }
    }

    protected void ClearActionPoints() {
        ActionPoints = 0;
        IsExecutingAction = false;
        OnActionDone();
        if (ActionDone != null) {
            ActionDone(this);
        }
    }

    #endregion

    #region Carrying bodies

    /// <summary>
    /// Carries another unit, whether is dead or unconscious.
    /// </summary>
    public void PickUp(TacticsUnit unit, Action callback) {
        // The carried unit is removed from the grid, then snapped to the carrier's transform once
        // the lift state is reached.
        CarryingUnit = unit;

        // Mark the target unit as being carried.
        unit.IsBeingCarried = true;
        unit.UnitCarryingThis = this;

        // Remove the target unit from the grid.
        battle.Battleground.RemoveObject(unit);
        unit.GridX = GridX;
        unit.GridY = GridY;

        AnimationLibrary.SetCarryingBody(true, () => {
            unit.AnimationLibrary.SetBeingCarried(true);
            unit.AnimationLibrary.WaitForStateWithTag("lift", () => {
                UnitController.SetCarryingUnit(CarryingUnit.UnitController);

                // Then, the position is restored and set to be a child of the cop.
                unit.transform.position = transform.position;
                unit.transform.rotation = transform.rotation;
            }
            );
        }, callback);
        Cover.Update();
    }

    public void ThrowDownBody(Action callback) {
        int putDownX, putDownY;

        // The chosen drop cell may be the carrier's own cell.
        battle.Battleground.GetBestCellToPutDown(this, out putDownX, out putDownY);

        // Avoid looking at target if is the same cell.
        if (putDownX == GridX && putDownY == GridY) {
            PutDownBody(putDownX, putDownY, callback);
        }
        else {
            LookAtPosition(CellData.GetCellWorldPos3D(putDownX, putDownY), false, true, () => {
                PutDownBody(putDownX, putDownY, callback);
            });
        }
    }

    public void PutDownBody(int x, int y, Action callback) {
        CarryingUnit.IsBeingCarried = false;
        CarryingUnit.UnitCarryingThis = null;
        CarryingUnit.GridX = x;
        CarryingUnit.GridY = y;

        UnitController.SetCarryingUnit(null);
        // Dead bodies go back on the grid at once. Living units are only re-added after their
        // put-down animation leaves the "putdown" state.
        if (CarryingUnit.IsDead) {
            battle.Battleground.AddObject(CarryingUnit);

            // If target cell is the same cell where the current cop stands, just put it there without walking.
            if (x == GridX && y == GridY) {
                CarryingUnit.transform.position = CellData.GetCellWorldPos3D(x, y);
                CarryingUnit.AnimationLibrary.ThrowBodyInPlace();
                AnimationLibrary.SetCarryingBody(false);
                CarryingUnit = null;
                callback();
            }
            else {
                CarryingUnit.transform.position = CellData.GetCellWorldPos3D(GridX, GridY);
                CarryingUnit.AnimationLibrary.ThrowBody();
                AnimationLibrary.ThrowBody(() => {
                    AnimationLibrary.SetCarryingBody(false);
                    CarryingUnit = null;
                    callback();
                });
            }
        }
        else {
            CarryingUnit.AnimationLibrary.SetBeingCarried(false);
            AnimationLibrary.SetCarryingBody(false,
                actionCallback: () => {
                    // The end callback may clear CarryingUnit before the put-down state ends.
                    TacticsUnit putDownUnit = CarryingUnit;
                    putDownUnit.AnimationLibrary.WaitForStateWithoutTag("putdown", () => {
                        putDownUnit.transform.position = CellData.GetCellWorldPos3D(x, y);
                        battle.Battleground.AddObject(putDownUnit);
                    });
                },
                endCallback: () => {
                    // A unit that has been put down loses its remaining points this turn. A
                    // leg-injured one is shown dimmed.
                    CarryingUnit.ActionPoints = 0;
                    if (CarryingUnit.Injury == InjuryBodyParts.Leg) {
                        CarryingUnit.SetColor(new Color(0.25f, 0.25f, 0.25f));
                    }

                    if (CarryingUnit.IsInSafeZone) {
                        // Waits one second if the unit was put down in the safe zone, as it is
                        // disappearing.
                        this.InvokeAction(callback, 1f);
                    }
                    else callback();
                    // CarryingUnit is cleared after the callback, so the callback still sees the
                    // carried unit.
                    CarryingUnit = null;
                }
            );
        }
    }

    #endregion

    #region Carrying loot

    public void PickUpBox(TacticsLootBox box, Action callback) {
        CarryingLoot = box;
        battle.Battleground.RemoveObject(box);

        AnimationLibrary.PickUpBox(() => {
            // The box is hidden while it is carried.
            box.gameObject.SetActive(false);
        }, callback);
    }

    public void PutDownBox(int x, int y, Action callback) {
        AnimationLibrary.PutDownBox(() => {
            CarryingLoot.gameObject.SetActive(true);
            CarryingLoot.GridX = x;
            CarryingLoot.GridY = y;
            CarryingLoot.transform.position = CarryingLoot.GridWorldPosition3D;

            battle.Battleground.AddObject(CarryingLoot);
            CarryingLoot = null;
            callback();
        });
    }

    public void ThrowBox(Action callback) {
        AnimationLibrary.ThrowBox((t) => {
            CarryingLoot.gameObject.SetActive(true);
            CarryingLoot.GridX = GridX;
            CarryingLoot.GridY = GridY;
            // A thrown box lands on the thrower's cell, is marked damaged, and is not put back on
            // the battleground here.
            CarryingLoot.IsDamaged = true;

            var target = t.position;
            target.y = 0;
            CarryingLoot.transform.position = target;

            CarryingLoot.transform.rotation = t.rotation;

            CarryingLoot = null;
            callback();
        });
    }

    #endregion

    #region Other methods

    protected void Initialize(Battle battle) {
        this.battle = battle;
        UnitController.Initialize(battle, AnimationLibrary, this);
        Cover = new UnitCover(this, battle);
        FootSteps.Initialize(this, battle);
        PrevActionPoints = ActionPoints;
    }

    protected virtual void OnActionStarted() { }

    protected virtual void OnActionDone() { }

    protected virtual void OnStunStateChanged() { }

    protected virtual void OnTakedamage() { }

    protected virtual void OnDeath() { }

    #endregion

    #region Throw grenade

    public void DoThrow(
        int targetX,
        int targetY,
        int minRange,
        int maxRange,
        Action actionCallback,
        Action finishCallback
    ) {
        Vector3 neededDirection;
        int coverEdge;
        int throwerX, throwerY;

        bool inRange = battle.Battleground.CanThrowTo(this, targetX, targetY, minRange, maxRange, out throwerX, out throwerY, out coverEdge);

        CoverDirections coverDirection = Cover.GetCoverDirection(throwerX, throwerY, coverEdge, out neededDirection);

        if (coverDirection == CoverDirections.None) {
            neededDirection = (CellData.GetCellWorldPos3D(targetX, targetY) - transform.position).normalized;
        }

        // Edge -1 means the unit is throwing without using a cover edge.
        Vector3 toCoverDirection =
            coverEdge == -1 ? Vector3.zero : Cover.GetUnitToCoverDirection(coverEdge);

        StandUpIfNeeded(transform.position + neededDirection, coverEdge, () => {
            LookAtPosition(transform.position + neededDirection, false, true, () => {
                DoActionAnimation(
                    TacticsActions.StunGrenade,
                    null,
                    coverDirection,
                    toCoverDirection,
                    transform.position,
                    CellData.GetCellWorldPos3D(targetX, targetY),
                    actionCallback,
                    () => {
                        SitDownIfNeeded(coverEdge, () => {
                            finishCallback();
                        });
                    }
                );
            });
        });
    }

    #endregion

    #region Attack

    public void DoAction(
        TacticsActions action,
        TacticsUnit target,
        Func<bool, float> actionCallback,
        Action finishCallback
    ) {
        int shooterX, shooterY, shooterCoverEdge;
        int targetCoverEdge;
        int targetX, targetY;

        // Pepper spray is capped at 2 cells whatever the gun range is.
        var maxRange = action == TacticsActions.PepperSpray
            ? 2
            : CurrentShotRange;
        bool inRange =
            battle.Battleground.CanShoot(
                this,
                target,
                out shooterX,
                out shooterY,
                out shooterCoverEdge,
                out targetX,
                out targetY,
                out targetCoverEdge,
                maxRange
            );

        Vector3 shooterPosition = CellData.GetCellWorldPos3D(shooterX, shooterY);
        Vector3 targetPosition = CellData.GetCellWorldPos3D(targetX, targetY);

        bool anySuccess = false;
        StartLooking(target, targetX, targetY, targetCoverEdge, () => {
            // Turn the unit towards the target and perform the animation to shoot.
            Vector3 neededDirection;

            CoverDirections coverDirection =
                Cover.GetCoverDirection(shooterX, shooterY, shooterCoverEdge, out neededDirection);

            if (coverDirection == CoverDirections.None) {
                neededDirection = (targetPosition - shooterPosition).normalized;
            }

            Vector3 toCoverDirection =
                shooterCoverEdge == -1 ? Vector3.zero : Cover.GetUnitToCoverDirection(shooterCoverEdge);

            // These are saved for FinishAction and StopEnemyLooking, which end an action after
            // this method returns.
            lastCoverEdgeUsed = shooterCoverEdge;
            lastTargetCoverEdgeUsed = targetCoverEdge;

            StandUpIfNeeded(shooterPosition + neededDirection, shooterCoverEdge, () => {
                LookAtPosition(shooterPosition + neededDirection, this is Enemy && !(this as Enemy).IsVisible, false, () => {
                    float tryAgain = 0;

                    DoActionAnimation(
                        action,
                        target,
                        coverDirection,
                        toCoverDirection,
                        shooterPosition,
                        targetPosition,
                        () => {
                            bool success = GetActionSuccess(action, target, shooterX, shooterY, targetX, targetY, targetCoverEdge, 1f);
                            if (action.IsGunshot()) battle.Battleground.BreakClosedWindowsInLineOfShot(shooterX, shooterY, targetX, targetY);
                            // The float returned by the caller is both a retry flag (> 0) and the
                            // chance multiplier for the single second attempt below.
                            tryAgain = actionCallback(success);
                            anySuccess |= success;
                        },
                        () => {
                            // At most one retry happens; the second callback's return value is
                            // ignored.
                            if (tryAgain > 0) {
                                DoActionAnimation(
                                    action,
                                    target,
                                    coverDirection,
                                    toCoverDirection,
                                    shooterPosition,
                                    targetPosition,
                                () => {
                                    bool success = GetActionSuccess(action, target, shooterX, shooterY, targetX, targetY, targetCoverEdge, tryAgain);
                                    actionCallback(success);
                                    anySuccess |= success;
                                },
                                () => {
                                    SitDownIfNeeded(shooterCoverEdge, () => {
                                        StopLooking(target, targetCoverEdge, anySuccess, finishCallback);
                                    });
                                });
                                return;
                            } else {
                                SitDownIfNeeded(shooterCoverEdge, () => {
                                    StopLooking(target, targetCoverEdge, anySuccess, finishCallback);
                                });
                            }
                        }
                    );
                });
            });
        });
    }

    /// <summary>
    /// Perform the ending of the current action.
    /// This should be called after the action has finished and
    /// the actionCallback tells to not try again.
    /// </summary>
    public void FinishAction(TacticsUnit target, bool success, Action callback) {
        SitDownIfNeeded(lastCoverEdgeUsed, () => {
            StopLooking(target, lastTargetCoverEdgeUsed, success, callback);
        });
        // Resets the shooter edge so a stale one cannot be reused. The target edge is kept.
        lastCoverEdgeUsed = -1;
    }

    public void StopEnemyLooking(TacticsUnit target, Action callback) {
        StopLooking(target, lastTargetCoverEdgeUsed, false, callback);
        lastCoverEdgeUsed = -1;
    }

    /// <summary>
    /// Calculate the chance of an action between the unit and other unit.
    /// This works also for non gunshot actions (right now the ordertosurrender).
    /// </summary>
    public float GetActionChance(TacticsActions action, TacticsUnit target, int shooterX, int shooterY, int targetX, int targetY, int targetCoverEdge) {
        // Actions not listed always have a chance of 1, except Interrogate and PostponeTheEnd
        // against a rifle-armed enemy.
        float chance = 1f;
        if (action.IsGunshot()) {
            chance = GetShotChance(target, shooterX, shooterY, targetX, targetY, targetCoverEdge, action.GetBodyPart());
		} else if (action == TacticsActions.OrderToSurrender) {
            chance = GetOrdeToSurrenderChance(target);
		} else if (action == TacticsActions.Arrest) {
            chance = GetArrestChance(target);
		} else if (action == TacticsActions.MisterFreeze) {
			chance = GetFreezeChance(target);
		} else if (action == TacticsActions.Taser) {
            chance = GetTaserChance(target);
		} else if (action == TacticsActions.Interrogate) {
            var enemy = target as Enemy;
            if (enemy != null && enemy.IsUsingRifle) {
                // Using rifle, no interrogation.
                chance = 0;
            }
        } else if (action == TacticsActions.PostponeTheEnd) {
            var enemy = target as Enemy;
            if (enemy != null && enemy.IsUsingRifle) {
                // Using rifle, no finish him.
                chance = 0;
            }
        }
        return chance;
    }

    private bool GetActionSuccess(TacticsActions action, TacticsUnit target, int shooterX, int shooterY, int targetX, int targetY, int targetCoverEdge, float multiplier) {
        // Tutorial levels always succeed.
        if (battle.IsTutorialLevel) {
            return true;
        }
        float chance = GetActionChance(action, target, shooterX, shooterY, targetX, targetY, targetCoverEdge);
        chance *= multiplier;
        // Range(0,1) is inclusive, so a chance of 0 can still succeed on an exact 0 roll, and any
        // chance of 1 or more always succeeds.
        return UnityEngine.Random.Range(0f, 1f) <= chance;
    }

    /// <summary>
    /// Make the target look out of its cover.
    /// This should be called before performing the action.
    /// </summary>
    private void StartLooking(TacticsUnit target, int openingX, int openingY, int coverEdge, Action callback) {
        // Edge -1 means the target has no cover edge toward the shooter, so there is nothing to
        // lean out of.
        if (coverEdge == -1) {
            callback();
        } else {
            Vector3 direction;
            CoverDirections coverDirection =
                target.Cover.GetCoverDirection(openingX, openingY, coverEdge, out direction);

            target.OnStartRotationForLooking();
            target.LookAtPosition(target.transform.position + direction, false, true, () => {
                target.OnStopRotationForLooking();
                target.AnimationLibrary.StartLooking(coverDirection, callback);
            });
        }
    }

    protected virtual void OnStartRotationForLooking() { }
    protected virtual void OnStopRotationForLooking() { }

    private void StopLooking(TacticsUnit target, int coverEdge, bool gotHit, Action callback) {
        // When the target was hit, its reaction animation takes over, so the stop-looking
        // animation is skipped.
        if (coverEdge == -1 || gotHit) {
            callback();
        } else {
            target.AnimationLibrary.StopLooking(() => {
                callback();
            });
        }
    }

    /// <summary>
    /// A leg-injured unit is on the ground, so it stands up even if it is not in cover. Half cover
    /// is only left when no cover edge is used, because a used edge means firing around the cover.
    /// </summary>
    private void StandUpIfNeeded(Vector3? targetPosition, int coverEdgeUsed, Action callback) {
        // If the unit injury is in the legs, perform the 'StandUp' animation.
        if (Injury == InjuryBodyParts.Leg) {
            AnimationLibrary.StandUp(callback);
        } else if (Cover.IsInHalfCover && coverEdgeUsed == -1) {
            var direction = targetPosition == null ? (Vector3?)null : (targetPosition.Value - transform.position).normalized;
            AnimationLibrary.ChangeCover(false, direction, callback);
        } else {
            callback();
        }
    }

    private void SitDownIfNeeded(int coverEdgeUsed, Action callback) {
        // If the unit injury is in the legs, perform the 'SitDown' animation.
        if (Injury == InjuryBodyParts.Leg) {
            AnimationLibrary.SitDown(callback);
        } else if (Cover.IsInCover && coverEdgeUsed == -1) {
            // Cover is recomputed first because the suggested facing may have changed during the
            // action.
            Cover.Update();
            LookAtPosition(transform.position + Cover.SuggestedDirection, this is Enemy && !(this as Enemy).IsVisible, false, () => {
                if (Cover.IsInHalfCover)
                    AnimationLibrary.ChangeCover(true, callback: callback);
                else callback();
            });
        } else {
            callback();
        }
    }

    // Actually performs the animations and calls the callbacks when
    // the attack has finished, or was shot.
    private void DoActionAnimation(
        TacticsActions action,
        TacticsUnit target,
        CoverDirections coverDirection,
        Vector3 toCoverDirection,
        Vector3 shooterPosition,
        Vector3 targetPosition,
        Action actionCallback,
        Action endCallback
   ) {
        Vector3 targetDirection = (targetPosition - shooterPosition).normalized;

        // The angle is only needed when firing from cover; without cover it is 0.
        float angle =
            coverDirection == CoverDirections.None ? 0 : MathExtensions.GetAngleTowards(toCoverDirection, targetDirection);

        switch (action) {
            case TacticsActions.Gun:
            case TacticsActions.ShootHand:
            case TacticsActions.ShootLeg:
            case TacticsActions.ShootTorso:
            case TacticsActions.ShootHead:
            case TacticsActions.AimedShot:
                Cop policeman = this as Cop;
                VerticalAim.StartAiming(target.AimTarget);
                AnimationLibrary.GunAttack(coverDirection, angle, policeman != null && policeman.IsDoingMultipleShots, actionCallback, endCallback);
                break;
            // Knife, KillOff, Baton, Shocker and Interrogate never call the callbacks here, so a
            // caller waiting on them will never continue.
            case TacticsActions.Knife:
                break;
            case TacticsActions.KillOff:
                break;
            case TacticsActions.Baton:
                break;
            case TacticsActions.Shocker:
                break;
            case TacticsActions.PepperSpray:
                AnimationLibrary.PepperSprayAttack(coverDirection, angle, actionCallback, endCallback);
                break;
            case TacticsActions.Taser:
                AnimationLibrary.TaserAttack(coverDirection, angle, actionCallback, endCallback);
                break;
            case TacticsActions.StunGrenade:
                AnimationLibrary.GrenadeAttack(coverDirection, targetPosition, angle, actionCallback, endCallback);
                break;
            case TacticsActions.Arrest:
                TacticsCallOuts.OrderToSurrender(this as Cop);
                VerticalAim.StartAiming(target.AimTarget);
                AnimationLibrary.StartAiming(coverDirection, angle, () => {
                    actionCallback();
                });
                break;
            case TacticsActions.OrderToSurrender:
                VerticalAim.StartAiming(target.AimTarget);
                TacticsCallOuts.OrderToSurrender(this as Cop);
                AnimationLibrary.StartAiming(coverDirection, angle, () => {
                    actionCallback();
                });
                break;
            case TacticsActions.Interrogate:
                break;
            case TacticsActions.MisterFreeze:
                TacticsCallOuts.Freeze(this as Cop);
                VerticalAim.StartAiming(target.AimTarget);
                AnimationLibrary.StartAiming(coverDirection, angle, () => {
                    actionCallback();
                });
                break;
        }
    }

    public float GetOrdeToSurrenderChance(TacticsUnit target) {
        var enemy = target as Enemy;
        if (enemy == null || (enemy != null && enemy.IsUsingRifle)) {
            return 0;
        }

        float chance = 1;
        if (target.RemainingStunnedTurns > 0 ||
            enemy.FreezeTurns > 0 ||
            target.Injury == InjuryBodyParts.Torso) {
            // Results above 1 are allowed; they are used as probabilities, so any value of 1 or
            // more always succeeds.
            chance = 2;
        }

        // This switch overwrites the stun, freeze or torso bonus of 2 when the target has a hand
        // injury, setting it to 1.5.
        switch (target.Injury) {
            case InjuryBodyParts.Hand:
                chance = 1.5f;
                break;
            case InjuryBodyParts.Leg:
                chance = 2f;
                break;
        }

        float distance = Vector2.Distance(new Vector2(GridX, GridY), new Vector2(target.GridX, target.GridY));
        if (distance < 3) {
            // Lerp falls from 1 at distance 0 to 0.5 at distance 3. Past 3 it falls to 0 at
            // distance 5, and Lerp clamps so anything farther stays 0. Example: a leg-injured
            // enemy (factor 2) at distance 4 gives 2 * 0.25 = 0.5, halved again if the alarm is
            // raised.
            chance *= Mathf.Lerp(1, 0.5f, distance / 3f);
        } else {
            chance *= Mathf.Lerp(0.5f, 0, (distance - 3f) / 2f);
        }


        if (battle.PhaseController.AlarmIsRaised) {
            chance *= 0.5f;
        }

        return chance;
    }

    public float GetArrestChance(TacticsUnit target) {
        if (target.RemainingStunnedTurns > 0 ||
            (target as Enemy).FreezeTurns > 0 ||
            target.Injury != InjuryBodyParts.None) {
            return 1;
        }

        return 0.25f;
    }

    public float GetFreezeChance(TacticsUnit target) {
        var enemy = target as Enemy;
        if (enemy == null || (enemy != null && enemy.IsUsingRifle)) {
            return 0;
        }

        float distance = Vector2.Distance(new Vector2(GridX, GridY), new Vector2(target.GridX, target.GridY));
        float result = 0;

        if (distance < 2) {
            result = 1;
        }

        // This assignment always replaces the result of the distance < 2 check. Below distance 2,
        // Lerp's clamped t gives 1 anyway, falling to 0.8 at 3 and then to 0 at 6.
        if (distance < 3) {
            result = Mathf.Lerp(1, 0.8f, distance - 2f);
        } else {
            result = Mathf.Lerp(0.8f, 0, (distance - 3f) / 3f);
        }

        if (battle.PhaseController.AlarmIsRaised) {
            result *= 0.5f;
        }

        return result;
    }

    public float GetTaserChance(TacticsUnit target) {
        float distance = Vector2.Distance(new Vector2(GridX, GridY), new Vector2(target.GridX, target.GridY));
        float result = 0;

        if (distance < 6) {
            result = 1;
        } else {
            // Full chance up to distance 6, then linear down to 0 at distance 9. Example: distance
            // 7.5 gives 0.5.
            result = Mathf.Lerp(1, 0, (distance - 6f) / 3f);
        }

        if (battle.PhaseController.AlarmIsRaised) {
            result *= 0.5f;
        }

        return result;
    }

    public float GetAimedShotChance(TacticsUnit target) {
        float distance = Vector2.Distance(new Vector2(GridX, GridY), new Vector2(target.GridX, target.GridY));
        float result = 0;

        if (distance < 7) {
            result = 1;
        } else {
            // Full chance up to distance 7, then linear down to 0 at distance 10.
            result = Mathf.Lerp(1, 0, (distance - 7f) / 3f);
        }

        return result;
    }

    /// <summary>
    /// Hit chance is Clamp01(distance term + body part term) times target cover factor times 0.75
    /// per fence edge on the ray, minus 0.1 for an Evasion cop, times 0.95. Example: distance term
    /// 0, body part term 0.3, half cover 0.5, one fence: 0.3 * 0.5 * 0.75 = 0.1125, times 0.95 is
    /// about 0.107.
    /// </summary>
    public virtual float GetShotChance(TacticsUnit target, int shooterX, int shooterY, int targetX, int targetY, int targetCoverEdge, InjuryBodyParts bodyPart) {
        float distance = Vector2.Distance(new Vector2(shooterX, shooterY), new Vector2(targetX, targetY));
        float distanceChance = GetShotChanceForDistance(distance);
        float bodyPartChance = bodyPart.GetShotChance();
        float targetCoverChance = target.GetShotAtCoverChance(targetCoverEdge);
        float hasCoverChance = 1f;

        // RayCast fills rayCastEdges, a list shared by every call on this unit, so the result is
        // only valid until the next raycast.
        battle.Battleground.RayCast(shooterX, shooterY, targetX, targetY, rayCastEdges);

        var grid = battle.Battleground.Grid;

        foreach (var edge in rayCastEdges) {
            var edgeType = grid.Edges[edge];

            if (edgeType != EdgeTypes.LowFence && edgeType != EdgeTypes.HighFence) {
                continue;
            }

            // A fence on an edge around this unit's own cell adds no penalty, so shooting over the
            // shooter's own fence is free. This checks GridX/GridY, not shooterX/shooterY, so it
            // only matches when the unit shoots from its own cell.
            if (grid.IsEdgeAroundCell(edge, GridX, GridY)) {
                continue;
            }

            hasCoverChance *= 0.75f;
        }

        // The total chance is:
        // clamped(distanceChance + bodyPartChance, 0, 1) * targetCoverChance * hasCoverChance
        float result = Mathf.Clamp01(distanceChance + bodyPartChance) * targetCoverChance * hasCoverChance;

        if (target is Cop && (target as Cop).Skills.Contains(TacticsSkills.Evasion)) {
            result = Mathf.Clamp01(result - 0.1f);
        }

        result *= ShotChanceMultiplier;

        return result;
    }

    /// <summary>
    /// Calculates the chance of getting shot by a distance.
    /// </summary>
    protected virtual float GetShotChanceForDistance(float distance) {
        // If the distance is 1 (or less, not expected), the shot adds a ++.
        if (distance <= 1) {
            return BestDistanceChance;
        }

        // If the distance is bigger that the gun max value, no shot at all (do not hit).
        if (distance > CurrentShotRange) {
            return 0;
        }

        // In-between, interpolate then.
        return UnityEngine.Mathf.Lerp(BestDistanceChance, WorstDistanceChance, distance / MaxShotRange);
    }

    /// <summary>
    /// Calculates the chance of getting shot depending on the cover available (if any).
    /// </summary>
    protected virtual float GetShotAtCoverChance(int coverEdge) {
        if (coverEdge == -1) {
            // No edge, no cover
            return 1f;
        }

        CoverTypes cover = battle.Battleground.Grid.GetCoverOnEdge(coverEdge);

        return GetCoverHitChance(cover);
    }

    protected virtual float GetCoverHitChance(CoverTypes cover) {
        switch (cover) {
            case CoverTypes.None: return 1f;
            case CoverTypes.Half: return .5f;
            case CoverTypes.Full: return .25f;
        }
        // Any CoverTypes value other than None, Half or Full throws here, so a new cover type must
        // be added to this switch.
        throw new Exception("Invalid cover type: " + cover);
    }

    #endregion
}
