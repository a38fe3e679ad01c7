/*
 * Keeps a per-cell grid of what the cops can see and a per-room visible flag, and paints both into
 * a fog-of-war texture published to shaders as "_FogOfWar". Initialize must run before any other
 * call to size the arrays and texture. UpdateFogOfWarEverywhere rebuilds everything from all cops,
 * while StartUpdatingForCop and ApplyUpdateForCop split a local recompute around one cop's
 * possibly future position, optionally on a thread-pool thread, with waitEvent making Apply and
 * the next Start wait until that pass has copied its results. Room ids are 1-based with 0 meaning
 * no room, while roomVisibility and RoomBounds are indexed by id minus one.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

// NOTICE: Tracks per unit visibility & handles room fog of war

[ExecuteInEditMode]
public class TacticsFogOfWar : MonoBehaviour
{
    [SerializeField]
    private Color InvisibleAreaColor = Color.black;

    private Battleground battleground;
    private bool updateDisabled;

    /// <summary>
    /// Indexed [x, y] over the whole grid; true when at least one cop can see the cell.
    /// </summary>
    private bool[,] visibilityMap;

    /// <summary>
    /// Indexed by room id minus one; true when some cell of the room is in visibilityMap.
    /// </summary>
    private bool[] roomVisibility;

    // Async related variables
    private List<TacticsObject> emptyObjectList = new List<TacticsObject>();
    /// <summary>
    /// updateX and updateY are the cell the updated cop is evaluated from, which may differ from
    /// where it currently stands.
    /// </summary>
    private int updateX;
    private int updateY;
    private Cop updatingUnit;
    /// <summary>
    /// The cop's view distance plus the extra range given to StartUpdatingForCop.
    /// </summary>
    private int updateRange;
    /// <summary>
    /// Largest range tempVisibilityMap has been sized for; it only ever grows.
    /// </summary>
    private int maxSupportedRange;
    /// <summary>
    /// Square window of side 2 * range + 1 centred on the update position.
    /// </summary>
    private bool[,] tempVisibilityMap;
    /// <summary>
    /// Starts signaled so the first StartUpdatingForCop does not block; it is reset while a
    /// background pass runs and set again once the pass has copied its results.
    /// </summary>
    private ManualResetEvent waitEvent = new ManualResetEvent(true);
    /// <summary>
    /// Reused to evaluate cover at the future position without changing the cop's own Cover.
    /// </summary>
    private UnitCover tempCover;
    /// <summary>
    /// 0 means no room; otherwise that room counts as visible whatever the cops see.
    /// </summary>
    private int sniperVisibleRoom;
    /// <summary>
    /// One pixel per grid cell: white for visible, InvisibleAreaColor for hidden rooms.
    /// </summary>
    private Texture2D fogOfWar;

    public void Initialize(Battle battle, Battleground battleground)
    {
        this.battleground = battleground;
        visibilityMap = new bool[battleground.Grid.gridSizeX, battleground.Grid.gridSizeY];
        // Room ids run from 1 to MaxRoomId, so MaxRoomId slots suffice once id 0 is excluded.
        roomVisibility = new bool[battleground.Grid.MaxRoomId];
        InitializeTexture();
        tempCover = new UnitCover(null, battle);
    }

    public void DisableUpdate()
    {
        // From here on every update method returns early, leaving the map and texture as they are.
        updateDisabled = true;
    }

    public List<TacticsObject> UpdateFogOfWarEverywhere()
    {
        if (updateDisabled)
        {
            // The same shared list instance is returned on every disabled call.
            return emptyObjectList;
        }

        BattleGrid grid = battleground.Grid;
        int gridSizeX = grid.gridSizeX;
        int gridSizeY = grid.gridSizeY;

        // Reset visiblity map
        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeY; y++)
            {
                // Everything starts white; hidden rooms are painted over below, so cells with room
                // id 0 stay white.
                visibilityMap[x, y] = false;
                fogOfWar.SetPixel(x, y, Color.white);
            }
        }

        // Update visibility map for all units
        for (int i = 0; i < battleground.Cops.Count; i++)
        {
            Cop cop = battleground.Cops[i] as Cop;

            // Scans a square of side 2 * ViewDistance + 1 around the cop, clipped to the grid by
            // the two bounds checks.
            for (int x = cop.GridX - cop.ViewDistance; x <= cop.GridX + cop.ViewDistance; x++)
            {
                if (x < 0 || x >= grid.gridSizeX)
                {
                    continue;
                }

                for (int y = cop.GridY - cop.ViewDistance; y <= cop.GridY + cop.ViewDistance; y++)
                {
                    if (y < 0 || y >= grid.gridSizeY)
                    {
                        continue;
                    }

                    // A cell seen by an earlier cop is never overwritten by a later cop's false,
                    // and CopCanSee is not called again for it.
                    if (visibilityMap[x, y]) // Already visible
                    {
                        continue;
                    }

                    visibilityMap[x, y] = battleground.CopCanSee(cop, x, y);
                }
            }
        }

        // Update visibility of all rooms
        for (int roomId = 0; roomId < grid.MaxRoomId; roomId++)
        {
            GridBounds bounds = grid.RoomBounds[roomId];
            // The loop index is 0-based but grid room ids are 1-based, hence the + 1.
            roomVisibility[roomId] = CheckRoomVisibility(roomId + 1, bounds);
            // IsRoomVisible also honours sniperVisibleRoom, so that room stays white even if no
            // cop sees it.
            if (!IsRoomVisible(roomId + 1))
            {
                FillRoom(roomId + 1, bounds, InvisibleAreaColor);
            }
        }

        fogOfWar.Apply();
        return battleground.UpdateObjectVisibility(null);
    }

    public void StartUpdatingForCop(Cop cop, int futureX, int futureY, int additionalRange, bool async)
    {
        if (updateDisabled)
        {
            return;
        }

        // Blocks until any earlier background pass has copied its results, so the shared update
        // fields are not replaced mid-pass.
        waitEvent.WaitOne();
        updatingUnit = cop;
        updateX = futureX;
        updateY = futureY;
        // For example ViewDistance 5 with additionalRange 2 gives 7, a 15 by 15 temporary window.
        updateRange = cop.ViewDistance + additionalRange;

        if (async)
        {
            // Cleared before queueing so ApplyUpdateForCop waits until the worker calls Set at its
            // end; on the synchronous path the event simply stays signalled.
            waitEvent.Reset();
            ThreadPool.QueueUserWorkItem(UpdateVisiblityMap);
        }
        else
        {
            UpdateVisiblityMap(null);
        }
    }

    public List<TacticsObject> ApplyUpdateForCop()
    {
        if (updateDisabled)
        {
            return emptyObjectList;
        }

        waitEvent.WaitOne();

        // The cop's current GridX and GridY are used below for the room range test, not updateX
        // and updateY.
        Cop cop = updatingUnit;
        updatingUnit = null;
        BattleGrid grid = battleground.Grid;

        bool changed = false;
        for (int roomId = 0; roomId < grid.MaxRoomId; roomId++)
        {
            GridBounds bounds = grid.RoomBounds[roomId];
            // Only rooms passing the IsInside test against updateRange are rechecked; all other
            // rooms keep their flag and colour.
            if (bounds.IsInside(cop.GridX, cop.GridY, updateRange))
            {
                bool visibility = CheckRoomVisibility(roomId + 1, bounds);
                // Repaints only on a change, and changed gates Apply so the texture is not
                // uploaded when nothing moved.
                if (roomVisibility[roomId] != visibility)
                {
                    roomVisibility[roomId] = visibility;
                    // IsRoomVisible is used instead of visibility so the sniper room is not
                    // darkened.
                    FillRoom(roomId + 1, bounds, IsRoomVisible(roomId + 1) ? Color.white : InvisibleAreaColor);
                    changed = true;
                }
            }
        }

        if (changed)
        {
            fogOfWar.Apply();
        }

        return battleground.UpdateObjectVisibility(cop);
    }

    /// <summary>
    /// Synchronous shortcut that evaluates the cop from its current cell.
    /// </summary>
    public List<TacticsObject> UpdateForCop(Cop cop, int additionalRange = 0)
    {
        // Start and apply immediately instead
        StartUpdatingForCop(cop, cop.GridX, cop.GridY, additionalRange, false);
        return ApplyUpdateForCop();
    }

    /// <summary>
    /// Runs on a thread-pool thread or the caller's thread and writes only the window around the
    /// update position into visibilityMap. Temp indices are grid coordinates shifted by range minus
    /// centre: with updateX 10 and range 3, offsetTempX is -7, so grid x 7 maps to 0 and x 13 to 6.
    /// </summary>
    private void UpdateVisiblityMap(object obj)
    {
        // First time initialize or new max range
        if (maxSupportedRange < updateRange)
        {
            // A smaller later range still fits, since its indices run from 0 to 2 * range within
            // the larger array.
            int size = (updateRange * 2) + 1;
            tempVisibilityMap = new bool[size, size];
            maxSupportedRange = updateRange;
        }

        BattleGrid grid = battleground.Grid;
        // Clamping to the grid keeps both the grid and temp indices in range near the edges.
        int minX = Mathf.Clamp(updateX - updateRange, 0, grid.gridSizeX - 1);
        int maxX = Mathf.Clamp(updateX + updateRange, 0, grid.gridSizeX - 1);
        int minY = Mathf.Clamp(updateY - updateRange, 0, grid.gridSizeY - 1);
        int maxY = Mathf.Clamp(updateY + updateRange, 0, grid.gridSizeY - 1);

        int offsetTempX = -updateX + updateRange;
        int offsetTempY = -updateY + updateRange;

        // The first conscious cop writes every window cell, wiping values left from earlier
        // passes; later cops skip cells already true, so the result is the OR over all conscious
        // cops.
        bool signal = false;
        for (int i = 0; i < battleground.Cops.Count; i++)
        {
            TacticsUnit cop = battleground.Cops[i];
            if (!cop.IsConscious)
            {
                continue;
            }

            int posX;
            int posY;
            UnitCover cover;
            // The cop being updated is judged from its future cell with cover recomputed there;
            // every other cop uses its current cell and its own Cover.
            if (cop == updatingUnit)
            {
                posX = updateX;
                posY = updateY;
                tempCover.UpdateForPosition(posX, posY, Vector3.forward, true, false);
                cover = tempCover;
            }
            else
            {
                posX = cop.GridX;
                posY = cop.GridY;
                cover = cop.Cover;
            }
            int viewDistance = cop.ViewDistance;

            for (int x = minX; x <= maxX; x++)
            {
                int posTempX = x + offsetTempX;

                for (int y = minY; y <= maxY; y++)
                {
                    int posTempY = y + offsetTempY;

                    if (signal && tempVisibilityMap[posTempX, posTempY]) // Already visible
                    {
                        continue;
                    }

                    tempVisibilityMap[posTempX, posTempY] = battleground.CanCopSeeOptimized(cover, posX, posY, x, y, viewDistance);
                }
            }

            signal = true;
        }

        // Copy the temporary map into the visibility map
        for (int x = minX; x <= maxX; x++)
        {
            // Cells outside the window keep whatever visibilityMap held before.
            int posTempX = x + offsetTempX;

            for (int y = minY; y <= maxY; y++)
            {
                int posTempY = y + offsetTempY;

                visibilityMap[x, y] = tempVisibilityMap[posTempX, posTempY];
            }
        }

        // Signal after the results are copied
        waitEvent.Set();
    }

    /// <summary>
    /// A cell no cop sees still counts as visible when its room is visible and that room's light is
    /// on; cells of room 0 never do.
    /// </summary>
    public bool IsCellVisible(int x, int y)
    {
        if (visibilityMap[x, y])
        {
            return true;
        }

        int roomId = battleground.Grid.CellRoomIds[battleground.Grid.GetCellIndex(x, y)];
        return IsRoomVisible(roomId) && battleground.IsLightOn(roomId);
    }

    public bool IsRoomVisible(int roomId)
    {
        // Id 0 marks cells that belong to no room.
        if (roomId == 0)
        {
            return false;
        }

        if (sniperVisibleRoom == roomId)
        {
            return true;
        }

        return roomVisibility[roomId - 1];
    }

    public void BeginRoomHighlight(int roomId)
    {
        GridBounds bounds = battleground.Grid.RoomBounds[roomId - 1];
        // Overwrites the room's pixels with a fixed tint until EndRoomHighlight paints
        // InvisibleAreaColor back.
        FillRoom(roomId, bounds, new Color(0.5f, 0.25f, 0.25f, 1.0f));
        fogOfWar.Apply();
    }

    public void EndRoomHighlight(int roomId)
    {
        GridBounds bounds = battleground.Grid.RoomBounds[roomId - 1];
        FillRoom(roomId, bounds, InvisibleAreaColor);
        fogOfWar.Apply();
    }

    public void SetSniperVisibleRoom(int roomId)
    {
        sniperVisibleRoom = roomId;
        GridBounds bounds = battleground.Grid.RoomBounds[roomId - 1];
        // Paints the room white and refreshes object visibility, since IsRoomVisible now reports
        // this room as visible.
        FillRoom(roomId, bounds, Color.white);
        fogOfWar.Apply();

        battleground.UpdateObjectVisibility(null); // Update object visiblity
    }

    public void ClearSniperVisibleRoom()
    {
        int tempRoomId = sniperVisibleRoom;
        // Cleared first so the check below reflects only what the cops can see.
        sniperVisibleRoom = 0;

        GridBounds bounds = battleground.Grid.RoomBounds[tempRoomId - 1];

        // Refresh only when new room is not visible
        if (!IsRoomVisible(tempRoomId))
        {
            FillRoom(tempRoomId, bounds, InvisibleAreaColor);
        }

        fogOfWar.Apply();

        battleground.UpdateObjectVisibility(null); // Update object visiblity
    }

    private bool IsInsideRoom(int x, int y)
    {
        // Returns false for cells off the grid as well as for cells with room id 0.
        if (x < 0 || x >= battleground.Grid.gridSizeX || y < 0 || y >= battleground.Grid.gridSizeY)
        {
            return false;
        }

        int index = battleground.Grid.GetCellIndex(x, y);
        return battleground.Grid.CellRoomIds[index] != 0;
    }

    private void Awake()
    {
        if (!Application.isPlaying)
        {
            // Outside play mode a plain white texture is bound so materials reading _FogOfWar have
            // a texture to sample.
            Shader.SetGlobalTexture("_FogOfWar", Texture2D.whiteTexture);
            return;
        }
    }

    private void OnDestroy()
    {
        if (fogOfWar != null)
        {
            // Destroys the texture made in InitializeTexture; the reference is then dropped.
            Destroy(fogOfWar);
        }
        fogOfWar = null;
    }

    private void InitializeTexture()
    {
        int width = battleground.Grid.gridSizeX;
        int height = battleground.Grid.gridSizeY;
        // One pixel per cell, no mipmaps; RGB24 stores no alpha.
        fogOfWar = new Texture2D(width, height, TextureFormat.RGB24, false);
        fogOfWar.wrapMode = TextureWrapMode.Clamp;
        fogOfWar.filterMode = FilterMode.Point;       // Pixelated look

        // Initialize fog of war to black
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                fogOfWar.SetPixel(x, y, InvisibleAreaColor);
            }
        }

        // Apply all pixels changes
        fogOfWar.Apply();

        // Set the textures to the shaders
        Shader.SetGlobalTexture("_FogOfWar", fogOfWar);

        // Set the map size for the objects that need it
        Shader.SetGlobalVector("_MapSize", new Vector2(width, height));
        Shader.SetGlobalVector("_MapPadding", new Vector2(0,0));
    }

    /// <summary>
    /// Room bounds can include cells of other rooms, so each visible cell's id is checked; returns
    /// on the first match.
    /// </summary>
    private bool CheckRoomVisibility(int roomId, GridBounds bounds)
    {
        BattleGrid grid = battleground.Grid;
        int[] ids = battleground.Grid.CellRoomIds;
        for (int x = bounds.X1; x <= bounds.X2; x++)
        {
            for (int y = bounds.Y1; y <= bounds.Y2; y++)
            {
                if (visibilityMap[x, y])
                {
                    int index = grid.GetCellIndex(x, y);
                    if (ids[index] == roomId)
                    {
                        return true;
                    }
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Sets pixels only; callers must call Apply to upload the change.
    /// </summary>
    private void FillRoom(int roomId, GridBounds bounds, Color color)
    {
        BattleGrid grid = battleground.Grid;
        int[] ids = battleground.Grid.CellRoomIds;
        for (int x = bounds.X1; x <= bounds.X2; x++)
        {
            for (int y = bounds.Y1; y <= bounds.Y2; y++)
            {
                int index = grid.GetCellIndex(x, y);
                if (ids[index] == roomId)
                {
                    fogOfWar.SetPixel(x, y, color);
                }
            }
        }
    }
}
