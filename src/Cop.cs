/*
 * Drives a player-side unit in a grid tactics battle. It works out action points, move range, view
 * range and shot odds from its employee record, its skills and the battle conditions, and it
 * builds the list of actions offered for a target. Movement goes through FollowPath. After each
 * cell it updates fog of war, checks traps and trip wires, and cuts the move short when a trap
 * fires or new objects appear. It then tours those objects with the camera and, if the way is
 * still clear, resumes on the rest of the path. Objects visible when an action starts are kept in
 * VisibleDuringActionObjects so they are not announced again, and that list is cleared when the
 * action is done. When the unit is not loyal, a coroutine loop picks a passive, careful or
 * offensive behaviour on each pass and moves to cover, reloads or shoots until its action points
 * run out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

public class Cop : TacticsUnit
{
    
    /// <summary>
    /// DoneOutlineColor is this same hue scaled to two thirds (0.81 × 2/3 ≈ 0.54), and it is the
    /// one OnActionDone applies once action points reach zero.
    /// </summary>
    public static readonly Color OutlineColor = new Color(0.81f, 0.36f, 0.15f);
    public static readonly Color DoneOutlineColor = new Color(0.54f, 0.24f, 0.1f);
    
	/// <summary>
	/// Parent of the eight cover indicators. UpdateCoverMeshCoroutine resets its world rotation to
	/// identity, so the left, right, front and back meshes stay matched to the grid sides returned
	/// by Cover whichever way the unit faces.
	/// </summary>
	[SerializeField]
	private Transform CoversRoot;

	/// <summary>
	/// One full and one half indicator per side. For each side at most one of the pair is active at
	/// a time, chosen from the cover type on that side of the unit's cell.
	/// </summary>
	[SerializeField]
	private GameObject FullCoverLeft;

	[SerializeField]
	private GameObject FullCoverRight;

	[SerializeField]
	private GameObject FullCoverFront;

	[SerializeField]
	private GameObject FullCoverBack;

	[SerializeField]
	private GameObject HalfCoverLeft;

	[SerializeField]
	private GameObject HalfCoverRight;

	[SerializeField]
	private GameObject HalfCoverFront;

	[SerializeField]
	private GameObject HalfCoverBack;

    /// <summary>
    /// Indexed by the integer value of the employee's SkinColor in Initialize, so the array needs
    /// an entry for every SkinColor value or that index throws.
    /// </summary>
    [SerializeField]
    private Material[] SkinColorMaterials;

    [SerializeField]
    private SkinnedMeshRenderer BodyMesh;

	/// <summary>
	/// Cached from Skills by InitializeSkills. They stay false until that call and do not follow
	/// later changes to Skills.
	/// </summary>
	private bool hasCarryFarSkill;
	private bool hasSeeFarSkill;
    /// <summary>
    /// View range while standing in a dark room. It replaces the normal 12 or 15 whatever the
    /// skills or weather.
    /// </summary>
    public const int CopViewDistanceInDark = 2;

    /// <summary>
    /// Every action this unit can offer, filled by InitializeSkills. GetActions retargets and
    /// returns this same list, and OnTurnStarted, SetTutorialAction and
    /// AnyInteractActionIsAvailable walk it.
    /// </summary>
    private List<TacticsAction> actions = new List<TacticsAction>();

    /// <summary>
    /// Objects already visible when the current action began, plus the ones ShowDiscoveredObjects
    /// toured during it. It is used to avoid announcing them twice and is cleared in OnActionDone.
    /// </summary>
    private List<TacticsObject> VisibleDuringActionObjects = new List<TacticsObject>();

	#region Properties

	[NonSerialized]
	private Employee data;
	public Employee EmployeeData
	{
		get { return data; }
	}

    /// <summary>
    /// Set by Initialize. ViewDistance, FollowPath and the disloyal behaviour all dereference it.
    /// </summary>
    [NonSerialized]
    private Battle battle;

    public bool IsSelected
    {
        get;
        set;
    }

    public bool IsLoyal
    {
        get
        {
            return data.Stats.IsLoyal;
        }
    }

    /// <summary>
    /// Gun capacity. Reload fills the gun to it, and CanReload is true whenever at least one round
    /// is missing.
    /// </summary>
    private const int maxBullets = 6;

    public int NumBulletsInGun
    {
        get;
        set;
    }

    public bool CanReload
    {
        get
        {
            return NumBulletsInGun < maxBullets;
        }
    }

    public List<TacticsSkills> Skills
    {
        get;
        private set;
    }

    public bool CanSeeAndDisarmTraps
    {
        get;
        private set;
    }

    public bool IsMovingHidden
    {
        get;
        set;
    }

    public bool UsedSilencer
    {
        get;
        set;
    }

    public List<TacticsItems> Items
    {
        get;
        private set;
    }

    public bool UsedPatience
    {
        get;
        set;
    }

    /// <summary>
    /// Starts at 2 and moves by one for each condition, then clamps to 1..3, or to 1..4 once the
    /// side-quest extra action is unlocked. Example: a drunk Ninja before the alarm, with Patience
    /// used and the unlock, gets 2 − 1 + 1 + 1 + 1 = 4, which is within the cap of 4. A sober Ninja
    /// with Patience but no unlock gets 2 + 1 + 1 = 4, clamped to 3.
    /// </summary>
    public override int MaxActionPointsCount
    {
        get
        {
            int count = 2;

            if (data.Stats.IsDrunk)
                count--;

            // Read again on every access, so the Ninja bonus disappears as soon as the alarm is
            // raised.
            if (Skills.Contains(TacticsSkills.Ninja) && !battle.PhaseController.AlarmIsRaised)
                count++;

            if (UsedPatience)
                count++;

            if (GameManager.State.SideQuests.IsAdditionalActionUnlocked)
                count++;

            int maxAllowedCount = 3;
            if (GameManager.State.SideQuests.IsAdditionalActionUnlocked)
                maxAllowedCount++;
            count = Mathf.Clamp(count, 1, maxAllowedCount);

            return count;
        }
    }

    public bool CanBeSelectedByPlayer
    {
        get
        {
            return CanExecuteActions && IsLoyal;
        }
    }

    /// <summary>
    /// Energy 2 costs one cell and energy 1 costs two; any other energy value leaves the base as it
    /// is. Carrying costs one more cell unless the unit has CarryFar. Example: base 6, energy 1,
    /// carrying without CarryFar gives 6 − 2 − 1 = 3.
    /// </summary>
    public override int MaxMoveDistance
    {
        get
        {
            int maxDistance = base.MaxMoveDistance;

            if(data.Stats.Energy == 2)
            {
                maxDistance--;
            }
            else if(data.Stats.Energy == 1)
            {
                maxDistance -= 2;
            }


            if (IsCarrying)
            {
                if (hasCarryFarSkill)
                    return maxDistance;

                return maxDistance - 1;
            }

            return maxDistance;
        }
    }

    public bool IsDoingAimedShot { get; set; }
    public bool IsDoingMultipleShots { get; set; }

    /// <summary>
    /// A dark room overrides everything else with 2. Otherwise the range is 15 with SeeFar or 12
    /// without, minus 7 in bad weather, which gives 8 or 5.
    /// </summary>
    public override int ViewDistance
    {
        get
        {
            if (battle.Battleground.IsInDarkRoom(GridX, GridY))
                return CopViewDistanceInDark;

            int distance = hasSeeFarSkill ? 15 : 12;

            if (battle.BadWeather)
            {
                distance -= 7;
            }

            return distance;
        }
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Stores the employee and battle, marks the unit visible and runs the base setup. It copies
    /// the employee's item list into a new list, so battle use changes the record only when
    /// PushChangesOnMainGame runs, then fills the gun and picks the body material. Skills starts
    /// empty; whatever is added before InitializeSkills decides the skill flags.
    /// </summary>
    public void Initialize(Employee data, Battle battle)
	{
		this.data = data;
        this.battle = battle;

        IsVisible = true;

        Initialize(battle);

        Skills = new List<TacticsSkills>();
        Items = new List<TacticsItems>(data.Items);

        Reload();

        BodyMesh.material = SkinColorMaterials[(int)data.SkinColor];
    }

    /// <summary>
    /// Writes the battle result back to the employee: the remaining item list replaces the original
    /// one. Death takes precedence over injury, so a dead unit is killed and gets no hospital days,
    /// and an uninjured survivor only has its items updated.
    /// </summary>
    public void PushChangesOnMainGame()
    {
        data.Items = Items;

        if (IsDead)
            data.Kill();
        else if (Injury != InjuryBodyParts.None)
            data.GetInjured(Injury.GetHospitalDays());
    } 

	/// <summary>
	/// Turns the skill list into cached flags, builds the action list and computes cover for the
	/// current cell. It needs Initialize first, because Skills and battle are read here. Each call
	/// appends a full set of actions, and nothing in this class clears the list.
	/// </summary>
	public void InitializeSkills()
	{
		hasSeeFarSkill = Skills.Contains(TacticsSkills.SeeFar);
		hasCarryFarSkill = Skills.Contains(TacticsSkills.CarryFar);
        CanSeeAndDisarmTraps = Skills.Contains(TacticsSkills.SeeAndDisarmTraps);

        // GetActions returns the actions in this order.
        actions.Add(new GunshotTacticsAction(this, battle, false, false));
        actions.Add(new KillOffTacticsAction(this, battle));
        actions.Add(new KnifeAttackTacticsAction(this, battle));
        actions.Add(new ArrestTacticsAction(this, battle));
        actions.Add(new BatonAttackTacticsAction(this, battle));
        actions.Add(new TaserAttackTacticsAction(this, battle));
        actions.Add(new ShockerAttackTacticsAction(this, battle));
        actions.Add(new PepperSprayTacticsAction(this, battle));
        actions.Add(new ReloadTacticsAction(this, battle, true));
        actions.Add(new CarryTacticsAction(this, battle));
        actions.Add(new PutDownTacticsAction(this, battle));
        actions.Add(new OpenBackdoorTacticsAction(this, battle));
        actions.Add(new LightSwitchTacticsAction(this, battle));
        actions.Add(new CameraFeedTacticsAction(this, battle));
        actions.Add(new DiffuseBombTacticsAction(this, battle));
        actions.Add(new InteractTacticsAction(this, battle));
        actions.Add(new EmptyInteractTacticsAction(this, battle));
        actions.Add(new GrenadeTacticsAction(this, battle));
        actions.Add(new SkillsTacticsAction(this, battle));

        // Computes cover for the starting cell, so cover state is ready before the first move or
        // shot.
        Cover.Update();
	}
	#endregion

    #region Move

    /// <summary>
    /// Walks a path with no battle bookkeeping. No action is begun or ended, no fog, trap or
    /// safe-zone checks run, and the walk always continues, calling the per-cell and end callbacks
    /// as given.
    /// </summary>
    public void FollowPathSimple(List<CellData> path, Action newCellCallback, Action endCallback)
    {
        FollowPath(path, true,
            (previousCell, currentCell) => false,
            (previousCell, currentCell) =>
            {
                newCellCallback();
                return PathActions.Continue;
            },
            (cell, action) =>
            {
                endCallback();
            }, false
        );
    }

    /// <summary>
    /// Moves along a path as a Move action. On each new cell it may stop for a safe zone at the end
    /// of the path, updates fog, registers the move for traps and checks trip wires, and it stops
    /// abruptly on a trap or on any new discovery. The end handler then settles the move in this
    /// order: trap damage, safe-zone exit, touring the discoveries and maybe resuming, or a plain
    /// finish. continuing is true only for the resumed walk, so the action is begun once.
    /// </summary>
    public void FollowPath(List<CellData> path, int actionPoints, Action newCellCallback, Action endCallback, bool continuing = false)
    {
        if (continuing == false)
        {
            BeginExecutingAction(TacticsActions.Move);
        }

        // Shared with the lambdas below. The per-cell step records the latest discovery list and
        // trap, and the end handler reads them to decide how the move finishes.
        List<TacticsObject> discoveredObjects = null;
        
        TacticsTrap trap = null;

        FollowPath(path, true, 
            (previousCell, currentCell) => false,
            (previousCell, currentCell) =>
            {
                // Safe-zone entry is tested only on the final cell of the path, and only for an
                // injured unit or when any cop may enter.
                if(currentCell.PositionX == path[path.Count - 1].PositionX && currentCell.PositionY == path[path.Count - 1].PositionY)
                {
                    if (Injury != InjuryBodyParts.None || battle.Battleground.AnyCopCanEnterSafeZone)
                    {
                        if (battle.Battleground.IsSafeZone(GridX, GridY))
                        {
                            EnterSafeZone();
                            Cover.Update();
                            return PathActions.Stop;
                        }
                    }
                }

                // Fog is recomputed on every step. A non-empty result means new objects came into
                // view, which halts the walk on this cell.
                discoveredObjects = battle.Battleground.FogOfWar.ApplyUpdateForCop();
                trap = battle.Battleground.RegisterCopMovement(this);
                battle.Battleground.CheckForTripWire(previousCell, currentCell);

                newCellCallback();

                if (trap != null || discoveredObjects.Count != 0)
                    return PathActions.AbruptStop;

                return PathActions.Continue;
            },
            (cell, action) => 
            {
                // A trap outranks everything else. The trap is closed, a marker is shown and the
                // unit takes a leg injury, and the action ends with the caller's cost only after
                // the damage sequence has finished.
                if (trap != null)
                {
                    TacticsCallOuts.TrapBombSpotted(this);
                    trap.Close();

                    UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Trap);

                    TakeDamage(InjuryBodyParts.Leg, false, () =>
                    {
                        IsMoving = false;
                        EndExecutingAction(actionPoints);
                        endCallback();
                    });
                }
                else if(IsInSafeZone)
                {
                    // Ends the action and notifies the caller after a one-second delay.
                    CoroutineScheduler.Invoke(() =>
                    {
                        EndExecutingAction(ActionPoints);
                        endCallback();
                    }, 1f);
                }                
                else if (discoveredObjects != null && discoveredObjects.Count > 0)
                {
                    // IsMoving is kept true while the camera tours the discoveries, so
                    // UpdateCoverMesh does not draw cover meshes in the middle of the move.
                    IsMoving = true;

                    ShowDiscoveredObjects(discoveredObjects, 0, () =>
                    {
                        // True when a discovered object sits on a cell still ahead on the path.
                        // The grid is then refreshed so later path queries see the blocker.
                        bool somethingInTheWay = SomethingInTheWay(path, discoveredObjects);
                        if (somethingInTheWay)
                            battle.Battleground.UpdateGridForCharacter(this);

                        // Something in the way or cell is end of path
                        if (cell == path[path.Count - 1] || somethingInTheWay)
                        {
                            // Stops here. Once FinishFollowPath completes, the action ends, and
                            // the grid is refreshed only if points remain for another move.
                            FinishFollowPath(false, () =>
                            {
                                EndExecutingAction(actionPoints);
                                if(ActionPoints > 0)
                                { 
                                    battle.Battleground.UpdateGridForCharacter(this);
                                }
                                endCallback();
                            });
                        }
                        else
                        {
                            // Otherwise the walk resumes. The caller's path list is trimmed in
                            // place so the current cell becomes its first entry, and FollowPath is
                            // entered again with continuing set. Example: a 6-cell path stopped at
                            // index 2 drops cells 0 and 1 and resumes on the last 4.
                            battle.Battleground.UpdateGridForCharacter(this);

                            // Clean previous part of path
                            for(int i = 0; i < path.Count; i ++)
                            {
                                if(path[i] == cell)
                                {
                                    path.RemoveRange(0, i);
                                    break;
                                }
                            }

                            FollowPath(path, actionPoints, newCellCallback, endCallback, true);
                        }
                    });
                }
                else
                {
                    
                    EndExecutingAction(actionPoints);

                    endCallback();
                }
            }, continuing            
        );
    }

    /// <summary>
    /// Tours the objects one at a time with the camera, recursing with index + 1 after a 0.5 second
    /// pause per object. Entries already in VisibleDuringActionObjects are skipped, and each shown
    /// object is added so it is not toured twice in one action. When the list is exhausted the snow
    /// resumes and the camera returns to this unit before callback runs.
    /// </summary>
    public void ShowDiscoveredObjects(List<TacticsObject> objects, int index, Action callback)
    {
        if(objects == null || objects.Count == 0)
        {
            battle.CameraController.Snow.Speed = 1f;
            callback();
            return;
        }
        
        // Captured before the skip loop, so the sound, the callout and the snow pause happen only
        // on the first call, even when its leading entries were already seen.
        bool isFirstTime = index == 0;
        
        while (index < objects.Count && VisibleDuringActionObjects.Contains(objects[index]))
        {
            index++;
        }
        
        if (index >= objects.Count)
        {
            battle.CameraController.Snow.Speed = 1f;

            battle.CameraController.SetTarget(this.transform, -battle.TacticsUI.RadialMenu.CenterOffset, false, callback, 0.1f);           
        }
        else
        {
            if (isFirstTime)
            {
                // Only an enemy as the first shown object triggers the spoken callout; other kinds
                // get just the sound.
                if (objects[index] is Enemy)
                {
                    TacticsCallOuts.EnemySpotted(this, false);
                }


                SoundEffectManager.PlaySound3D("TacticsenEnemyDiscovered", this.transform.position, 10f);
                battle.CameraController.Snow.Speed = 0f;
            }

            VibrationManager.PlayVibration(VibrationTypes.SmallHit); 
        
            battle.CameraController.SetTarget(objects[index].transform, -battle.TacticsUI.RadialMenu.CenterOffset, false,
                () =>
                {
                    // index does not change after this closure is created, so it still points at
                    // the object the camera just reached.
                    VisibleDuringActionObjects.Add(objects[index]);
                    ShowDiscoveredObjectTutorial(objects[index], () =>
                                {
                                    CoroutineScheduler.Invoke(() => ShowDiscoveredObjects(objects, index + 1, callback), 0.5f);
                    });
                }, 0.2f);
        }
    }

    /// <summary>
    /// Shows the loot box tutorial once. For other object kinds, or when the setting records it as
    /// seen, callback runs at once. Otherwise the flag is set and saved when the message is
    /// dismissed, and callback runs after the window closes.
    /// </summary>
    private static void ShowDiscoveredObjectTutorial(TacticsObject obj, Action callback)
    {
        if (!(obj is TacticsLootBox) || GameSettings.Current.Tutorial.LootBoxTutorial)
        {
            callback();
            return;
        }

        TutorialMessageWindow.Instance.Show();

        TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("LootBoxTutorial"), TutorialArrows.None, new Vector2(0f, 0f), false,
                    () =>
                    {
                        GameSettings.Current.Tutorial.LootBoxTutorial = true;
                        GameSettings.Current.Save(null);
                        TutorialMessageWindow.Instance.Close(callback);
                    });
    }

    /// <summary>
    /// Cover meshes are hidden while the unit turns to look; OnStopRotationForLooking recomputes
    /// cover and redraws them.
    /// </summary>
    protected override void OnStartRotationForLooking()
    {
        HideCoverMeshes();
    }

    protected override void OnStopRotationForLooking()
    {
        Cover.Update();
        UpdateCoverMesh();
    }

    /// <summary>
    /// Finds the unit's current cell on the path and returns true if any later cell holds one of
    /// the given objects. Cells before the current one are ignored, and if the current cell is not
    /// on the path the result is false.
    /// </summary>
    private bool SomethingInTheWay(List<CellData> path, List<TacticsObject> objects)
    {
        bool walking = false;
        for (int i = 0; i < path.Count; i++)
        {
            CellData cell = path[i];
            if (cell.PositionX == GridX && cell.PositionY == GridY)
            {
                walking = true;
            }
            else if (walking)
            {
                var obj = battle.Battleground.GetObjectInCell(cell.PositionX, cell.PositionY);
                if (objects.Contains(obj))
                    return true;
            }
        }
        return false;
    }

	#endregion

	#region Actions

    /// <summary>
    /// Cooldowns tick down and Patience resets only after the base turn start has finished; then
    /// the caller's callback runs.
    /// </summary>
    public override void OnTurnStarted(Action callback)
    {
        base.OnTurnStarted(() =>
        {
            foreach (var action in actions)
                action.ReduceCoolDown();

            UsedPatience = false;

            callback();
        });
    }

    /// <summary>
    /// Undoes the spent-turn tint and the outline that OnActionDone applies.
    /// </summary>
    public override void OnTurnEnded()
    {
        base.OnTurnEnded();

        SetColor(Color.white);
        if (CarryingLoot != null)
            CarryingLoot.SetColor(Color.white);

        if (doneOutline != null)
        {
            doneOutline.ClearOutline();
            doneOutline = null;
        }
    }

    public void Reload()
    {
        NumBulletsInGun = maxBullets;
    }

    /// <summary>
    /// Points every action at the target and returns the unit's own list, not a copy.
    /// </summary>
    public List<TacticsAction> GetActions(TacticsObject target)
	{
        foreach (var action in actions)
            action.SetTarget(target);

		return actions;
	}

    /// <summary>
    /// Aimed shots use their own chance, plus 0.1 for BetterShot, scaled by 0.99; the energy and
    /// multi-shot penalties do not apply to them. Normal shots take the base chance, add 0.1 for
    /// BetterShot (clamped to 1), halve it for multiple shots, then scale by 0.95 at energy 2 or
    /// 0.9 at energy 1. Example: base 0.7 with BetterShot, multiple shots and energy 1 gives 0.8 ×
    /// 0.5 × 0.9 = 0.36.
    /// </summary>
    public override float GetShotChance(TacticsUnit target, int shooterX, int shooterY, int targetX, int targetY, int targetCoverEdge, InjuryBodyParts bodyPart)
    {
        if (IsDoingAimedShot)
        {
            float shootingChance = GetAimedShotChance(target);
            if (Skills.Contains(TacticsSkills.BetterShot))
                shootingChance = Mathf.Clamp01(shootingChance + 0.1f);

            return shootingChance * 0.99f; // Always lower than hitting with a shot
        }
        else
        {
            float shootingChance = base.GetShotChance(target, shooterX, shooterY, targetX, targetY, targetCoverEdge, bodyPart);
            if (Skills.Contains(TacticsSkills.BetterShot))
                shootingChance = Mathf.Clamp01(shootingChance + 0.1f);

            if (IsDoingMultipleShots)
                shootingChance = shootingChance * 0.5f;

            if(data.Stats.Energy == 2)
            {
                shootingChance = shootingChance * 0.95f;
            }
            else if (data.Stats.Energy == 1)
            {
                shootingChance = shootingChance * 0.9f;
            }


            return shootingChance;
        }
    }

    /// <summary>
    /// Records every visible object on the battleground, skipping null entries, so discoveries
    /// during the action are judged against what was already on screen.
    /// </summary>
    protected override void OnActionStarted()
    {
        HideCoverMeshes();
        
        for (int i = 0; i < battle.Battleground.Objects.Count; i ++)
        {
            var obj = battle.Battleground.Objects[i];
            if (obj != null && obj.IsVisible)
            {
                VisibleDuringActionObjects.Add(obj);
            }
        }
    }

    /// <summary>
    /// Outline shown when the unit has no action points left. OnTurnEnded clears it, and so does
    /// OnUpdate once the battle has ended.
    /// </summary>
    private OutlineEffect doneOutline;

    /// <summary>
    /// With zero points, the unit and whatever it carries are tinted as disabled. The outline is
    /// added only once and not after the battle has ended, and it includes the carried unit first,
    /// else the carried loot. Cover meshes are then redrawn and the list of objects seen during the
    /// action is reset.
    /// </summary>
    protected override void OnActionDone()
    {
        if (ActionPoints == 0)
        {
            SetColor(disabledColor);
            if(CarryingUnit != null)
                CarryingUnit.SetColor(disabledColor);
            if (CarryingLoot != null)
                CarryingLoot.SetColor(disabledColor);

            GameObject carryingObject = CarryingUnit != null ? CarryingUnit.gameObject :
                                        
                                        CarryingLoot != null ? CarryingLoot.gameObject : null;

            if (doneOutline == null && !battle.GameEnded) {
                doneOutline = OutlineEffectManager.SetOutline(gameObject, carryingObject, DoneOutlineColor, true);
            }
        }

        UpdateCoverMesh();
        VisibleDuringActionObjects.Clear();
    }

    public bool HaveSeenObjectDuringAction(TacticsObject tacticsObject)
    {
        return VisibleDuringActionObjects.Contains(tacticsObject);
    }

    /// <summary>
    /// Fog is recomputed for this cop whenever its stun state changes.
    /// </summary>
    protected override void OnStunStateChanged()
    {
        battle.Battleground.FogOfWar.UpdateForCop(this);
    }

    /// <summary>
    /// Only a torso injury recomputes fog. Any damage redraws cover meshes, which hides them for
    /// torso and leg injuries, and under heavy losses a random uninjured unit voices the callout.
    /// </summary>
    protected override void OnTakedamage()
    {
        if (Injury == InjuryBodyParts.Torso)
            battle.Battleground.FogOfWar.UpdateForCop(this);

        UpdateCoverMesh();

        if(battle.PhaseController.PlayerPhase.HeavyLosses)
        {
            // Heavy losses
            TacticsCallOuts.HeavyLosses(battle.PhaseController.PlayerPhase.GetRandomUninjured());
        }
    }

    /// <summary>
    /// Recomputes fog for this cop and hides its cover meshes, as UpdateCoverMesh does for any dead
    /// unit.
    /// </summary>
    protected override void OnDeath()
    {
        battle.Battleground.FogOfWar.UpdateForCop(this);

        UpdateCoverMesh();
    }

    /// <summary>
    /// With AllCoversFull, half cover counts as full for hit chance; None and Full pass through
    /// unchanged.
    /// </summary>
    protected override float GetCoverHitChance(CoverTypes cover)
	{
        if (Skills.Contains(TacticsSkills.AllCoversFull) && cover == CoverTypes.Half)
            return base.GetCoverHitChance(CoverTypes.Full);

		return base.GetCoverHitChance(cover);
	}

    /// <summary>
    /// Without SeeAndDisarmTraps the chance is 0.5; with it, success is certain.
    /// </summary>
    public float GetDiffuseBombChance()
    {
        if (!CanSeeAndDisarmTraps)
            return 0.5f;

        return 1f;
    }

    /// <summary>
    /// Hides the meshes when the unit is out of cover, dead, or injured in torso or leg. Otherwise
    /// it hands the redraw to a coroutine, and it skips the redraw while moving (unless called at
    /// the end of a move), while an action runs, or when the object is inactive, since Unity cannot
    /// start a coroutine on an inactive object.
    /// </summary>
    public void UpdateCoverMesh(bool atEndOfMovement = false)
    {
        if (!Cover.IsInCover || IsDead || Injury == InjuryBodyParts.Torso || Injury == InjuryBodyParts.Leg)
        {
            HideCoverMeshes();
            return;
        }
        
        if (IsMoving && !atEndOfMovement)
            return;

        if (IsExecutingAction)
            return;

        if (gameObject.activeInHierarchy)
            StartCoroutine(UpdateCoverMeshCoroutine());
    }

    /// <summary>
    /// Waits for any rotation to finish and checks the hide conditions again, since they may have
    /// changed while waiting. Then for each side it enables the full or half mesh from that side's
    /// cover, and AllCoversFull turns any cover into full.
    /// </summary>
    private IEnumerator UpdateCoverMeshCoroutine()
    {
        HideCoverMeshes();

        yield return new WaitWhile(() => IsRotating);

        if (!Cover.IsInCover || IsDead || Injury == InjuryBodyParts.Torso || Injury == InjuryBodyParts.Leg)
        {
            HideCoverMeshes();
            yield break;
        }

        CoversRoot.rotation = Quaternion.identity;

        bool allFullCover = Skills.Contains(TacticsSkills.AllCoversFull);

        CoverTypes left = Cover.GetCoverInLeft(GridX, GridY);
        if (allFullCover && left != CoverTypes.None)
            left = CoverTypes.Full;

        FullCoverLeft.SetActive(left == CoverTypes.Full);
        HalfCoverLeft.SetActive(left == CoverTypes.Half);

        CoverTypes right = Cover.GetCoverInRight(GridX, GridY);
        if (allFullCover && right != CoverTypes.None)
            right = CoverTypes.Full;

        FullCoverRight.SetActive(right == CoverTypes.Full);
        HalfCoverRight.SetActive(right == CoverTypes.Half);

        CoverTypes front = Cover.GetCoverInFront(GridX, GridY);
        if (allFullCover && front != CoverTypes.None)
            front = CoverTypes.Full;

        FullCoverFront.SetActive(front == CoverTypes.Full);
        HalfCoverFront.SetActive(front == CoverTypes.Half);

        CoverTypes back = Cover.GetCoverInBack(GridX, GridY);
        if (allFullCover && back != CoverTypes.None)
            back = CoverTypes.Full;

        FullCoverBack.SetActive(back == CoverTypes.Full);
        HalfCoverBack.SetActive(back == CoverTypes.Half);
    }

    /// <summary>
    /// Drops the done outline once the battle has ended; OnActionDone adds no new one after that.
    /// </summary>
    protected override void OnUpdate()
    {
        if (battle.GameEnded && doneOutline != null)
        { 
            doneOutline.ClearOutline();
            doneOutline = null;
        }
    }

    public void HideCoverMeshes()
    {
        FullCoverLeft.SetActive(false);
        HalfCoverLeft.SetActive(false);

        FullCoverRight.SetActive(false);
        HalfCoverRight.SetActive(false);

        FullCoverFront.SetActive(false);
        HalfCoverFront.SetActive(false);

        FullCoverBack.SetActive(false);
        HalfCoverBack.SetActive(false);
    }

    public void SetTutorialAction(TacticsActions allowedAction)
    {
        foreach (var action in actions)
            action.SetTutorialAction(allowedAction);
    }

    /// <summary>
    /// True if any interact-type action other than EmptyInteractTacticsAction is available, so that
    /// action alone never counts.
    /// </summary>
    public bool AnyInteractActionIsAvailable()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] is EmptyInteractTacticsAction)
                continue;

            if (actions[i].ActionType.IsInteractAction() && actions[i].IsAvailable)
                return true;
        }
        return false;
    }

    #endregion

    #region Disloyal behavior

    /// <summary>
    /// Runs a disloyal unit's turn. The disloyal tutorial is shown first if it was not seen yet,
    /// then the behaviour coroutine runs, and callback fires after the points are spent and
    /// cleared.
    /// </summary>
    public void DoDisloyalAI(Action callback)
	{
        DoTutorial(() =>
        {
            StartCoroutine(DisloyalBehaviorCoroutine(callback));
        });
    }

    /// <summary>
    /// Same once-only pattern as the loot box tutorial: the flag is saved on dismissal, and
    /// callback runs after the window closes or right away if the tutorial was already seen.
    /// </summary>
    private void DoTutorial(Action callback)
    {
        if (GameSettings.Current.Tutorial.DisloyalTacticsTutorial)
        {
            callback();
            return;
        }

        TutorialMessageWindow.Instance.Show();

        TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("DisloyalTacticsTutorial"), TutorialArrows.None, new Vector2(0f, 0f), false,
                    () =>
                    {
                        GameSettings.Current.Tutorial.DisloyalTacticsTutorial = true;
                        GameSettings.Current.Save(null);
                        TutorialMessageWindow.Instance.Close(callback);
                    });
    }

    /// <summary>
    /// Waits for the camera to focus, then loops while points remain and picks a behaviour on each
    /// pass. A leg injury means offensive, a hand injury passive and no injury careful, and a
    /// circus mission forces passive. Every behaviour path has to spend or zero ActionPoints, or
    /// this loop keeps running.
    /// </summary>
    private IEnumerator DisloyalBehaviorCoroutine(Action callback)
    {
        bool cameraFocused = false;
        FocusCamera(() => { cameraFocused = true; });
        yield return new WaitUntil(() => cameraFocused);

        while(ActionPoints > 0)
        {
            AIBehaviours behaviour = AIBehaviours.Careful;

            if (Injury == InjuryBodyParts.Leg)
                behaviour = AIBehaviours.Offensive;
            else if (Injury == InjuryBodyParts.Hand)
                behaviour = AIBehaviours.Passive;

            if (battle.CircusMission != null)
                behaviour = AIBehaviours.Passive;

            // Reloads only when the gun is empty, before the behaviour acts.
            yield return ReloadIfNeeded();

            switch (behaviour)
            {
                case AIBehaviours.Passive:
                    yield return PassiveBehaviour();
                    break;
                case AIBehaviours.Careful:
                    yield return CarefulBehaviour();
                    break;
                case AIBehaviours.Offensive:
                    yield return OffsensiveBehaviour();
                    break;
            }
        }

        yield return new WaitForSeconds(0.5f);

        ClearActionPoints();

        callback();
    }

    /// <summary>
    /// Moves toward the best cover chosen with these passive flags. If the unit is already there,
    /// the turn ends by zeroing its points.
    /// </summary>
    private IEnumerator PassiveBehaviour()
    {
        if (ActionPoints == 0)
            yield break;

        int coverX;
        int coverY;
        battle.Battleground.CoverSystem.GetBestCover(this, false, true, out coverX, out coverY);

        if(coverX == GridX && coverY == GridY)
        {
            ActionPoints = 0;
        }
        else
        {
            yield return MoveToPosition(coverX, coverY);
        }
    }

    /// <summary>
    /// Half the time when already in cover it shoots first. Then it moves to the best cover, or, if
    /// it is already there, shoots and ends the turn.
    /// </summary>
    private IEnumerator CarefulBehaviour()
    {
        if (Cover.IsInCover && UnityEngine.Random.value < 0.5f)
        {
            yield return ShootNearbyOpponents();
        }

        if (ActionPoints == 0)
            yield break;

        int coverX;
        int coverY;
        battle.Battleground.CoverSystem.GetBestCover(this, true, false, out coverX, out coverY);

        if (coverX == GridX && coverY == GridY)
        {
            yield return ShootNearbyOpponents();
            ActionPoints = 0;
        }
        else
        {
            yield return MoveToPosition( coverX,  coverY);
        }
    }

    /// <summary>
    /// Only shoots. This behaviour is chosen only with a leg injury, so ShootNearbyOpponents zeroes
    /// the points when no target is left.
    /// </summary>
    private IEnumerator OffsensiveBehaviour()
    {
        yield return ShootNearbyOpponents();

        if (ActionPoints == 0)
            yield break;
    }

    /// <summary>
    /// Reused path buffer. FollowPath may trim it in place when a move resumes.
    /// </summary>
    List<CellData> tempPath = new List<CellData>();

    /// <summary>
    /// Searches a path of at most MaxMoveDistance × ActionPoints cells and gives up, zeroing the
    /// points, when the path holds at most the starting cell. It charges one point for each block
    /// of MaxMoveDistance it starts. Example: distance 7 with MaxMoveDistance 5 loops twice (7 → 2
    /// → −3), so it costs 2 points. A half-cover destination adds a 0.5 second pause.
    /// </summary>
    public IEnumerator MoveToPosition(int x, int y)
    {
        int distance = battle.Battleground.PathFinder.SearchLimitedPath(GridX, GridY, x, y, MaxMoveDistance * ActionPoints, tempPath);

        bool reached = false;

        if(tempPath.Count <= 1)
        {
            ActionPoints = 0;
            yield break;
        }

        int actionPoints = 0;
        while(distance > 0)
        {
            distance -= MaxMoveDistance;
            actionPoints++;
        }

        FollowPath(tempPath, actionPoints, () => { }, () => reached = true);

        yield return new WaitUntil(() => reached);

        if (Cover.IsInHalfCover)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Keeps shooting the best target reachable without moving while points and bullets last. A
    /// hand injury ends the turn at once. With no target, a leg-injured unit zeroes its points and
    /// any other unit simply stops shooting.
    /// </summary>
    private IEnumerator ShootNearbyOpponents()
    {
        while(ActionPoints > 0)
        {
            if(Injury == InjuryBodyParts.Hand)
            {
                ActionPoints = 0;
                break;
            }

            if (NumBulletsInGun <= 0)
                break;

            var enemy = battle.Battleground.GetBestTargetWithoutMoving(this, true) as Enemy;
            if (enemy != null)
            {
                yield return ShootEnemy(enemy);
            }
            else
            {
                if(Injury == InjuryBodyParts.Leg)
                {
                    ActionPoints = 0;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Picks a random body part value from 1 to 4, since Range's int upper bound is exclusive, and
    /// fires through DoAction. The result handler spends a point and a bullet, either uses up the
    /// silencer or makes gunshot noise, and applies damage on a hit. It returns 0 after a hit or
    /// when no further shot is possible, and 1 after a miss with points and bullets left.
    /// </summary>
    private IEnumerator ShootEnemy(Enemy enemy)
    {
        BeginExecutingAction(TacticsActions.Gun);

        bool shootingDone = false;
        InjuryBodyParts bodyPart = (InjuryBodyParts)UnityEngine.Random.Range(1, 5);
        battle.CameraController.SetTarget(transform, enemy.transform, 0.5f, -battle.TacticsUI.RadialMenu.CenterOffset, false, null, 0.1f);

        HideCoverMeshes();

        DoAction(bodyPart.GetAction(), enemy, (success) =>
        {
            VerticalAim.StopAiming();
            VibrationManager.PlayVibration(success ? VibrationTypes.SmallHit : VibrationTypes.UIConfirm);

            SoundEffectManager.PlaySound3D(UsingSilencer ? "TacticsSilencedGunshot" : "TacticsGunshot", this.transform.position, 50f);

            ActionPoints--;
            NumBulletsInGun--;

            if (UsingSilencer)
                UsedSilencer = true;
            else
                battle.Battleground.RegisterNoise(GridX, GridY, NoiseTypes.Gunshot, TacticsActions.Gun.GetNoiseRange());

            if (success)
            {
                enemy.TakeDamage(bodyPart, true, () => { });
                return 0f;
            }
            else
            {
                UnitOverlayInfoManager.AddMarker(enemy, OverlayMarkers.Miss);
                return (ActionPoints > 0 && NumBulletsInGun > 0) ? 1f : 0f;
            }
        }, () => { shootingDone = true; });

        yield return new WaitUntil(() => shootingDone);

        UpdateCoverMesh();
        EndExecutingAction(0);

        FocusCamera(() => { });
    }

    /// <summary>
    /// True only for SilentShooter units while UsedSilencer is false. ShootEnemy sets that flag on
    /// the first silenced shot.
    /// </summary>
    private bool UsingSilencer
    {
        get
        {
            return Skills.Contains(TacticsSkills.SilentShooter) && !UsedSilencer;
        }
    }

    /// <summary>
    /// Does nothing while any round remains. Otherwise it shows a marker and plays a sound, stands
    /// a leg-injured unit up, plays the reload and refills the gun, sits the unit back down, makes
    /// reload noise and ends the action, then pauses 0.5 seconds.
    /// </summary>
    private IEnumerator ReloadIfNeeded()
    {
        if (NumBulletsInGun > 0)
            yield break;

        UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Reload);

        SoundEffectManager.PlaySound3D("TacticsReload", this.transform.position, 10f);

        BeginExecutingAction(TacticsActions.Reload);     

        bool reloadDone = false;
        StandIfNeeded(null, () =>
        {            
            AnimationLibrary.Reload(() =>
            {
                Reload();
                SitIfNeeded(() =>
                {
                    battle.Battleground.RegisterNoise(GridX, GridY, TacticsActions.Reload.GetNoiseType(), TacticsActions.Reload.GetNoiseRange());

                    EndExecutingAction(1);

                    reloadDone = true;
                });
            });
        });
        yield return new WaitUntil(() => reloadDone);

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Only a leg injury plays the stand-up animation; any other unit continues at once.
    /// SitIfNeeded below mirrors it afterwards.
    /// </summary>
    private void StandIfNeeded(Vector3? targetPosition, Action callback)
    {
        if(Injury == InjuryBodyParts.Leg)
        {
            AnimationLibrary.StandUp(callback);
        }
        else
        {
            callback();
        }
    }

    private void SitIfNeeded(Action callback)
    {
        if (Injury == InjuryBodyParts.Leg)
        {
            AnimationLibrary.SitDown(callback);
        }
        else
        {
            callback();
        }
    }
    #endregion
}
