/*
 * Keeps the live state of one tactical battle and answers grid queries against it. The state is
 * made of the objects sorted into typed lists, cell passability, doors, windows, roofs and room
 * lighting. Visibility, hearing, shooting and throwing checks all cast a grid ray between two
 * cells and then judge each crossed edge by its edge type and cover type. Shooting and throwing
 * retry from the cover openings of the shooter or the target when the direct ray is blocked.
 * Several scratch lists are cleared and refilled on every call, so a list returned by one query is
 * overwritten by the next. The ray caster, the ray edge list and the opening list are per thread,
 * so a ray cast on one thread never overwrites another thread's edges.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Plain C# object built once per battle from a grid, roofs, door and window maps, a fog of war and
/// room lighting. Those last two are initialized with this instance.
/// </summary>
public class Battleground
{
    // The fog of war works out what the cops see on a pool thread (TacticsFogOfWar.StartUpdatingForCop) while the game goes on
    // casting rays here, so each thread casts with its own ray caster and lists.
    private readonly ThreadLocal<List<int>> rayCastEdgeLists = new ThreadLocal<List<int>>(() => new List<int>());
    /// <summary>
    /// Each read returns the calling thread's list. Every cast refills it, so a method must finish
    /// reading the edges before it casts again on the same thread.
    /// </summary>
    private List<int> rayCastEdges => rayCastEdgeLists.Value;
    /// <summary>
    /// Scratch list for GetObjectInCell, which clears it on every call.
    /// </summary>
    private readonly List<TacticsObject> tempObjects = new List<TacticsObject>();
    /// <summary>
    /// The same instance is returned by every UpdateObjectVisibility call, so callers must finish
    /// with it before the next update.
    /// </summary>
    private readonly List<TacticsObject> newVisibleObjects = new List<TacticsObject>();
    /// <summary>
    /// Filled by PathFinder in HasOpponetsNearby and GetBestTargetInMovingRange and read straight
    /// after.
    /// </summary>
    private readonly List<CellData> path = new List<CellData>();
    /// <summary>
    /// Shared by the three GetOpponents… methods; each clears it and returns it, so their results
    /// can't be held at the same time.
    /// </summary>
    private readonly List<TacticsUnit> tempUnitList = new List<TacticsUnit>();
    /// <summary>
    /// Filled by GetCoversAroundCell and read by CanSeePositionWithoutCover within the same call.
    /// </summary>
    private readonly List<int> edgesAroundCell = new List<int>();
    /// <summary>
    /// Filled by DoTargeting and CheckThrowing. CanThrowTo reads the CheckThrowing result right
    /// after the call, before anything else can refill it.
    /// </summary>
    private readonly List<int> shootingBlockages = new List<int>();
    private readonly ThreadLocal<List<CoverOpening>> shootingOpeningLists = new ThreadLocal<List<CoverOpening>>(() => new List<CoverOpening>());
    /// <summary>
    /// Per-thread list of cover openings. UnitCover fills it through GetOpeningShooting or
    /// GetOpeningGettingShot, and each of those calls replaces what the last one left.
    /// </summary>
    private List<CoverOpening> shootingOpenings => shootingOpeningLists.Value;
    private Battle battle;
    private TacticsRoof[] roofs;
    private TacticsRoomLighting roomLighting;
    /// <summary>
    /// Created in the constructor with a factory, so each thread gets its own GridRayCaster over
    /// the same grid on first use.
    /// </summary>
    private ThreadLocal<GridRayCaster> rayCasters;
    private GridRayCaster rayCaster => rayCasters.Value;
    /// <summary>
    /// Keyed by grid edge index. Door and window lookups below use the edge index returned by the
    /// grid as the key.
    /// </summary>
    private Dictionary<int, TacticsDoor> doors;
    private Dictionary<int, TacticsDoorWindow> windows;
    /// <summary>
    /// A UnitCover with no unit, recomputed with UpdateForPosition to judge cover at a cell nobody
    /// stands on yet. Each such call replaces the last result.
    /// </summary>
    private UnitCover unitTempCover;
    /// <summary>
    /// Side of the unit passed to the last UpdateGridForCharacter call. Enemy zone cells are
    /// rewritten only when the side changes. It starts false, so a first call for a non-cop leaves
    /// the enemy zones as they are.
    /// </summary>
    private bool lastUnitWasCop;
    /// <summary>
    /// UnitCanSee compares this against DistanceToEdge: a viewer more than one cell from an open
    /// window can't see through it.
    /// </summary>
    private const int MinDistanceToSeeThroughOpenWindows = 1;
    /// <summary>
    /// Same rule for open doors when the target's cell has a room id; the limit is two cells.
    /// </summary>
    private const int MinDistanceToSeeThroughOpenDoors = 2;

    public Battleground(
        Battle battle,
        BattleGrid grid,
        TacticsRoof[] roofs,
        Dictionary<int, TacticsDoor> doors,
        Dictionary<int, TacticsDoorWindow> windows,
        TacticsFogOfWar fogOfWar,
        TacticsRoomLighting roomLighting)
    {
        this.battle = battle;
        this.Grid = grid;
        this.roofs = roofs;
        this.doors = doors;
        this.windows = windows;
        this.FogOfWar = fogOfWar;
        // The fog of war and room lighting get this instance before the object lists below are
        // created, so those lists are still null while these two Initialize calls run.
        fogOfWar.Initialize(battle, this);
        this.roomLighting = roomLighting;
        roomLighting.Initialize(this);

        this.PathFinder = new PathFinder(grid);
        // The factory runs lazily, once per thread, the first time the rayCaster property is read
        // on that thread.
        rayCasters = new ThreadLocal<GridRayCaster>(() => new GridRayCaster(grid));
        Objects = new List<TacticsObject>();
        Units = new List<TacticsUnit>();
        Enemies = new List<TacticsUnit>();
        Cops = new List<TacticsUnit>();
        Hostages = new List<Hostage>();
        Bombs = new List<TacticsBomb>();
        SwitchesUsed = new List<string>();
        DisabledSwitches = new List<string>();
        LootBoxes = new List<TacticsLootBox>();
        Traps = new List<TacticsTrap>();
        // Reusable cover with a null unit. Only UpdateForPosition and queries on its result are
        // used on it in this class.
        unitTempCover = new UnitCover(null, battle);
        // Created last, after every list exists.
        CoverSystem = new CoverSystem(this);
    }

    public BattleGrid Grid { get; private set; }
    public PathFinder PathFinder { get; private set; }
    public CoverSystem CoverSystem { get; private set; }
    public List<TacticsObject> Objects { get; private set; }
    public List<TacticsUnit> Units { get; private set; }
    public List<TacticsUnit> Enemies { get; private set; }
    public List<TacticsUnit> Cops { get; private set; }
    public List<Hostage> Hostages { get; private set; }
    public List<TacticsBomb> Bombs { get; private set; }
    public List<TacticsLootBox> LootBoxes { get; private set; }
    public List<TacticsTrap> Traps { get; private set; }
    /// <summary>
    /// Counts by IsDefused alone, so a bomb is counted whenever it is not flagged defused, whatever
    /// its IsExploded state.
    /// </summary>
    public int ActiveBombs
    {
        get
        {
            int bombs = 0;
            for (int i = 0; i < this.Bombs.Count; i++)
            {
                if (!this.Bombs[i].IsDefused)
                {
                    bombs++;
                }
            }

            return bombs;
        }
    }
    /// <summary>
    /// Counts by IsExploded alone, independent of ActiveBombs; both can count the same bomb.
    /// </summary>
    public int ExplodedBombs
    {
        get
        {
            int bombs = 0;
            for (int i = 0; i < this.Bombs.Count; i++)
            {
                if (this.Bombs[i].IsExploded)
                {
                    bombs++;
                }
            }

            return bombs;
        }
    }
    public TacticsFogOfWar FogOfWar { get; private set; }
    /// <summary>
    /// HostagesKilled plus HostagesAlive always equals Hostages.Count, since both test the same
    /// IsDead flag.
    /// </summary>
    public int HostagesKilled
    {
        get
        {
            int killed = 0;
            for (int i = 0; i < this.Hostages.Count; i++)
            {
                if (this.Hostages[i].IsDead)
                {
                    killed++;
                }
            }

            return killed;
        }
    }
    public int HostagesAlive
    {
        get
        {
            int alive = 0;
            for (int i = 0; i < this.Hostages.Count; i++)
            {
                if (!this.Hostages[i].IsDead)
                {
                    alive++;
                }
            }

            return alive;
        }
    }
    public List<string> SwitchesUsed { get; private set; }
    public List<string> DisabledSwitches { get; private set; }
    /// <summary>
    /// Read only by AddObject, so changing it affects only units added afterwards.
    /// </summary>
    public bool AnyCopCanEnterSafeZone { get; set; }

    /// <summary>
    /// Sorts a new object into the typed lists by its runtime type and updates grid passability. An
    /// Enemy goes to Enemies and a Cop to Cops; every TacticsUnit, including one that is neither,
    /// goes to Units. Undamaged loot boxes are added at most once, and hostages, bombs and traps go
    /// to their own lists. A damaged loot box skips the loot box list. Every object lands in
    /// Objects, whatever its type.
    /// </summary>
    public void AddObject(TacticsObject obj)
    {
        this.Objects.Add(obj);

        // Read once up front because both the unit branch and the loot box branch test whether the
        // cell is a safe zone.
        CellData cell = this.Grid.GetCellBy2DCoords(obj.GridX, obj.GridY);
        if (obj is TacticsUnit)
        {
            if (obj is Enemy)
            {
                this.Enemies.Add(obj as Enemy);
            }
            else if (obj is Cop)
            {
                this.Cops.Add(obj as Cop);
            }

            TacticsUnit unit = obj as TacticsUnit;
            this.Units.Add(unit);
            // Cover is recomputed for the new cell first, so IsInHalfCover and SuggestedDirection
            // describe where the unit now stands.
            unit.Cover.Update();
            if (unit.Cover.IsInHalfCover)
            {
                unit.AnimationLibrary.ChangeCover(true, unit.Cover.SuggestedDirection);
            }

            if (cell.Content == CellContent.SafeZone)
            {
                // Any injured unit qualifies, and so does an arrested enemy; an unhurt cop
                // qualifies only while AnyCopCanEnterSafeZone is set. For example, an unhurt cop
                // dropped on a safe zone cell with the flag false stays outside it.
                bool unitCanEnterSafeZone =
                    unit.Injury != InjuryBodyParts.None ||
                    (unit is Enemy && (unit as Enemy).IsArrested) ||
                    (unit is Cop && this.AnyCopCanEnterSafeZone);
                if (unitCanEnterSafeZone)
                {
                    unit.EnterSafeZone();
                }
            }
        }
        else if (obj is TacticsLootBox && !(obj as TacticsLootBox).IsDamaged)
        {
            TacticsLootBox lootBox = obj as TacticsLootBox;
            if (!this.LootBoxes.Contains(lootBox))
            {
                this.LootBoxes.Add(lootBox);
            }

            if (cell.Content == CellContent.SafeZone)
            {
                lootBox.OnEnterSafeZone();
            }
        }
        else if (obj is Hostage)
        {
            this.Hostages.Add((Hostage)obj);
        }
        else if (obj is TacticsBomb)
        {
            this.Bombs.Add((TacticsBomb)obj);
        }
        else if (obj is TacticsTrap)
        {
            this.Traps.Add((TacticsTrap)obj);
        }

        // The cell is marked impassable and its neighbor links are rebuilt, so path searches made
        // after this see the object as an obstacle.
        if (obj.BlocksCell)
        {
            this.Grid.ChangeCellStatus(obj.GridX, obj.GridY, false);
            this.Grid.UpdateNeighborsAroundCell(obj.GridX, obj.GridY);
        }
    }

    /// <summary>
    /// Undoes AddObject only for Objects, Enemies and Cops and for cell blocking. Units, Hostages,
    /// Bombs, LootBoxes and Traps keep their entries.
    /// </summary>
    public void RemoveObject(TacticsObject obj)
    {
        this.Objects.Remove(obj);
        if (obj is TacticsUnit)
        {
            if (obj is Enemy)
            {
                this.Enemies.Remove(obj as Enemy);
            }
            else if (obj is Cop)
            {
                this.Cops.Remove(obj as Cop);
            }
        }

        if (obj.BlocksCell)
        {
            // Frees the cell and rebuilds its neighbor links, mirroring the blocking step in
            // AddObject.
            this.Grid.ChangeCellStatus(obj.GridX, obj.GridY, true);
            this.Grid.UpdateNeighborsAroundCell(obj.GridX, obj.GridY);
        }
    }

    /// <summary>
    /// Moves any object's grid coordinates; only units also get passability and cover updated. A
    /// move to the same cell returns early, so neither cell status is touched.
    /// </summary>
    public void MoveObjectToNewCell(TacticsObject obj, int newX, int newY)
    {
        if (obj.GridX == newX && obj.GridY == newY)
        {
            return;
        }

        int previousX = obj.GridX;
        int previousY = obj.GridY;
        obj.GridX = newX;
        obj.GridY = newY;

        if (obj is TacticsUnit)
        {
            if (obj.BlocksCell)
            {
                // Both cell statuses are set before either neighbor rebuild. When the two cells
                // are adjacent, each rebuild then sees the final state of the other.
                this.Grid.ChangeCellStatus(previousX, previousY, true);
                this.Grid.ChangeCellStatus(newX, newY, false);
                this.Grid.UpdateNeighborsAroundCell(previousX, previousY);
                this.Grid.UpdateNeighborsAroundCell(newX, newY);
            }

            (obj as TacticsUnit).Cover.Update();
        }
    }

    /// <summary>
    /// Grid-only change; no object list is touched.
    /// </summary>
    public void MakeCellPassable(int x, int y)
    {
        this.Grid.ChangeCellStatus(x, y, true);
        this.Grid.UpdateNeighborsAroundCell(x, y);
    }

    /// <summary>
    /// The first object found at the cell decides, in Objects order; a cell holding no object
    /// always allows stopping. If a passable object and a blocking one share a cell, the answer
    /// depends on which was added first.
    /// </summary>
    public bool CanUnitStopOnCell(int x, int y)
    {
        for (int i = 0; i < this.Objects.Count; i++)
        {
            TacticsObject obj = this.Objects[i];
            if (obj.GridX == x && obj.GridY == y)
            {
                return obj.CanUnitStopOnCell;
            }
        }

        return true;
    }

    /// <summary>
    /// Same as the overload above but skips the given unit itself, so a unit's own cell can't
    /// refuse it.
    /// </summary>
    public bool CanUnitStopOnCell(TacticsUnit unit, int x, int y)
    {
        for (int i = 0; i < this.Objects.Count; i++)
        {
            TacticsObject obj = this.Objects[i];
            if (obj == unit)
            {
                continue;
            }
            if (obj.GridX == x && obj.GridY == y)
            {
                return obj.CanUnitStopOnCell;
            }
        }

        return true;
    }

    /// <summary>
    /// Linear scan of every object. It returns null for an empty cell, the lone object for one
    /// match, and lets ChooseAppropriateObject pick among several.
    /// </summary>
    public TacticsObject GetObjectInCell(int x, int y)
    {
        this.tempObjects.Clear();
        for (int i = 0; i < this.Objects.Count; i++)
        {
            TacticsObject obj = this.Objects[i];
            if (obj.GridX == x && obj.GridY == y)
            {
                this.tempObjects.Add(obj);
            }
        }

        if (this.tempObjects.Count > 1)
        {
            return this.ChooseAppropriateObject(this.tempObjects);
        }
        else if (this.tempObjects.Count == 1)
        {
            return this.tempObjects[0];
        }

        return null;
    }

    /// <summary>
    /// Returns the first living cop or enemy in list order and falls back to the first object in
    /// the cell. For example, with a dead enemy listed before a living cop on the same cell, the
    /// cop is returned.
    /// </summary>
    private TacticsObject ChooseAppropriateObject(List<TacticsObject> objectsInCell)
    {
        // Check if there is a living unit
        for (int i = 0; i < objectsInCell.Count; i++)
        {
            TacticsObject obj = objectsInCell[i];
            if (obj is Cop && !(obj as Cop).IsDead)
            {
                return obj;
            }
            else if (obj is Enemy && !(obj as Enemy).IsDead)
            {
                return obj;
            }
        }

        return objectsInCell[0];
    }

    /// <summary>
    /// Rewrites cell passability for the side of the unit about to move, so later path searches
    /// follow that side's rules. A unit carrying something may not cross fences. High fences need a
    /// cop who has the CrossFences skill, no injury and nothing carried.
    /// </summary>
    public void UpdateGridForCharacter(TacticsUnit unit)
    {
        bool crossFences = true;
        if (unit.IsCarrying)
        {
            crossFences = false;
        }

        bool highFences = false;
        Cop cop = unit as Cop;
        if (cop != null && cop.Skills.Contains(TacticsSkills.CrossFences) && cop.Injury == InjuryBodyParts.None && !cop.IsCarrying)
        {
            highFences = true;
        }

        bool unitIsCop = unit is Cop;
        if (unitIsCop)
        {
            // For a cop, an enemy's cell is passable when the enemy is not visible or does not
            // block its cell. A hidden enemy therefore never blocks a cop's path.
            for (int i = 0; i < this.Enemies.Count; i++)
            {
                TacticsUnit enemy = this.Enemies[i];
                this.Grid.ChangeCellStatus(enemy.GridX, enemy.GridY, !enemy.IsVisible || !enemy.BlocksCell);
                this.Grid.UpdateNeighborsAroundCell(enemy.GridX, enemy.GridY);
            }
        }
        else
        {
            for (int i = 0; i < this.Enemies.Count; i++)
            {
                TacticsUnit enemy = this.Enemies[i];
                // For any other unit, every blocking enemy blocks its cell whatever its
                // visibility.
                this.Grid.ChangeCellStatus(enemy.GridX, enemy.GridY, !enemy.BlocksCell);
                this.Grid.UpdateNeighborsAroundCell(enemy.GridX, enemy.GridY);
            }
        }

        // Enemy zone cells are rewritten only when the side changes, because they depend only on
        // the side.
        if (unitIsCop != lastUnitWasCop)
        {
            for (int i = 0; i < this.Grid.EnemyZoneCells.Count; i++)
            {
                int enemyZoneIndex = this.Grid.EnemyZoneCells[i];
                CellData enemyZone = this.Grid.cells[enemyZoneIndex];
                TacticsObject objectInEnemyZone = this.GetObjectInCell(enemyZone.PositionX, enemyZone.PositionY);
                // Despite the name, this is true only for a non-cop, and then only when no
                // blocking object occupies the cell. For a cop every enemy zone cell becomes
                // impassable.
                bool copCanGetThere = !unitIsCop && (objectInEnemyZone == null || !objectInEnemyZone.BlocksCell);
                this.Grid.ChangeCellStatus(enemyZone.PositionX, enemyZone.PositionY, copCanGetThere);
                this.Grid.UpdateNeighborsAroundCell(enemyZone.PositionX, enemyZone.PositionY);
            }
        }

        // Applies the fence rules after the cell statuses are set. The side is then stored for the
        // next call's change check.
        this.Grid.UpdateForCharacter(crossFences, highFences);
        this.lastUnitWasCop = unitIsCop;
    }

    /// <summary>
    /// Called as a cop moves: roofs are refreshed for the new cop positions first. Unless the cop
    /// moves hidden, a quiet noise of 1.5 cells is made and every conscious enemy is told about the
    /// cop. It returns the first active trap on the cop's cell in Traps order, or null.
    /// </summary>
    public TacticsTrap RegisterCopMovement(Cop cop)
    {
        this.UpdateAllRoofs();

        if (!cop.IsMovingHidden)
        {
            // The range is in cells; RegisterNoise multiplies it by CellData.CellSize. With 1.5, a
            // diagonal neighbor at about 1.41 cells is inside the range and a cell two steps
            // straight away is not.
            this.RegisterNoise(cop.GridX, cop.GridY, NoiseTypes.Quiet, 1.5f);
            for (int i = 0; i < this.Enemies.Count; i++)
            {
                // The hard cast works because AddObject puts only Enemy instances into Enemies.
                Enemy enemy = (Enemy)this.Enemies[i];
                if (!enemy.IsConscious)
                {
                    continue;
                }

                enemy.RegisterCop(cop);
            }
        }

        // test traps
        for (int i = 0; i < this.Traps.Count; i++)
        {
            TacticsTrap trap = this.Traps[i];
            if (trap.IsActive && cop.GridX == trap.GridX && cop.GridY == trap.GridY)
            {
                return trap;
            }
        }

        return null;
    }

    public void UpdateAll()
    {
        // The fog of war is rebuilt and every room light switched on before visibility is
        // refreshed with no cop.
        this.FogOfWar.UpdateFogOfWarEverywhere();
        this.TurnAllLightsOn();
        this.UpdateObjectVisibility(null);

        // Disarm traps seen by cops
        for (int i = 0; i < this.Cops.Count; i++)
        {
            Cop cop = (Cop)this.Cops[i];
            if (cop.CanSeeAndDisarmTraps)
            {
                for (int j = 0; j < this.Traps.Count; j++)
                {
                    TacticsTrap trap = this.Traps[j];
                    if (trap.IsActive && this.CopCanSee(cop, trap.GridX, trap.GridY))
                    {
                        trap.Disarm();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each roof is judged on its own against the current cop positions.
    /// </summary>
    public void UpdateAllRoofs()
    {
        for (int i = 0; i < this.roofs.Length; i++)
        {
            this.UpdateRoof(i);
        }
    }

    /// <summary>
    /// Room ids run from 1 to MaxRoomId inclusive; id 0 marks a cell outside any room and is never
    /// lit or darkened.
    /// </summary>
    public void TurnAllLightsOn()
    {
        for (int i = 1; i <= this.Grid.MaxRoomId; i++)
        {
            this.roomLighting.ChangeLight(i, true);
        }
    }

    /// <summary>
    /// Flips the room's light and returns the objects reported by a full fog of war rebuild.
    /// </summary>
    public List<TacticsObject> ToggleLight(int roomId)
    {
        bool lightIsOn = this.roomLighting.IsLightOn(roomId);
        this.roomLighting.ChangeLight(roomId, !lightIsOn);
        return this.FogOfWar.UpdateFogOfWarEverywhere();
    }

    /// <summary>
    /// Refreshes the visibility of enemies, hostages, bombs and loot boxes for the given cop, or
    /// for no cop when null. It collects those whose visibility changed and that still matter:
    /// conscious living enemies, living hostages, undefused bombs and undamaged loot boxes. The
    /// shared newVisibleObjects list is returned.
    /// </summary>
    public List<TacticsObject> UpdateObjectVisibility(Cop cop)
    {
        this.newVisibleObjects.Clear();
        for (int i = 0; i < this.Enemies.Count; i++)
        {
            Enemy enemy = this.Enemies[i] as Enemy;
            bool visibilityChanged = enemy.UpdateVisibility(cop);
            if (visibilityChanged && enemy.IsConscious && !enemy.IsDead) {
                this.newVisibleObjects.Add(enemy);
            }
        }

        for (int i = 0; i < this.Hostages.Count; i++)
        {
            Hostage hostage = this.Hostages[i];
            bool visibilityChanged = hostage.UpdateVisibility(cop);
            if (visibilityChanged && !hostage.IsDead)
            {
                this.newVisibleObjects.Add(hostage);
            }
        }

        for (int i = 0; i < this.Bombs.Count; i++)
        {
            TacticsBomb bomb = this.Bombs[i];
            bool visibilityChanged = bomb.UpdateVisibility(cop);
            if (visibilityChanged && !bomb.IsDefused)
            {
                this.newVisibleObjects.Add(bomb);
            }
        }

        for (int i = 0; i < this.LootBoxes.Count; i++)
        {
            TacticsLootBox lootBox = this.LootBoxes[i];
            bool visibilityChanged = lootBox.UpdateVisibility(cop);
            if (visibilityChanged && !lootBox.IsDamaged)
            {
                this.newVisibleObjects.Add(lootBox);
            }
        }

        // Traps are handled only for a cop with CanSeeAndDisarmTraps. Each active trap the cop can
        // see is disarmed and reported, whether or not its visibility flag changed.
        if (cop != null && cop.CanSeeAndDisarmTraps)
        {
            for (int i = 0; i < this.Traps.Count; i++)
            {
                TacticsTrap trap = this.Traps[i];
                if (trap.IsActive && this.CopCanSee(cop, trap.GridX, trap.GridY))
                {
                    trap.Disarm();
                    this.newVisibleObjects.Add(trap);
                }
            }
        }

        return this.newVisibleObjects;
    }

    public bool IsLightOn(int roomId)
    {
        return this.roomLighting.IsLightOn(roomId);
    }

    /// <summary>
    /// A cell with room id 0 is never dark; any other cell is dark when its room light is off.
    /// </summary>
    public bool IsInDarkRoom(int x, int y)
    {
        int cellIndex = this.Grid.GetCellIndex(x, y);
        int roomId = this.Grid.CellRoomIds[cellIndex];
        if (roomId == 0)
        {
            return false;
        }

        return !this.roomLighting.IsLightOn(roomId);
    }

    /// <summary>
    /// Returns the first bomb on the cell in Bombs order, or null.
    /// </summary>
    public TacticsBomb GetBomb(int x, int y)
    {
        for (int i = 0; i < this.Bombs.Count; i++)
        {
            TacticsBomb bomb = this.Bombs[i];
            if (bomb.GridX == x && bomb.GridY == y)
            {
                return bomb;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the closed door or window on an edge of the unit's cell. Back doors are excluded and
    /// yield null; front doors are returned without a side check. Any other edge from the grid
    /// helper is looked up in windows, and that window is returned.
    /// </summary>
    public GameObject GetNormalInteractiveDoorOrWindowForUnit(int unitX, int unitY)
    {
        int edgeIndex = this.Grid.GetClosedWindowDoorEdgeIndexAroundCell(unitX, unitY);
        if (edgeIndex == -1)
        {
            return null;
        }

        EdgeTypes edge = this.Grid.Edges[edgeIndex];
        if (edge == EdgeTypes.DoorClosed)
        {
            TacticsDoor door = this.doors[edgeIndex];
            // The null test covers only a null stored in the map; a key missing from a Dictionary
            // throws on lookup instead.
            if (door == null || door.IsBackDoor)
            {
                return null;
            }

            return this.doors[edgeIndex].gameObject;
        }

        return this.windows[edgeIndex].gameObject;
    }

    /// <summary>
    /// Differs from GetNormalInteractiveDoorOrWindowForUnit: a door is returned only when
    /// CanBeOpened allows it from the unit's cell, and back doors are allowed. Windows are returned
    /// unchecked.
    /// </summary>
    public GameObject GetInteractiveDoorOrWindowForUnit(int unitX, int unitY)
    {
        int edgeIndex = this.Grid.GetClosedWindowDoorEdgeIndexAroundCell(unitX, unitY);
        if (edgeIndex == -1)
        {
            return null;
        }

        EdgeTypes edge = this.Grid.Edges[edgeIndex];
        if (edge == EdgeTypes.DoorClosed)
        {
            TacticsDoor door = this.doors[edgeIndex];
            if (door != null && door.CanBeOpened(unitX, unitY))
            {
                return this.doors[edgeIndex].gameObject;
            }
            else
            {
                return null;
            }
        }

        return this.windows[edgeIndex].gameObject;
    }

    /// <summary>
    /// Returns a closed door that can't be opened from the unit's cell, for example a door opening
    /// only from the other side. Openable doors and every window yield null.
    /// </summary>
    public GameObject GetNonInteractiveDoorOrWindowForUnit(int unitX, int unitY)
    {
        int edgeIndex = this.Grid.GetClosedWindowDoorEdgeIndexAroundCell(unitX, unitY);
        if (edgeIndex == -1)
        {
            return null;
        }

        EdgeTypes edge = this.Grid.Edges[edgeIndex];
        if (edge == EdgeTypes.DoorClosed)
        {
            TacticsDoor door = this.doors[edgeIndex];
            return door.CanBeOpened(unitX, unitY) ?
                null :
                this.doors[edgeIndex].gameObject;
        }

        return null;
    }

    /// <summary>
    /// Returns the closed back door next to the unit, or null when the edge is missing, is not a
    /// closed door, or holds a door that is not a back door.
    /// </summary>
    public TacticsDoor GetBackDoorForUnit(int unitX, int unitY)
    {
        int edgeIndex = this.Grid.GetClosedWindowDoorEdgeIndexAroundCell(unitX, unitY);
        if (edgeIndex == -1)
        {
            return null;
        }

        EdgeTypes edge = this.Grid.Edges[edgeIndex];
        if (edge != EdgeTypes.DoorClosed)
        {
            return null;
        }

        TacticsDoor door = this.doors[edgeIndex];
        if (door == null || !door.IsBackDoor)
        {
            return null;
        }

        return door;
    }

    /// <summary>
    /// The edge type is read before Grid.OpenDoorOrWindow changes the grid, so the branch uses the
    /// pre-open type. The grid opens at once; the fog of war is rebuilt and the callback called
    /// only when the door or window animation ends.
    /// </summary>
    public void OpenDoorOrWindow(int edgeIndex, int unitX, int unitY, Action<List<TacticsObject>> callback = null)
    {
        EdgeTypes edge = this.Grid.Edges[edgeIndex];
        this.Grid.OpenDoorOrWindow(edgeIndex);

        if (edge == EdgeTypes.DoorClosed)
        {
            TacticsDoor door = this.doors[edgeIndex];
            // A door that can't be opened from the unit's cell is still opened in the grid, but no
            // animation plays and the callback is never called.
            if (door.CanBeOpened(unitX, unitY))
            {
                door.Open(CellData.GetCellWorldPos3D(unitX, unitY), () =>
                {
                    List<TacticsObject> objects = this.FogOfWar.UpdateFogOfWarEverywhere();
                    if (callback != null)
                    {
                        callback(objects);
                    }
                });
            }
        }
        else
        {
            this.windows[edgeIndex].Open(() =>
            {
                List<TacticsObject> objects = this.FogOfWar.UpdateFogOfWarEverywhere();
                if (callback != null)
                {
                    callback(objects);
                }
            });
        }
    }

    /// <summary>
    /// The grid edge is closed at once. The animation, fog rebuild and callback run only when the
    /// edge was an open door, so for any other edge the callback is not called.
    /// </summary>
    public void CloseDoor(int edgeIndex, Action callback)
    {
        EdgeTypes edge = this.Grid.Edges[edgeIndex];
        this.Grid.CloseDoor(edgeIndex);

        if (edge == EdgeTypes.DoorOpen)
        {
            TacticsDoor door = this.doors[edgeIndex];
            door.Close(() =>
            {
                this.FogOfWar.UpdateFogOfWarEverywhere();
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }

    /// <summary>
    /// Same flow as OpenDoorOrWindow, but uses the break animations and vibrates only for doors.
    /// The door branch reads the unit's cell and position, so a unit is required there. The window
    /// branch never reads unit, so null is accepted for windows.
    /// </summary>
    public void BreakDoorOrWindow(int edgeIndex, TacticsUnit unit, Action<List<TacticsObject>> callback)
    {
        EdgeTypes edge = this.Grid.Edges[edgeIndex];
        this.Grid.OpenDoorOrWindow(edgeIndex);

        if (edge == EdgeTypes.DoorClosed)
        {
            VibrationManager.PlayVibration(VibrationTypes.SmallHit, false);
            TacticsDoor door = this.doors[edgeIndex];
            if (door.CanBeOpened(unit.GridX, unit.GridY))
            {
                door.Break(unit.transform.position, () =>
                {
                    List<TacticsObject> objects = this.FogOfWar.UpdateFogOfWarEverywhere();
                    if (callback != null)
                    {
                        callback(objects);
                    }
                });
            }
        }
        else
        {
            this.windows[edgeIndex].Break(() =>
            {
                List<TacticsObject> objects = this.FogOfWar.UpdateFogOfWarEverywhere();
                if (callback != null)
                {
                    callback(objects);
                }
            });
        }
    }

    /// <summary>
    /// Casts the shot line and breaks every closed window crossed. BreakDoorOrWindow is passed a
    /// null unit, which works because only WindowClosed edges reach it. Each break rebuilds the fog
    /// of war once inside BreakDoorOrWindow and again in this callback.
    /// </summary>
    public void BreakClosedWindowsInLineOfShot(int shooterX, int shooterY, int targetX, int targetY)
    {
        this.rayCaster.RayCast(shooterX, shooterY, targetX, targetY, this.rayCastEdges, true, false, false, false);
        for (int i = 0; i < this.rayCastEdges.Count; i++)
        {
            EdgeTypes edge = this.Grid.Edges[this.rayCastEdges[i]];
            if (edge == EdgeTypes.WindowClosed)
            {
                this.BreakDoorOrWindow(this.rayCastEdges[i], null, (objects) =>
                {
                    this.FogOfWar.UpdateFogOfWarEverywhere();
                });
            }
        }
    }

    /// <summary>
    /// Straight-line distance in cells; the first hostage keeps a tie because the test is strict.
    /// Returns null when no hostage is alive.
    /// </summary>
    public Hostage GetClosestAliveHostage(Enemy enemy)
    {
        Hostage closestHostage = null;
        float minDistance = 0;
        for (int i = 0; i < this.Hostages.Count; i++)
        {
            Hostage hostage = this.Hostages[i];
            if (hostage.IsDead)
            {
                continue;
            }

            float distance = DistanceInCells(enemy.GridX, enemy.GridY, hostage.GridX, hostage.GridY);
            if (closestHostage == null || distance < minDistance)
            {
                closestHostage = hostage;
                minDistance = distance;
            }
        }

        return closestHostage;
    }

    /// <summary>
    /// A switch id is stored once, but the mission state is checked on every use, repeats included.
    /// </summary>
    public void OnSwitchUsed(string id)
    {
        if (!this.SwitchesUsed.Contains(id))
        {
            this.SwitchesUsed.Add(id);
        }

        this.battle.CheckMissionState();
    }

    /// <summary>
    /// A disabled switch is refused first. A one-use switch is refused once its id has been used;
    /// any other switch can be used again.
    /// </summary>
    public bool CanSwitchBeUsed(int x, int y)
    {
        SwitchData data = this.battle.StartData.GetSwitchData(this.Grid.GetCellBy2DCoords(x, y));
        if (this.DisabledSwitches.Contains(data.Id))
        {
            return false;
        }
        else if (data.OneUse && this.SwitchesUsed.Contains(data.Id))
        {
            return false;
        }

        return true;
    }

    private void UpdateRoof(int roofIndex)
    {
        // Roofs whose IsVisible is false are left untouched by this update.
        if (!this.roofs[roofIndex].IsVisible)
        {
            return;
        }

        bool show = false;
        for (int i = 0; i < this.Cops.Count; i++)
        {
            TacticsUnit cop = this.Cops[i];
            // CellRoofAreas holds the roof index plus one, with 0 meaning no roof. A cop on a cell
            // storing 3 hides roof index 2.
            int cellRoofIndex = this.Grid.CellRoofAreas[this.Grid.GetCellIndex(cop.GridX, cop.GridY)];
            if (cellRoofIndex == roofIndex + 1)
            {
                show = true;
                break;
            }
        }

        // A roof is hidden while any cop stands in its area and shown otherwise.
        this.roofs[roofIndex].SetVisibility(!show);
    }

    public bool IsSafeZone(int x, int y)
    {
        CellData cell = this.Grid.GetCellBy2DCoords(x, y);
        return cell.Content == CellContent.SafeZone;
    }

    /// <summary>
    /// Has no effect once the alarm is up. Otherwise, crossing a tripwired edge between the two
    /// cells raises it. Cells with no shared edge give -1 and are ignored.
    /// </summary>
    public void CheckForTripWire(CellData cell1, CellData cell2)
    {
        if (this.battle.PhaseController.AlarmIsRaised)
        {
            return;
        }

        int edgeIndex = this.Grid.GetEdgeIndexBetweenCells(cell1.PositionX, cell1.PositionY, cell2.PositionX, cell2.PositionY);
        if (edgeIndex != -1 && this.Grid.EdgesTripwired[edgeIndex])
        {
            this.battle.PhaseController.RaiseAlarm();
        }
    }

    /// <summary>
    /// Every conscious enemy closer than range cells, measured in world units, reacts by noise
    /// type. Generic noise makes it suspicious, loud noise alerts it, and quiet noise makes it
    /// suspicious only if CanHearQuietSound allows it.
    /// </summary>
    public void RegisterNoise(int x, int y, NoiseTypes noise, float range)
    {
        Vector3 position = CellData.GetCellWorldPos3D(x, y);
        float effectRange = range * CellData.CellSize;

        foreach (Enemy enemy in this.Enemies)
        {
            if (!enemy.IsConscious)
            {
                continue;
            }

            float distance = Vector3.Distance(enemy.transform.position, position);
            if (distance < effectRange)
            {
                switch (noise)
                {
                    case NoiseTypes.Generic:
                        enemy.RegisterSuspiciousActivity(x, y, true);
                        break;

                    case NoiseTypes.Loud:
                        enemy.PutInAlertState(x, y, true);
                        break;

                    case NoiseTypes.Quiet:
                        if (this.CanHearQuietSound(enemy, x, y))
                        {
                            enemy.RegisterSuspiciousActivity(x, y, true);
                        }
                        break;

                    case NoiseTypes.Gunshot:
                        // Raised once for each conscious enemy in range, so a gunshot with no
                        // conscious enemy in range raises no alarm here.
                        this.battle.PhaseController.RaiseAlarm();
                        break;

                    default:
                        // An unknown noise type throws only when a conscious enemy is in range;
                        // with none in range it passes silently.
                        throw new Exception("invalid noise type: " + noise);
                }
            }
        }
    }

    /// <summary>
    /// The cell must be orthogonally adjacent, reachable through an open edge, hold an object and
    /// lie outside a safe zone. For example, a unit at (3,4) and the cell (4,4) give 1+0 = 1 and
    /// pass; the diagonal (4,5) gives 2 and fails.
    /// </summary>
    public bool CanPickup(int unitX, int unitY, int cellX, int cellY)
    {
        // check it it's adjacent
        if (Math.Abs(unitX - cellX) + Math.Abs(unitY - cellY) != 1)
        {
            return false;
        }

        // check direct access
        if (!this.HasDirectAccess(unitX, unitY, cellX, cellY))
        {
            return false;
        }

        // if it has object
        TacticsObject pickupableObject = this.GetObjectInCell(cellX, cellY);
        if (pickupableObject == null)
        {
            return false;
        }

        // not in safezone
        CellData cell = this.Grid.GetCellBy2DCoords(cellX, cellY);
        if (cell.Content == CellContent.SafeZone)
        {
            return false;
        }

        // enemy or bodyguard
        if (pickupableObject is TacticsUnit)
        {
            TacticsUnit pickupableUnit = pickupableObject as TacticsUnit;
            if (pickupableUnit.IsDead || pickupableUnit.IsInSafeZone)
            {
                return false;
            }

            Enemy pickupableEnemy = pickupableUnit as Enemy;
            if (pickupableEnemy != null)
            {
                return pickupableEnemy.IsLeader && (pickupableEnemy.IsArrested || pickupableEnemy.Injury == InjuryBodyParts.Leg || pickupableEnemy.Injury == InjuryBodyParts.Torso);
            }

            return pickupableUnit.Injury == InjuryBodyParts.Leg || pickupableUnit.Injury == InjuryBodyParts.Torso;
        }
        else if (pickupableObject is TacticsLootBox)
        {
            TacticsLootBox lootBox = pickupableObject as TacticsLootBox;
            return !lootBox.IsDamaged;
        }

        return false;
    }

    /// <summary>
    /// Needs an orthogonally adjacent cell that is passable, empty and reachable through an open
    /// edge.
    /// </summary>
    public bool CanPutDown(int unitX, int unitY, int cellX, int cellY)
    {
        // check if it's adjacent
        if (Math.Abs(unitX - cellX) + Math.Abs(unitY - cellY) != 1)
        {
            return false;
        }

        // check if destination does not have object or is blocked (a cell beyond the map's edge is none)
        if (this.Grid.GetCellBy2DCoords(cellX, cellY)?.IsPassable != true)
        {
            return false;
        }

        TacticsObject objectInDestination = this.GetObjectInCell(cellX, cellY);
        if (objectInDestination != null)
        {
            return false;
        }

        // check direct access
        return this.HasDirectAccess(unitX, unitY, cellX, cellY);
    }

    /// <summary>
    /// Roof ids are 1-based, matching CellRoofAreas; id 0 means no roof and returns null.
    /// </summary>
    public TacticsRoof GetRoof(int roofId)
    {
        if (roofId == 0)
        {
            return null;
        }

        return this.roofs[roofId - 1];
    }

    /// <summary>
    /// Cells with no shared edge give -1, and the bounds test turns that into false. Access is
    /// allowed only across an edge whose type is the zero value of EdgeTypes or an open door.
    /// </summary>
    private bool HasDirectAccess(int x1, int y1, int x2, int y2)
    {
        int edgeIndex = this.Grid.GetEdgeIndexBetweenCells(x1, y1, x2, y2);
        if (edgeIndex < 0 || edgeIndex >= this.Grid.Edges.Length)
        {
            return false;
        }

        EdgeTypes edge = this.Grid.Edges[edgeIndex];
        return edge == 0 || edge == EdgeTypes.DoorOpen;
    }

    /// <summary>
    /// Tries the four orthogonal neighbors in the order +x, -x, +y, -y. It keeps the allowed cell
    /// with the smallest GetAngle value, and the earlier direction wins a tie because the test is
    /// strict. With no allowed neighbor it returns the unit's own cell.
    /// </summary>
    public void GetBestCellToPutDown(TacticsUnit unit, out int x, out int y)
    {
        float minAngle = float.MaxValue;
        int bestX = -1;
        int bestY = -1;
        this.CheckCellForBestPutDown(unit, ref minAngle, ref bestX, ref bestY, 1, 0);
        this.CheckCellForBestPutDown(unit, ref minAngle, ref bestX, ref bestY, -1, 0);
        this.CheckCellForBestPutDown(unit, ref minAngle, ref bestX, ref bestY, 0, 1);
        this.CheckCellForBestPutDown(unit, ref minAngle, ref bestX, ref bestY, 0, -1);

        if (bestX != -1)
        {
            x = bestX;
            y = bestY;
        }
        else
        {
            x = unit.GridX;
            y = unit.GridY;
        }
    }

    /// <summary>
    /// A visible fog cell is enough. Before the alarm, fog is the only test. After it, the enemy
    /// also counts as seen if it can shoot any living, conscious cop within the enemy's own current
    /// shot range.
    /// </summary>
    public bool IsEnemyVisible(Enemy enemy)
    {
        if (this.FogOfWar.IsCellVisible(enemy.GridX, enemy.GridY))
        {
            return true;
        }

        if (!this.battle.PhaseController.AlarmIsRaised)
        {
            return false;
        }

        // Can be seen from others
        for (int i = 0; i < this.Cops.Count; i++)
        {
            TacticsUnit cop = this.Cops[i];
            if (cop.IsDead || !cop.IsConscious)
            {
                continue;
            }

            if (this.CanShoot(enemy, cop, enemy.CurrentShotRange))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same rule as IsEnemyVisible, but after the alarm it asks whether a living, conscious cop can
    /// see the object's cell.
    /// </summary>
    public bool IsObjectVisible(TacticsObject obj)
    {
        if (this.FogOfWar.IsCellVisible(obj.GridX, obj.GridY))
        {
            return true;
        }

        if (!this.battle.PhaseController.AlarmIsRaised)
        {
            return false;
        }

        // Can be seen from others
        for (int i = 0; i < this.Cops.Count; i++)
        {
            // The cast is safe because AddObject puts only Cop instances into Cops.
            Cop cop = this.Cops[i] as Cop;
            if (cop.IsDead || !cop.IsConscious)
            {
                continue;
            }

            if (this.CopCanSee(cop, obj.GridX, obj.GridY))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the best cell and angle, passed by ref, only when this neighbor can take the item and
    /// beats the best so far.
    /// </summary>
    private void CheckCellForBestPutDown(TacticsUnit unit, ref float bestAngle, ref int bestX, ref int bestY, int xOffset, int yOffset)
    {
        int x = unit.GridX + xOffset;
        int y = unit.GridY + yOffset;
        if (this.CanPutDown(unit.GridX, unit.GridY, x, y))
        {
            float angle = this.GetAngle(unit, x, y);
            if (angle < bestAngle)
            {
                bestAngle = angle;
                bestX = x;
                bestY = y;
            }
        }
    }

    private float GetAngle(TacticsUnit unit, int x, int y)
    {
        Vector3 inViewOff = unit.transform.forward;
        Vector3 unitToObject = new Vector3(x - unit.GridX, 0, y - unit.GridY).normalized;
        float angle = Vector2.Angle(inViewOff, unitToObject);
        return angle;
    }

    /// <summary>
    /// A target in a dark room can be seen only from one cell away. The Euclidean distance must not
    /// exceed the view distance: an offset of (3,4) is 5 cells and fails against a view distance of
    /// 4. The ray must then pass HasLineOfSight and UnitCanSee. Unless the enemy is checking
    /// something suspicious, the target's own cover can still hide it.
    /// </summary>
    public bool EnemyCanSee(Enemy unit, TacticsObject target)
    {
        int viewDistance = unit.ViewDistance;
        if (this.IsInDarkRoom(target.GridX, target.GridY))
        {
            viewDistance = 1;
        }

        if (DistanceInCells(unit.GridX, unit.GridY, target.GridX, target.GridY) > viewDistance)
        {
            return false;
        }

        // Enemy units considers units in cover as visible
        this.rayCaster.RayCast(unit.GridX, unit.GridY, target.GridX, target.GridY, this.rayCastEdges, true, true, true, false);
        bool lineOfSight = this.HasLineOfSight(unit, target, this.rayCastEdges);
        if (!lineOfSight)
        {
            return false;
        }

        bool unitCanSee = this.UnitCanSee(this.rayCastEdges, unit.GridX, unit.GridY, target.GridX, target.GridY);
        if (!unitCanSee)
        {
            return false;
        }

        if (target is TacticsUnit && !unit.CheckingSuspicious)
        {
            TacticsUnit targetUnit = target as TacticsUnit;
            if (targetUnit.Cover.BlocksVision(unit.GridX, unit.GridY))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Walks each crossed edge by cover type. A window fence blocks unless it touches the viewer's
    /// cell. A half-cover edge blocks when it is one of the target's cover edges, or when it is a
    /// closed window away from the viewer. For a target that is dead, torso-injured or an arrested
    /// enemy, any half cover away from the viewer blocks. Full cover always blocks.
    /// </summary>
    private bool HasLineOfSight(TacticsUnit unit, TacticsObject target, List<int> rayCastEdges)
    {
        TacticsUnit targetUnit = target as TacticsUnit;
        for (int i = 0; i < rayCastEdges.Count; i++)
        {
            int edgeIndex = rayCastEdges[i];
            EdgeTypes edge = this.Grid.Edges[edgeIndex];
            CoverTypes cover = edge.GetCover();
            switch (cover)
            {
                case CoverTypes.None:
                    if (edge == EdgeTypes.WindowFence && !this.Grid.IsEdgeAroundCell(edgeIndex, unit.GridX, unit.GridY))
                    {
                        return false;
                    }
                    break;

                case CoverTypes.Half:
                    if (targetUnit != null && targetUnit.Cover.GetCoverEdgeIndex(edgeIndex) != -1)
                    {
                        return false;
                    }

                    if (edge == EdgeTypes.WindowClosed && !this.Grid.IsEdgeAroundCell(edgeIndex, unit.GridX, unit.GridY))
                    {
                        return false;
                    }

                    if (targetUnit != null)
                    {
                        if (targetUnit.IsDead || targetUnit.Injury == InjuryBodyParts.Torso || ((targetUnit is Enemy) && (targetUnit as Enemy).IsArrested))
                        {
                            if (!this.Grid.IsEdgeAroundCell(edgeIndex, unit.GridX, unit.GridY))
                            {
                                return false;
                            }
                        }
                    }

                    break;

                case CoverTypes.Full:
                    return false;

                default:
                    // A cover type outside None, Half and Full throws instead of being treated as
                    // clear.
                    throw new Exception("Invalid cover type: " + cover);
            }
        }

        return true;
    }

    /// <summary>
    /// Uses the unit's view distance as its hearing range. Any crossed edge with cover of any kind
    /// stops the sound.
    /// </summary>
    private bool CanHearQuietSound(TacticsUnit unit, int x, int y)
    {
        if (DistanceInCells(unit.GridX, unit.GridY, x, y) > unit.ViewDistance)
        {
            return false;
        }

        // Cover ignored since the sound doesn't go through it
        this.rayCaster.RayCast(unit.GridX, unit.GridY, x, y, this.rayCastEdges, true, true, true, true);
        for (int i = 0; i < this.rayCastEdges.Count; i++)
        {
            int edgeIndex = this.rayCastEdges[i];
            EdgeTypes edge = this.Grid.Edges[edgeIndex];
            CoverTypes cover = edge.GetCover();
            if (cover != CoverTypes.None)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// An unconscious cop sees nothing; otherwise it checks from the cop's cell with the cop's own
    /// cover and view distance.
    /// </summary>
    public bool CopCanSee(Cop cop, int targetX, int targetY)
    {
        if (!cop.IsConscious)
        {
            return false;
        }

        return this.CanCopSeeOptimized(cop.Cover, cop.GridX, cop.GridY, targetX, targetY, cop.ViewDistance);
    }

    /// <summary>
    /// The cop's own cell is always seen, even with range 0. A dark room cuts the range to 2 cells;
    /// enemies get 1 in EnemyCanSee. The range is measured from the cop's cell only, not from the
    /// cover openings tried below.
    /// </summary>
    public bool CanCopSeeOptimized(UnitCover copCover, int copX, int copY, int targetX, int targetY, int range)
    {
        if (copX == targetX && copY == targetY)
        {
            return true;
        }

        if (this.IsInDarkRoom(targetX, targetY))
        {
            range = 2;
        }

        if (DistanceInCells(copX, copY, targetX, targetY) > range)
        {
            return false;
        }

        this.rayCaster.RayCast(copX, copY, targetX, targetY, this.rayCastEdges, true, true, true, false);

        bool unitCanSee = this.UnitCanSee(this.rayCastEdges, copX, copY, targetX, targetY);
        // When the direct ray fails and the cop is in cover, the first crossed edge that belongs
        // to the cop's cover is taken. The ray is cast again from that cover's first opening, and
        // from its second if the first fails.
        if (!unitCanSee && copCover.IsInCover)
        {
            for (int i = 0; i < this.rayCastEdges.Count; i++)
            {
                int edgeIndex = this.rayCastEdges[i];
                int coverEdgeIndex = copCover.GetCoverEdgeIndex(edgeIndex);
                if (coverEdgeIndex != -1)
                {
                    copCover.GetOpeningShooting(coverEdgeIndex, this.shootingOpenings);
                    if (this.shootingOpenings.Count > 0)
                    {
                        this.rayCaster.RayCast(this.shootingOpenings[0].X, this.shootingOpenings[0].Y, targetX, targetY, this.rayCastEdges, true, true, true, false);
                        unitCanSee = this.UnitCanSee(this.rayCastEdges, this.shootingOpenings[0].X, this.shootingOpenings[0].Y, targetX, targetY);
                        if (!unitCanSee && this.shootingOpenings.Count > 1)
                        {
                            this.rayCaster.RayCast(this.shootingOpenings[1].X, this.shootingOpenings[1].Y, targetX, targetY, this.rayCastEdges, true, true, true, false);
                            unitCanSee = this.UnitCanSee(this.rayCastEdges, this.shootingOpenings[1].X, this.shootingOpenings[1].Y, targetX, targetY);
                        }
                        // The re-casts overwrite rayCastEdges, the list this loop walks, so the
                        // loop must stop after the first cover edge that has openings.
                        break;
                    }
                }
            }
        }

        return unitCanSee;
    }

    /// <summary>
    /// Judges each crossed edge for plain sight. sameRoom is true whenever the target cell has any
    /// non-zero room id, whatever room the viewer is in.
    /// </summary>
    private bool UnitCanSee(List<int> rayCastEdges, int unitX, int unitY, int targetX, int targetY)
    {
        bool sameRoom = false;
        sameRoom = this.Grid.CellRoomIds[this.Grid.GetCellIndex(targetX, targetY)] != 0;

        for (int i = 0; i < rayCastEdges.Count; i++)
        {
            int edgeIndex = rayCastEdges[i];
            EdgeTypes edge = this.Grid.Edges[edgeIndex];
            CoverTypes cover = edge.GetCover();
            switch (cover)
            {
                case CoverTypes.None:
                    // In that case an open door counts only when the viewer is within two cells of
                    // it: a distance of 2.5 blocks and 1.5 passes. A window fence blocks unless it
                    // lies on the viewer's cell.
                    if (sameRoom && edge == EdgeTypes.DoorOpen)
                    {
                        if (this.DistanceToEdge(unitX, unitY, edgeIndex) > MinDistanceToSeeThroughOpenDoors)
                        {
                            return false;
                        }
                    }
                    else if (edge == EdgeTypes.WindowFence && !this.Grid.IsEdgeAroundCell(edgeIndex, unitX, unitY))
                    {
                        return false;
                    }
                    break;

                case CoverTypes.Half:
                    // A closed window blocks unless it touches the viewer's cell. An open window
                    // blocks when the viewer is more than one cell from it.
                    if (edge == EdgeTypes.WindowClosed && !this.Grid.IsEdgeAroundCell(edgeIndex, unitX, unitY))
                    {
                        return false;
                    }
                    if (edge == EdgeTypes.WindowOpen && this.DistanceToEdge(unitX, unitY, edgeIndex) > MinDistanceToSeeThroughOpenWindows)
                    {
                        return false;
                    }
                    break;

                case CoverTypes.Full:
                    // Tricky, but avoids a BatteryHolder hiding a portion of a generator, for example
                    if (edge == EdgeTypes.HighBlockage && this.Grid.IsEdgeAroundCell(edgeIndex, targetX, targetY) && 
                        !this.Grid.IsCellPassable(targetX, targetY) && this.GetObjectInCell(targetX, targetY) == null)
                    {
                        break;
                    }
                    return false;

                default:
                    throw new Exception("Invalid cover type: " + cover);
            }
        }

        return true;
    }

    /// <summary>
    /// Straight distance from the cell's coordinates to the edge position given by the grid, in
    /// cell units.
    /// </summary>
    private float DistanceToEdge(int cellX, int cellY, int edgeIndex)
    {
        return Vector2.Distance(new Vector2(cellX, cellY), this.Grid.GetEdgePosition(edgeIndex));
    }

    /// <summary>
    /// Lets other code cast with this thread's caster into a list the caller supplies. The first
    /// flag is false here, unlike the sight and shot casts.
    /// </summary>
    public void RayCast(int x1, int y1, int x2, int y2, List<int> rayCastEdges)
    {
        this.rayCaster.RayCast(x1, y1, x2, y2, rayCastEdges, false, true, true, false);
    }

    /// <summary>
    /// Both cells must be on the grid and within effectRange by Euclidean distance. The grenade's
    /// own cell is always affected, even with a range of 0.
    /// </summary>
    public bool CanGrenadeAffect(int grenadeX, int grenadeY, int targetX, int targetY, int effectRange)
    {
        // check if it's out of bounds
        if (grenadeX < 0 || grenadeX >= this.Grid.gridSizeX || grenadeY < 0 || grenadeY >= this.Grid.gridSizeY)
        {
            return false;
        }

        if (targetX < 0 || targetX >= this.Grid.gridSizeX || targetY < 0 || targetY >= this.Grid.gridSizeY)
        {
            return false;
        }

        // check if target is in range
        if (DistanceInCells(grenadeX, grenadeY, targetX, targetY) > effectRange)
        {
            return false;
        }

        // same cell
        if (grenadeX == targetX && grenadeY == targetY)
        {
            return true;
        }

        // target can be seen
        bool targetIsBlocked = !this.Grid.GetCellBy2DCoords(targetX, targetY).IsPassable;
        if (targetIsBlocked && this.GetObjectInCell(targetX, targetY) as TacticsUnit == null)
        {
            return false;
        }

        this.rayCaster.RayCast(grenadeX, grenadeY, targetX, targetY, this.rayCastEdges, false, true, true, false);
        for (int i = 0; i < this.rayCastEdges.Count; i++)
        {
            int edgeIndex = this.rayCastEdges[i];
            // Uses the grid's cover lookup rather than edge.GetCover. Full cover blocks, and of
            // half cover only a closed window blocks.
            CoverTypes edgeCover = this.Grid.GetCoverOnEdge(edgeIndex);
            if (edgeCover == CoverTypes.Full)
            {
                return false;
            }
            else if (edgeCover == CoverTypes.Half)
            {
                // Open windows don't block grenade shooting
                EdgeTypes edge = this.Grid.Edges[edgeIndex];
                if (edge == EdgeTypes.WindowClosed)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Search range is action points times move distance: 2 points and 4 cells each give 8. A
    /// search result above 0 counts as reachable, so 0 is read as no path. Cops test conscious
    /// enemies; every other unit tests Cops.
    /// </summary>
    public bool HasOpponetsNearby(TacticsUnit unit)
    {
        CellData cell = this.Grid.GetCellBy2DCoords(unit.GridX, unit.GridY);
        int maxDistance = unit.ActionPoints * unit.MaxMoveDistance;
        List<TacticsUnit> units = unit is Cop ? this.Enemies : this.Cops;
        for (int i = 0; i < units.Count; i++)
        {
            TacticsUnit opponent = units[i];
            if (!opponent.IsConscious)
            {
                continue;
            }

            float distance = this.PathFinder.Search(cell, this.Grid.GetCellBy2DCoords(opponent.GridX, opponent.GridY), maxDistance, true, this.path);
            if (distance > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Distances run from the given cell, not the unit's own cell, over 2D world positions. Dead
    /// units and units in a safe zone are skipped, and unconscious ones only when asked. Returns
    /// null when none qualify.
    /// </summary>
    public TacticsUnit GetNearestOpponent(TacticsUnit unit, int x, int y, bool ignoreUnconcious)
    {
        TacticsUnit opponent = null;
        float opponentDistance = float.MaxValue;
        Vector3 unitPosition = CellData.GetCellWorldPos2D(x, y);
        List<TacticsUnit> opponents = unit is Cop ? this.Enemies : this.Cops;
        for (int i = 0; i < opponents.Count; i++)
        {
            TacticsUnit current = opponents[i];
            if (current.IsDead || current.IsInSafeZone)
            {
                continue;
            }
            if (!current.IsConscious && ignoreUnconcious)
            {
                continue;
            }

            float distance = Vector2.Distance(unitPosition, current.GridWorldPosition2D);
            if (distance < opponentDistance)
            {
                opponent = current;
                opponentDistance = distance;
            }
        }

        return opponent;
    }

    /// <summary>
    /// Each conscious opponent is tested as if the shooter stood at (x, y), using cover built there
    /// with the shooter's current facing. The result is the shared tempUnitList.
    /// </summary>
    public List<TacticsUnit> GetOpponentsThatCanBeShotFromPosition(TacticsUnit unit, int x, int y)
    {
        this.tempUnitList.Clear();
        List<TacticsUnit> opponents = unit is Cop ? this.Enemies : this.Cops;
        for (int i = 0; i < opponents.Count; i++)
        {
            TacticsUnit opponent = opponents[i];
            if (!opponent.IsConscious)
            {
                continue;
            }

            if (this.CanShootUnitFromPosition(unit, opponent, x, y))
            {
                this.tempUnitList.Add(opponent);
            }
        }

        return this.tempUnitList;
    }

    /// <summary>
    /// Filters by CanShootAtAll instead of consciousness. It keeps opponents that could hit (x, y)
    /// while the crossed edges give that cell no cover.
    /// </summary>
    public List<TacticsUnit> GetOpponentsThatCanShootPosition(TacticsUnit unit, int x, int y, bool unlimitedRange)
    {
        this.tempUnitList.Clear();
        List<TacticsUnit> opponents = unit is Cop ? this.Enemies : this.Cops;
        for (int i = 0; i < opponents.Count; i++)
        {
            TacticsUnit opponent = opponents[i];
            if (!opponent.CanShootAtAll)
            {
                continue;
            }

            if (this.CanShootPositionWithoutCover(opponent, x, y, unlimitedRange))
            {
                this.tempUnitList.Add(opponent);
            }
        }

        return this.tempUnitList;
    }

    /// <summary>
    /// Also filters by CanShootAtAll; each opponent is tested from its own cell with
    /// CanSeePositionWithoutCover.
    /// </summary>
    public List<TacticsUnit> GetOpponentsThatSeePositionWithoutCover(TacticsUnit unit, int positionX, int positionY)
    {
        this.tempUnitList.Clear();
        List<TacticsUnit> opponents = unit is Cop ? this.Enemies : this.Cops;
        for (int i = 0; i < opponents.Count; i++)
        {
            TacticsUnit opponent = opponents[i];
            if (!opponent.CanShootAtAll)
            {
                continue;
            }

            if (this.CanSeePositionWithoutCover(opponent.GridX, opponent.GridY, positionX, positionY))
            {
                this.tempUnitList.Add(opponent);
            }
        }

        return this.tempUnitList;
    }

    /// <summary>
    /// The temporary cover is built at the target cell (x, y) and the shooter fires from its own
    /// cell. The result is true only when nothing blocks the shot and no crossed edge belongs to
    /// that cell's cover. With unlimitedOpponentRange, int.MaxValue removes the range limit.
    /// </summary>
    public bool CanShootPositionWithoutCover(TacticsUnit shooter, int x, int y, bool unlimitedOpponentRange)
    {
        this.unitTempCover.UpdateForPosition(x, y, shooter.transform.forward, shooter is Cop, false);

        int shooterCoverEdge;
        int targetCoverEdge = -1;
        int maxRange = unlimitedOpponentRange ? int.MaxValue : Mathf.Max(shooter.CurrentShotRange, shooter.CurrentShotRange);
        bool canShoot = this.DoTargeting(shooter.GridX, shooter.GridY, x, y, shooter.Cover, this.unitTempCover, out shooterCoverEdge, out targetCoverEdge, maxRange);
        if (canShoot && targetCoverEdge == -1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false when the ray meets full cover anywhere. It is also false when a covered edge
    /// lies on the target cell, or lies on the same line as a covered edge around it, since the
    /// target would then sit behind cover. Edges without cover are ignored.
    /// </summary>
    public bool CanSeePositionWithoutCover(int shooterX, int shooterY, int x, int y)
    {
        this.GetCoversAroundCell(x, y);
        this.rayCaster.RayCast(shooterX, shooterY, x, y, this.rayCastEdges, true, true, false, false);
        for (int i = 0; i < this.rayCastEdges.Count; i++)
        {
            int edgeIndex = this.rayCastEdges[i];
            CoverTypes cover = this.Grid.GetCoverOnEdge(edgeIndex);
            if (cover == 0)
            {
                continue;
            }

            if (cover == CoverTypes.Full)
            {
                return false;
            }

            if (this.Grid.IsEdgeAroundCell(edgeIndex, x, y))
            {
                return false;
            }

            if (this.IsEdgesOnTheSameLineOfAnyCoverAroundCell(this.edgesAroundCell, edgeIndex))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Collects those of the cell's four sides that carry cover: the S and W edges of (x, y), the S
    /// edge of (x, y+1) and the W edge of (x+1, y).
    /// </summary>
    private void GetCoversAroundCell(int x, int y)
    {
        this.edgesAroundCell.Clear();

        int up = this.Grid.GetEdgeIndex(x, y, EdgeDirection.S);
        if (this.Grid.GetCoverOnEdge(up) != CoverTypes.None)
        {
            this.edgesAroundCell.Add(up);
        }

        int left = this.Grid.GetEdgeIndex(x, y, EdgeDirection.W);
        if (this.Grid.GetCoverOnEdge(left) != CoverTypes.None)
        {
            this.edgesAroundCell.Add(left);
        }

        int bellow = this.Grid.GetEdgeIndex(x, y + 1, EdgeDirection.S);
        if (this.Grid.GetCoverOnEdge(bellow) != CoverTypes.None)
        {
            this.edgesAroundCell.Add(bellow);
        }

        int right = this.Grid.GetEdgeIndex(x + 1, y, EdgeDirection.W);
        if (this.Grid.GetCoverOnEdge(right) != CoverTypes.None)
        {
            this.edgesAroundCell.Add(right);
        }
    }

    /// <summary>
    /// True when the edge shares a line with any listed edge, as judged by
    /// EdgePosition.AreOnTheSameLine.
    /// </summary>
    private bool IsEdgesOnTheSameLineOfAnyCoverAroundCell(List<int> edgesAroundCell, int edgeIndex)
    {
        EdgePosition position = this.Grid.GetEdgeByIndex(edgeIndex);
        for (int i = 0; i < edgesAroundCell.Count; i++)
        {
            EdgePosition otherEdge = this.Grid.GetEdgeByIndex(edgesAroundCell[i]);
            if (EdgePosition.AreOnTheSameLine(position, otherEdge))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The shooter is placed at (x, y) with temporary cover while the target keeps its real cell
    /// and cover. This returns the plain DoTargeting result, so a target in half cover still counts
    /// as shootable.
    /// </summary>
    public bool CanShootUnitFromPosition(TacticsUnit shooter, TacticsUnit target, int x, int y)
    {
        this.unitTempCover.UpdateForPosition(x, y, shooter.transform.forward, shooter is Cop, false);

        int shooterCoverEdge;
        int targetCoverEdge = -1;
        return DoTargeting(x, y, target.GridX, target.GridY, this.unitTempCover, target.Cover, out shooterCoverEdge, out targetCoverEdge, shooter.CurrentShotRange);
    }

    /// <summary>
    /// Euclidean distance in cells: (0,0) to (3,4) is 5 and a diagonal step is about 1.41. Every
    /// range test in this class compares against it.
    /// </summary>
    private static float DistanceInCells(int x1, int y1, int x2, int y2)
    {
        return Vector2.Distance(new Vector2(x1, y1), new Vector2(x2, y2));
    }

    public bool CanShoot(TacticsUnit shooter, TacticsUnit target, int range)
    {
        int shooterX, shooterY, shooterCoverEdge, targetX, targetY, targetCoverEdge;
        return this.CanShoot(shooter, target, out shooterX, out shooterY, out shooterCoverEdge, out targetX, out targetY, out targetCoverEdge, range);
    }

    /// <summary>
    /// A first unlimited-range DoTargeting only finds the shooter's cover edge on this line. With
    /// no cover edge the shot is tried from the shooter's cell. Otherwise the shooter's cell is
    /// tried first and then up to two cover openings. Whenever this returns false, every out value
    /// is -1.
    /// </summary>
    public bool CanShoot(
        TacticsUnit shooter,
        TacticsUnit target,
        out int shooterX, out int shooterY, out int shooterCoverEdge,
        out int targetX, out int targetY, out int targetCoverEdge,
        int range)
    {
        this.DoTargeting(shooter.GridX, shooter.GridY, target.GridX, target.GridY, shooter.Cover, target.Cover, out shooterCoverEdge, out targetCoverEdge, int.MaxValue);

        // the shooter has no cover, so can shoot from its current position
        if (shooterCoverEdge == -1)
        {
            shooterX = shooter.GridX;
            shooterY = shooter.GridY;
            return this.CanGetShotAt(shooter, target, shooterX, shooterY, out targetX, out targetY, out shooterCoverEdge, out targetCoverEdge, range);
        }

        // shoot directly from cover
        int directShooterCoverEdge, directTargetCoverEdge;
        if (this.CanGetShotAt(shooter, target, shooter.GridX, shooter.GridY, out targetX, out targetY, out directShooterCoverEdge, out directTargetCoverEdge, range))
        {
            shooterCoverEdge = directShooterCoverEdge;
            targetCoverEdge = directTargetCoverEdge;
            shooterX = shooter.GridX;
            shooterY = shooter.GridY;
            return true;
        }

        // test shooting from cover openings
        shooter.Cover.GetOpeningShooting(shooterCoverEdge, this.shootingOpenings);
        if (this.shootingOpenings.Count == 0)
        {
            shooterX = shooterY = targetX = targetY = shooterCoverEdge = targetCoverEdge = -1;
            return false;
        }

        if (this.shootingOpenings.Count == 1)
        {
            CoverOpening shootingOpening = this.shootingOpenings[0];
            // On this path shooterCoverEdge keeps the value from the first unlimited-range
            // targeting; the opening's own value is dropped.
            if (this.CanGetShotAt(shooter, target, shootingOpening.X, shootingOpening.Y, out targetX, out targetY, out directShooterCoverEdge, out targetCoverEdge, range))
            {
                shooterX = shootingOpening.X;
                shooterY = shootingOpening.Y;
                return true;
            }

            shooterX = shooterY = targetX = targetY = shooterCoverEdge = targetCoverEdge = -1;
            return false;
        }

        // can fit two cells
        CoverOpening shootingOpening1 = this.shootingOpenings[0];
        CoverOpening shootingOpening2 = this.shootingOpenings[1];
        int targetX1, targetY1, covEdge11, covEdge12;
        int targetX2, targetY2, covEdge21, covEdge22;
        bool canGetShotAt1 = this.CanGetShotAt(shooter, target, shootingOpening1.X, shootingOpening1.Y, out targetX1, out targetY1, out covEdge11, out covEdge12, range);
        bool canGetShotAt2 = this.CanGetShotAt(shooter, target, shootingOpening2.X, shootingOpening2.Y, out targetX2, out targetY2, out covEdge21, out covEdge22, range);

        if (!canGetShotAt1 && !canGetShotAt2)
        {
            shooterX = shooterY = targetX = targetY = shooterCoverEdge = targetCoverEdge = -1;
            return false;
        }
        if (canGetShotAt1 && !canGetShotAt2)
        {
            shooterX = shootingOpening1.X;
            shooterY = shootingOpening1.Y;
            targetX = targetX1;
            targetY = targetY1;
            targetCoverEdge = covEdge12;
            return true;
        }
        if (!canGetShotAt1 && canGetShotAt2)
        {
            shooterX = shootingOpening2.X;
            shooterY = shootingOpening2.Y;
            targetX = targetX2;
            targetY = targetY2;
            targetCoverEdge = covEdge22;
            return true;
        }

        // can shoot from two positions, so use the closest one
        if (shootingOpening1.DistanceToUnit(targetX1, targetY1) < shootingOpening2.DistanceToUnit(targetX2, targetY2))
        {
            shooterX = shootingOpening1.X;
            shooterY = shootingOpening1.Y;
            targetX = targetX1;
            targetY = targetY1;
            targetCoverEdge = covEdge12;
        }
        else
        {
            shooterX = shootingOpening2.X;
            shooterY = shootingOpening2.Y;
            targetX = targetX2;
            targetY = targetY2;
            targetCoverEdge = covEdge22;
        }

        return true;
    }

    /// <summary>
    /// Finds where the target can be hit from a fixed shooter cell. It first tries the target's
    /// cell. If a cover edge of the target is crossed, it tries the target's one or two cover
    /// openings, choosing the one nearer the shooter when both work. On failure targetX and targetY
    /// stay -1.
    /// </summary>
    private bool CanGetShotAt(
        TacticsUnit shooter, TacticsUnit target, int shooterX, int shooterY,
        out int targetX, out int targetY,
        out int shooterCoverEdge, out int targetCoverEdge,
        int range)
    {
        targetX = targetY = -1;

        // tries direct target
        bool canHit = this.DoTargeting(shooterX, shooterY, target.GridX, target.GridY, shooter.Cover, target.Cover, out shooterCoverEdge, out targetCoverEdge, range);
        if (targetCoverEdge == -1)
        {
            if (canHit)
            {
                targetX = target.GridX;
                targetY = target.GridY;
            }

            return canHit;
        }
        int directTargetCoverEdge, directShooterCoverEdge;
        if (this.DoTargeting(shooterX, shooterY, target.GridX, target.GridY, shooter.Cover, target.Cover, out directShooterCoverEdge, out directTargetCoverEdge, range))
        {
            shooterCoverEdge = directShooterCoverEdge;
            targetCoverEdge = directTargetCoverEdge;
            targetX = target.GridX;
            targetY = target.GridY;
            return true;
        }

        // tries shooting from covers
        target.Cover.GetOpeningGettingShot(targetCoverEdge, this.shootingOpenings);
        if (this.shootingOpenings.Count == 0)
        {
            return false;
        }

        if (this.shootingOpenings.Count == 1)
        {
            bool canHit1 = this.DoTargeting(shooterX, shooterY, this.shootingOpenings[0].X, this.shootingOpenings[0].Y, shooter.Cover, target.Cover, out directShooterCoverEdge, out directTargetCoverEdge, range);
            // On success targetCoverEdge keeps the edge found by the direct attempt, not the one
            // found from the opening.
            if (canHit1)
            {
                shooterCoverEdge = directShooterCoverEdge;
                targetX = this.shootingOpenings[0].X;
                targetY = this.shootingOpenings[0].Y;
            }
            return canHit1;
        }

        int coverEdge11, coverEdge12, coverEdge21, coverEdge22;
        bool canHit1a = this.DoTargeting(shooterX, shooterY, this.shootingOpenings[0].X, this.shootingOpenings[0].Y, shooter.Cover, target.Cover, out coverEdge11, out coverEdge12, range);
        bool canHit2 = this.DoTargeting(shooterX, shooterY, this.shootingOpenings[1].X, this.shootingOpenings[1].Y, shooter.Cover, target.Cover, out coverEdge21, out coverEdge22, range);
        if (!canHit1a && !canHit2)
        {
            return false;
        }

        if (canHit1a && !canHit2)
        {
            shooterCoverEdge = coverEdge11;
            targetX = this.shootingOpenings[0].X;
            targetY = this.shootingOpenings[0].Y;
            return true;
        }
        if (!canHit1a && canHit2)
        {
            shooterCoverEdge = coverEdge21;
            targetX = this.shootingOpenings[1].X;
            targetY = this.shootingOpenings[1].Y;
            return true;
        }

        if (this.shootingOpenings[0].DistanceToUnit(shooterX, shooterY) < this.shootingOpenings[1].DistanceToUnit(shooterX, shooterY))
        {
            shooterCoverEdge = coverEdge11;
            targetX = this.shootingOpenings[0].X;
            targetY = this.shootingOpenings[0].Y;
        }
        else
        {
            shooterCoverEdge = coverEdge21;
            targetX = this.shootingOpenings[1].X;
            targetY = this.shootingOpenings[1].Y;
        }

        return true;
    }

    /// <summary>
    /// The range test comes first, and both out edges are reset to -1 before it, so an out-of-range
    /// shot reports no cover. Only full cover and window fences block. Half cover never blocks but
    /// is recorded as the shooter's or target's cover edge. A later crossed edge overwrites an
    /// earlier match.
    /// </summary>
    private bool DoTargeting(
        int shooterX, int shooterY, int targetX, int targetY,
        UnitCover shooterCover, UnitCover targetCover,
        out int shooterCoverEdge, out int targetCoverEdge, int range)
    {
        shooterCoverEdge = -1;
        targetCoverEdge = -1;

        if (DistanceInCells(shooterX, shooterY, targetX, targetY) > range)
        {
            return false;
        }

        this.shootingBlockages.Clear();
        this.rayCaster.RayCast(shooterX, shooterY, targetX, targetY, this.rayCastEdges, true, true, true, false);
        for (int i = 0; i < this.rayCastEdges.Count; i++)
        {
            int edgeIndex = this.rayCastEdges[i];
            CoverTypes cover = this.Grid.GetCoverOnEdge(edgeIndex);
            switch (cover)
            {
                case CoverTypes.None:
                    if (this.Grid.Edges[edgeIndex] == EdgeTypes.WindowFence)
                    {
                        // Window fences count as no cover but still stop a shot.
                        this.shootingBlockages.Add(edgeIndex);
                    }
                    break;

                case CoverTypes.Full:
                    // Full cover is recorded as the shooter's or target's cover edge and also
                    // blocks. Callers that find a cover edge can then retry from that cover's
                    // openings.
                    int shootingCoverEdge = shooterCover.GetCoverEdgeIndex(edgeIndex);
                    if (shootingCoverEdge != -1)
                    {
                        shooterCoverEdge = shootingCoverEdge;
                    }

                    int targetingCoverEdge = targetCover.GetCoverEdgeIndex(edgeIndex);
                    if (targetingCoverEdge != -1)
                    {
                        targetCoverEdge = targetingCoverEdge;
                    }

                    this.shootingBlockages.Add(edgeIndex);
                    break;

                case CoverTypes.Half:
                    int shootingCoverEdge2 = shooterCover.GetCoverEdgeIndex(edgeIndex);
                    if (shootingCoverEdge2 != -1)
                    {
                        shooterCoverEdge = shootingCoverEdge2;
                    }

                    int targetingCoverEdge2 = targetCover.GetCoverEdgeIndex(edgeIndex);
                    if (targetingCoverEdge2 != -1)
                    {
                        targetCoverEdge = targetingCoverEdge2;
                    }
                    break;

                default:
                    throw new Exception("Invalid cover type: " + cover);
            }
        }

        // True only when nothing blocked. For example, a ray crossing only a half-cover edge of
        // the target returns true with targetCoverEdge set.
        return this.shootingBlockages.Count == 0;
    }

    /// <summary>
    /// Prefers a target the shooter can hit without moving, and then the destination is its own
    /// cell. Otherwise it picks a move destination toward the nearest reachable opponent.
    /// </summary>
    public TacticsUnit GetBestTargetToShoot(TacticsUnit shooter, bool ignoreUnconcious, out int destX, out int destY)
    {
        // test shooting from open position
        TacticsUnit closest = this.GetBestTargetWithoutMoving(shooter, ignoreUnconcious);
        if (closest != null)
        {
            destX = shooter.GridX;
            destY = shooter.GridY;
            return closest;
        }

        return this.GetBestTargetInMovingRange(shooter, ignoreUnconcious, out destX, out destY);
    }

    /// <summary>
    /// Opponents farther than the best so far are skipped before the more costly CanShoot. An equal
    /// distance is still tested and replaces the earlier pick. The best distance moves only on a
    /// successful shot.
    /// </summary>
    public TacticsUnit GetBestTargetWithoutMoving(TacticsUnit shooter, bool ignoreUnconcious)
    {
        TacticsUnit closest = null;
        float closestDistance = float.MaxValue;
        List<TacticsUnit> opponents = shooter is Cop ? this.Enemies : this.Cops;
        for (int i = 0; i < opponents.Count; i++)
        {
            TacticsUnit opponent = opponents[i];
            if (opponent.IsDead || opponent.IsInSafeZone)
            {
                continue;
            }
            if (!opponent.IsConscious && ignoreUnconcious)
            {
                continue;
            }

            float distance = Vector2.Distance(shooter.GridWorldPosition2D, opponent.GridWorldPosition2D);
            if (distance > closestDistance)
            {
                continue;
            }

            if (this.CanShoot(shooter, opponent, shooter.CurrentShotRange))
            {
                closest = opponent;
                closestDistance = distance;
            }
        }

        return closest;
    }

    /// <summary>
    /// Picks the nearest opponent by straight distance that a path search can reach at all. It then
    /// walks a path limited to one turn's movement and returns the first stoppable cell with a
    /// clear shot. Failing that, it returns the last stoppable cell on the path. Null with the
    /// shooter's own cell is returned when nothing fits.
    /// </summary>
    public TacticsUnit GetBestTargetInMovingRange(TacticsUnit shooter, bool ignoreUnconcious, out int destX, out int destY)
    {
        TacticsUnit closestOpponent = null;
        float closestOpponentDistance = float.MaxValue;
        List<TacticsUnit> opponents = shooter is Cop ? this.Enemies : this.Cops;
        for (int i = 0; i < opponents.Count; i++)
        {
            TacticsUnit opponent = opponents[i];
            if (opponent.IsDead || opponent.IsInSafeZone)
            {
                continue;
            }
            if (!opponent.IsConscious && ignoreUnconcious)
            {
                continue;
            }

            float euclidianDistance = Vector2.Distance(shooter.GridWorldPosition2D, opponent.GridWorldPosition2D);
            if (euclidianDistance > closestOpponentDistance)
            {
                continue;
            }

            // check if opponent is reachable by moving
            float pathDistance = this.PathFinder.Search(shooter.GridX, shooter.GridY, opponent.GridX, opponent.GridY, int.MaxValue, true, this.path);
            // A search result of 0 is read as unreachable, so that opponent is skipped.
            if (pathDistance == 0)
            {
                continue;
            }

            closestOpponent = opponent;
            closestOpponentDistance = euclidianDistance;
        }

        if (closestOpponent != null)
        {
            int shootingRange = shooter.CurrentShotRange;
            this.PathFinder.SearchLimitedPath(shooter.GridX, shooter.GridY, closestOpponent.GridX, closestOpponent.GridY, shooter.MaxMoveDistance * shooter.ActionPoints, this.path);
            // Starts at index 1, so the first path entry is never chosen as a shooting spot here,
            // though the fallback below may pick it.
            for (int i = 1; i < this.path.Count; i++)
            {
                CellData cell = this.path[i];
                if (!this.CanUnitStopOnCell(cell.PositionX, cell.PositionY))
                {
                    continue;
                }

                // Cover at each candidate cell is built facing Vector3.right rather than the
                // shooter's facing.
                this.unitTempCover.UpdateForPosition(cell.PositionX, cell.PositionY, Vector3.right, shooter is Cop, false);
                int shooterCoverEdge;
                int targetCoverEdge;
                bool canShoot = this.DoTargeting(cell.PositionX, cell.PositionY, closestOpponent.GridX, closestOpponent.GridY, this.unitTempCover, closestOpponent.Cover, out shooterCoverEdge, out targetCoverEdge, shootingRange);
                if (canShoot)
                {
                    destX = cell.PositionX;
                    destY = cell.PositionY;
                    return closestOpponent;
                }
            }

            if (this.path.Count > 0)
            {
                // Walks the path backward, so the farthest cell the shooter may stop on is chosen.
                for (int i = this.path.Count - 1; i >= 0; i--)
                {
                    if (this.CanUnitStopOnCell(this.path[i].PositionX, this.path[i].PositionY))
                    {
                        destX = this.path[i].PositionX;
                        destY = this.path[i].PositionY;
                        return closestOpponent;
                    }
                }
            }

            // no path found (should not happen)
            destX = shooter.GridX;
            destY = shooter.GridY;
            return null;
        }

        // no units to shoot (should not happen)
        destX = shooter.GridX;
        destY = shooter.GridY;
        return null;
    }

    public bool CanThrowTo(TacticsUnit unit, int targetX, int targetY, int minRange, int maxRange)
    {
        int unitX, unitY, coverEdge;
        return this.CanThrowTo(unit, targetX, targetY, minRange, maxRange, out unitX, out unitY, out coverEdge);
    }

    /// <summary>
    /// The target must be on the grid, at least minRange away and not a cell blocked by something
    /// other than a unit. minRange is a strict lower bound: with minRange 2 a diagonal neighbor at
    /// 1.41 is refused. maxRange is checked only later. On success the out cell is where the throw
    /// starts.
    /// </summary>
    public bool CanThrowTo(TacticsUnit unit, int targetX, int targetY, int minRange, int maxRange, out int shooterX, out int shooterY, out int coverEdge)
    {
        shooterX = -1;
        shooterY = -1;
        coverEdge = -1;

        // check if the cells are out of bounds
        if (targetX < 0 || targetX >= this.Grid.gridSizeX || targetY < 0 || targetY >= this.Grid.gridSizeY)
        {
            return false;
        }

        // check if target is too close
        if (DistanceInCells(unit.GridX, unit.GridY, targetX, targetY) < minRange)
        {
            return false;
        }

        // can't throw onto cells blocked by walls or objects (other than unit)
        bool targetIsBlocked = !this.Grid.GetCellBy2DCoords(targetX, targetY).IsPassable;
        if (targetIsBlocked && this.GetObjectInCell(targetX, targetY) as TacticsUnit == null)
        {
            return false;
        }

        // Make a line of cells to test if there is a wall along the way
        this.CheckThrowing(unit.GridX, unit.GridY, targetX, targetY, unit.Cover, out coverEdge);

        // can throw directly from unit
        if (coverEdge == -1)
        {
            if (this.shootingBlockages.Count == 0 && DistanceInCells(unit.GridX, unit.GridY, targetX, targetY) <= maxRange)
            {
                shooterX = unit.GridX;
                shooterY = unit.GridY;
                return true;
            }

            return false;
        }

        // can throw from unit position
        if (this.CanThrowTo(unit.GridX, unit.GridY, targetX, targetY, maxRange))
        {
            shooterX = unit.GridX;
            shooterY = unit.GridY;
            return true;
        }

        // test thowing from shooting openings
        unit.Cover.GetOpeningShooting(coverEdge, this.shootingOpenings);
        for (int i = 0; i < this.shootingOpenings.Count; i++)
        {
            CoverOpening shootingOpening = this.shootingOpenings[i];
            if (this.CanThrowTo(shootingOpening.X, shootingOpening.Y, targetX, targetY, maxRange))
            {
                shooterX = shootingOpening.X;
                shooterY = shootingOpening.Y;
                return true;
            }
        }

        // Reset because CheckThrowing had set it; failure reports no cover edge.
        coverEdge = -1;
        return false;
    }

    /// <summary>
    /// Differs from DoTargeting: there is no range test, and high fences and window fences block.
    /// Full cover block only when it is not the unit's own cover, which is recorded instead. Half
    /// cover is recorded if it is the unit's, and blocks only as a closed window.
    /// </summary>
    private void CheckThrowing(int unitX, int unitY, int targetX, int targetY, UnitCover unitCover, out int coverEdge)
    {
        coverEdge = -1;
        this.shootingBlockages.Clear();
        this.rayCaster.RayCast(unitX, unitY, targetX, targetY, this.rayCastEdges, true, true, true, false);
        for (int i = 0; i < this.rayCastEdges.Count; i++)
        {
            int edgeIndex = this.rayCastEdges[i];
            CoverTypes cover = this.Grid.GetCoverOnEdge(edgeIndex);
            EdgeTypes edge = this.Grid.Edges[edgeIndex];
            switch (cover)
            {
                case CoverTypes.None:
                    if (edge == EdgeTypes.HighFence || edge == EdgeTypes.WindowFence)
                    {
                        this.shootingBlockages.Add(edgeIndex);
                    }
                    break;

                case CoverTypes.Full:
                    int shootingCoverEdge = unitCover.GetCoverEdgeIndex(edgeIndex);
                    if (shootingCoverEdge != -1)
                    {
                        coverEdge = shootingCoverEdge;
                    }
                    else
                    {
                        this.shootingBlockages.Add(edgeIndex);
                    }
                    break;

                case CoverTypes.Half:
                    int shootingCoverEdge2 = unitCover.GetCoverEdgeIndex(edgeIndex);
                    if (shootingCoverEdge2 != -1)
                    {
                        coverEdge = shootingCoverEdge2;
                    }

                    if (edge == EdgeTypes.WindowClosed)
                    {
                        this.shootingBlockages.Add(edgeIndex);
                    }
                    break;

                default:
                    throw new Exception("Invalid cover type: " + cover);
            }
        }
    }

    /// <summary>
    /// Strict throw check from a fixed cell with no cover exceptions. Range, high fences, window
    /// fences, any full cover and closed windows all block, while other half cover does not.
    /// </summary>
    private bool CanThrowTo(int shooterX, int shooterY, int targetX, int targetY, int range)
    {
        if (DistanceInCells(shooterX, shooterY, targetX, targetY) > range)
        {
            return false;
        }

        this.rayCaster.RayCast(shooterX, shooterY, targetX, targetY, this.rayCastEdges, true, true, true, false);
        for (int i = 0; i < this.rayCastEdges.Count; i++)
        {
            int edgeIndex = this.rayCastEdges[i];
            CoverTypes cover = this.Grid.GetCoverOnEdge(edgeIndex);
            EdgeTypes edge = this.Grid.Edges[edgeIndex];
            switch (cover)
            {
                case CoverTypes.None:
                    if (edge == EdgeTypes.HighFence || edge == EdgeTypes.WindowFence)
                    {
                        return false;
                    }
                    break;

                case CoverTypes.Full:
                    return false;

                case CoverTypes.Half:
                    // Open windows don't block throwing
                    if (edge == EdgeTypes.WindowClosed)
                    {
                        return false;
                    }
                    break;

                default:
                    throw new Exception("Invalid cover type: " + cover);
            }
        }

        return true;
    }
}
