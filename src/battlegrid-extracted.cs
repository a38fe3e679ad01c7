/*
 * Holds a serialized rectangular combat grid of cells and the edges between them, and answers
 * movement and lookup questions about it. Cells sit in a flat array indexed by x*gridSizeY+y, and
 * edges in another indexed by y*gridSizeX*2+x*2+direction, with two edge slots per cell. Awake
 * builds a cached neighbour list for each cell by walking every NeighborMask offset. Off-grid or
 * impassable targets are dropped, as are moves whose crossed edges IsEdgeBlokced rejects under the
 * two jump flags. Changes to doors, windows, passability or jump flags reach those lists only
 * after the matching update method rebuilds the affected cells. GridBounds is a small inclusive
 * cell rectangle.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleGrid : MonoBehaviour
{
    /// <summary>
    /// Grid width in cells; with gridSizeY it bounds every coordinate check and fixes both index
    /// layouts.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public int gridSizeX;
    [SerializeField]
    [HideInInspector]
    public int gridSizeY;

    /// <summary>
    /// Flat cell array in x-major order, so cell (x,y) sits at x*gridSizeY+y; GetCellBy2DCoords and
    /// GetCellIndex both rely on this layout.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public CellData[] cells;

    [SerializeField]
    [HideInInspector]
    public int[] CellRoofAreas;

    [SerializeField]
    [HideInInspector]
    public int[] CellRoomIds;
    [SerializeField]
    [HideInInspector]
    public int MaxRoomId;

    [SerializeField]
    [HideInInspector]
    public GridBounds[] RoomBounds;

    /// <summary>
    /// Two slots per cell at y*gridSizeX*2+x*2+(int)direction. The S slot of (x,y) separates it
    /// from (x,y-1) and the W slot separates it from (x-1,y), as UpdateCellRelationsAroundEdge and
    /// GetEdgePosition show; sides on the grid's right and top borders have no slot, since
    /// GetEdgeIndex rejects x &gt;= gridSizeX and y &gt;= gridSizeY.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public EdgeTypes[] Edges;

    [SerializeField]
    [HideInInspector]
    public bool[] EdgesTripwired;

    /// <summary>
    /// Edges whose bordering cells get their neighbour lists rebuilt when UpdateForCharacter
    /// changes canJumpLowCover; HighJumpEdges plays the same role for canJumpOverFences.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public List<int> LowJumpEdges;

    [SerializeField]
    [HideInInspector]
    public List<int> HighJumpEdges;

    [SerializeField]
    [HideInInspector]
    public List<int> EdgesDoorWindow = new List<int>();

    [SerializeField]
    [HideInInspector]
    public List<int> SafeZoneCells;

    [SerializeField]
    [HideInInspector]
    public List<int> EnemyZoneCells;

    /// <summary>
    /// Four-slot scratch buffer that NeighborMask.GetAdjacentEdges fills for one move; every method
    /// here shares it, so such calls must not run concurrently on one grid. NonSerialized keeps
    /// Unity from storing it.
    /// </summary>
    [System.NonSerialized]
    private EdgePosition[] tempEdges = new EdgePosition[4];

    /// <summary>
    /// Read by IsEdgeBlokced; with these defaults the lists built in Awake let characters cross low
    /// cover but not mid fences.
    /// </summary>
    private bool canJumpOverFences = false;
    private bool canJumpLowCover = true;

    /// <summary>
    /// Cached passable neighbours per cell, indexed [x, y]; UpdateCellRelations fills it and
    /// GetNeighbors hands the lists out directly.
    /// </summary>
    [SerializeField]
    private List<CellData>[,] neighbors;

    private void Awake()
    {
        // Must run before GetNeighbors, which reads the array this allocates.
        GenerateCellRelations();
    }

    public List<CellData> GetNeighbors(CellData forThisNode)
    {
        // The cell is resolved by coordinates, so any CellData maps to this grid's slot. The
        // returned list is the cached one, which later updates clear and refill in place, so
        // callers holding it see those changes.
        CellData cell = GetCellBy2DCoords(forThisNode.PositionX, forThisNode.PositionY);
        return neighbors[cell.PositionX, cell.PositionY];
    }

    /// <summary>
    /// True only when (x2,y2) lies within one step, diagonals included, and every edge the
    /// connecting mask reports is None or DoorOpen. Unlike AreConnected it ignores the jump flags,
    /// so low walls or open windows count as blocking. If no mask maps the first cell to the
    /// second, it returns true.
    /// </summary>
    public bool AreClearConnected(int x1, int y1, int x2, int y2)
    {
        if (Mathf.Abs(x1 - x2) > 1 || Mathf.Abs(y1 - y2) > 1)
        {
            return false;
        }

        if (x1 < 0 || y1 < 0 || x2 < 0 || y2 < 0
           || x1 >= gridSizeX || x2 >= gridSizeX
           || y1 >= gridSizeY || y2 >= gridSizeY)
        {
            return false;
        }

        NeighborMask mask;
        // Masks are scanned for the one whose offset turns (x1,y1) into (x2,y2); null slots in the
        // table are skipped.
        NeighborMask[,] maskArr = NeighborsCellsMask.Mask;
        int maskX = maskArr.GetLength(0), maskY = maskArr.GetLength(1);
        for (int x = 0; x < maskX; x++)
        {
            for (int y = 0; y < maskY; y++)
            {
                mask = maskArr[x, y];
                if (mask == null)
                {
                    continue;
                }

                int dirX, dirY;
                mask.GetNeighborCellPosition(x1, y1, out dirX, out dirY);
                if (dirX == x2 && dirY == y2)
                {
                    int edgesCount = mask.GetAdjacentEdges(x1, y1, tempEdges);
                    for (int i = 0; i < edgesCount; i++)
                    {
                        int edgeIndx = GetEdgeIndex(tempEdges[i]);
                        EdgeTypes edge = Edges[edgeIndx];
                        if (edge != EdgeTypes.None && edge != EdgeTypes.DoorOpen)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Uses the same search as AreClearConnected but judges each edge with IsEdgeBlokced, so the
    /// result depends on the current jump flags and on whether the move is diagonal.
    /// </summary>
    public bool AreConnected(int x1, int y1, int x2, int y2)
    {
        if (Mathf.Abs(x1 - x2) > 1 || Mathf.Abs(y1 - y2) > 1)
        {
            return false;
        }

        if (x1 < 0 || y1 < 0 || x2 < 0 || y2 < 0
            || x1 >= gridSizeX || x2 >= gridSizeX
            || y1 >= gridSizeY || y2 >= gridSizeY)
        {
            return false;
        }

        NeighborMask mask;
        NeighborMask[,] maskArr = NeighborsCellsMask.Mask;
        int maskX = maskArr.GetLength(0), maskY = maskArr.GetLength(1);
        for (int x = 0; x < maskX; x++)
        {
            for (int y = 0; y < maskY; y++)
            {
                mask = maskArr[x, y];
                if (mask == null)
                {
                    continue;
                }

                int dirX, dirY;
                mask.GetNeighborCellPosition(x1, y1, out dirX, out dirY);
                if (dirX == x2 && dirY == y2)
                {
                    int edgesCount = mask.GetAdjacentEdges(x1, y1, tempEdges);
                    for (int i = 0; i < edgesCount; i++)
                    {
                        // More than one adjacent edge marks a diagonal move, which IsEdgeBlokced
                        // treats more strictly: a LowFence blocks diagonally even when
                        // canJumpLowCover lets it pass straight across.
                        if (IsEdgeBlokced(tempEdges[i], edgesCount > 1))
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns virtual edge index between two cells.
    /// Important: This finction can retun wall edges even if there isn't real weall between theese cells.
    /// </summary>
    /// <param name="x1">Horizontal coordinate of the first cell.</param>
    /// <param name="y1">Vertical coordinate of the first cell.</param>
    /// <param name="x2">Horizontal coordinate of the second cell.</param>
    /// <param name="y2">Vertical coordinate of the second cell.</param>
    /// <returns>Edge ID between cells. Returns value below 0 if there isn't edge between theese cells.</returns>
    public int GetEdgeIndexBetweenCells(int x1, int y1, int x2, int y2)
    {
        // Only orthogonal neighbours qualify: (2,3)-(3,3) gives 1, while the diagonal (2,3)-(3,4)
        // gives 2 and returns -1.
        if (Mathf.Abs(x1 - x2) + Mathf.Abs(y1 - y2) != 1)
        {
            return -1;
        }

        if (x1 < 0 || y1 < 0 || x1 >= gridSizeX || y1 >= gridSizeY
            || x2 < 0 || y2 < 0 || x2 >= gridSizeX || y2 >= gridSizeY)
        {
            return -1;
        }

        NeighborMask mask;
        NeighborMask[,] maskArr = NeighborsCellsMask.Mask;
        int maskX = maskArr.GetLength(0), maskY = maskArr.GetLength(1);
        for (int x = 0; x < maskX; x++)
        {
            for (int y = 0; y < maskY; y++)
            {
                mask = maskArr[x, y];
                if (mask == null)
                {
                    continue;
                }

                int dirX, dirY;
                mask.GetNeighborCellPosition(x1, y1, out dirX, out dirY);
                if (dirX == x2 && dirY == y2)
                {
                    int edgesCount = mask.GetAdjacentEdges(x1, y1, tempEdges);
                    // Only the first reported edge is used; GetEdgeIndex gives -1 when that edge's
                    // stored coordinates lie outside the grid.
                    return GetEdgeIndex(tempEdges[0]);
                }
            }
        }

        return -1;
    }

    public EdgeTypes GetEdgeBetweenCells(int x1, int y1, int x2, int y2)
    {
        // A -1 index is returned as None, so callers cannot tell a missing edge from an open one.
        int edgeIndx = GetEdgeIndexBetweenCells(x1, y1, x2, y2);
        if (edgeIndx == -1)
        {
            return EdgeTypes.None;
        }

        return Edges[edgeIndx];
    }

    public CoverTypes GetCoverOnEdge(int edgeIndex)
    {
        if (edgeIndex < 0 || edgeIndex >= Edges.Length)
        {
            return CoverTypes.None;
        }

        // The mapping from edge type to cover comes from the GetCover extension method.
        EdgeTypes edgeType = Edges[edgeIndex];
        return edgeType.GetCover();
    }

    /// <summary>
    /// Starts from the mask's Distance and adds one CellData.CellSize for each crossed WindowOpen,
    /// LowFence, MidFence or LowWall edge. A straight step over a low fence therefore costs
    /// Distance + CellSize, and a move crossing two such edges costs Distance + 2*CellSize.
    /// </summary>
    public float Cost(CellData a, CellData b)
    {
        NeighborMask mask = NeighborsCellsMask.GetNeighborMask(a.PositionX, a.PositionY, b.PositionX, b.PositionY);
        float cost = mask.Distance;
        int edgesCount = mask.GetAdjacentEdges(a.PositionX, a.PositionY, tempEdges);
        for (int i = 0; i < edgesCount; i++)
        {
            // Uses the same formula as GetEdgeIndex but skips its bounds check.
            EdgeTypes edge = Edges[tempEdges[i].Y * gridSizeX * 2 + tempEdges[i].X * 2 + (int)tempEdges[i].Direction];
            if (edge == EdgeTypes.WindowOpen || edge == EdgeTypes.LowFence || edge == EdgeTypes.MidFence || edge == EdgeTypes.LowWall)
            {
                cost += CellData.CellSize;
            }
        }
        return cost;
    }

    public int GetCellIndex(int x, int y)
    {
        // x-major: with gridSizeY = 10, cell (2,3) maps to 23.
        return x * gridSizeY + y;
    }

    public CellData GetCellBy2DCoords(int x, int y)
    {
        // Out-of-range coordinates give null rather than an exception; IsCellPassable treats that
        // null as impassable.
        if (x >= 0 && y >= 0 & x < gridSizeX && y < gridSizeY)
        {
            int cellIndex = x * gridSizeY + y;
            return cells[cellIndex];
        }
        else
        {
            return null;
        }
    }

    public CellData GetCellByWorldCoords(Vector3 position)
    {
        // Cell x has its centre at x*CellSize+CellSizeHalf, so subtracting the half and rounding
        // picks the cell whose centre is nearest. World z maps to grid y. Exact half-way values
        // round to the even integer.
        int x = Mathf.RoundToInt((position.x - CellData.CellSizeHalf) / CellData.CellSize);
        int y = Mathf.RoundToInt((position.z - CellData.CellSizeHalf) / CellData.CellSize);
        CellData cell = GetCellBy2DCoords(x, y);
        return cell;
    }

    /// <summary>
    /// This only flips the flag; neighbour lists keep their old view of this cell until
    /// UpdateNeighborsAroundCell rebuilds them.
    /// </summary>
    public void ChangeCellStatus(int x, int y, bool isPassable)
    {
        CellData cell = GetCellBy2DCoords(x, y);
        if (cell != null)
        {
            cell.IsPassable = isPassable;
        }
    }

    public bool IsCellPassable(int x, int y)
    {
        CellData cell = GetCellBy2DCoords(x, y);
        if (cell == null)
        {
            return false;
        }

        return cell.IsPassable;
    }

    public bool IsEdgeAroundCell(int edgeIndex, int cellX, int cellY)
    {
        // Compares coordinates only, not direction: true for edges stored at (cellX,cellY),
        // (cellX,cellY+1) or (cellX+1,cellY).
        EdgePosition edge = GetEdgeByIndex(edgeIndex);
        if (edge.X == cellX)
        {
            if (edge.Y == cellY || edge.Y == cellY + 1)
            {
                return true;
            }
        }
        else if (edge.X == cellX + 1)
        {
            if (edge.Y == cellY)
            {
                return true;
            }
        }

        return false;
    }

    public int ShiftEdgeIndex(int edgeIndex, int addedCellsX, int addedCellsY)
    {
        // Decodes with the current gridSizeX, moves the edge by the given cell counts and
        // re-encodes it, so a shift past the grid returns -1.
        EdgePosition edge = GetEdgeByIndex(edgeIndex);
        edge.X += addedCellsX;
        edge.Y += addedCellsY;
        return GetEdgeIndex(edge);
    }

    public int ShiftCellIndex(int x, int y, int addedCellsX, int addedCellsY)
    {
        // Unlike GetEdgeIndex, this does no bounds check, so an off-grid result still becomes an
        // index.
        return GetCellIndex(x + addedCellsX, y + addedCellsY);
    }

    /// <summary>
    /// Returns direction from the cell to the edge.
    /// </summary>
    public Vector3 GetCellToEdgeDirection(int cellX, int cellY, int edgeIndx)
    {
        // For S edges only Y decides between forward (+z) and back; for W edges only X decides.
        // For cell (4,4), its own S edge (Y=4) gives back and the S edge at Y=5 gives forward.
        EdgePosition edge = GetEdgeByIndex(edgeIndx);
        if (edge.Direction == EdgeDirection.S)
        {
            if (edge.Y > cellY)
            {
                return Vector3.forward;
            }
            else
            {
                return Vector3.back;
            }
        }
        else
        {
            if (edge.X > cellX)
            {
                return Vector3.right;
            }
            else
            {
                return Vector3.left;
            }
        }
    }

    public EdgePosition GetEdgeByWorldCoords(Vector3 position)
    {
        // Finds the cell first, then measures the offset from its centre, and the larger axis
        // picks the side. A positive offset means the east or north side, stored as the W or S
        // edge of the next cell, so x or y is bumped. Ties, the exact centre included, pick S. The
        // result is not checked against grid bounds.
        int x = Mathf.RoundToInt((position.x - CellData.CellSizeHalf) / CellData.CellSize);
        int y = Mathf.RoundToInt((position.z - CellData.CellSizeHalf) / CellData.CellSize);
        float offsetX = position.x - (x * CellData.CellSize + CellData.CellSizeHalf);
        float offsetY = position.z - (y * CellData.CellSize + CellData.CellSizeHalf);
        EdgeDirection dir;
        if (Mathf.Abs(offsetX) > Mathf.Abs(offsetY))
        {
            dir = EdgeDirection.W;
            if (offsetX > 0)
            {
                x++;
            }
        }
        else
        {
            dir = EdgeDirection.S;
            if (offsetY > 0)
            {
                y++;
            }
        }

        return new EdgePosition(x, y, dir);
    }

    public int GetEdgeIndex(int x, int y, EdgeDirection dir)
    {
        if (x < 0 || y < 0 || x >= gridSizeX || y >= gridSizeY)
        {
            return -1;
        }

        // With gridSizeX = 5, (1,2) with direction value 1 gives 2*10+1*2+1 = 23.
        return y * gridSizeX * 2 + x * 2 + (int)dir;
    }

    public int GetEdgeIndex(EdgePosition edgePos)
    {
        return GetEdgeIndex(edgePos.X, edgePos.Y, edgePos.Direction);
    }

    public EdgePosition GetEdgeByIndex(int index)
    {
        // Inverse of GetEdgeIndex: with gridSizeX = 5, index 23 gives direction 1, y = 23/10 = 2
        // and x = (23%10)/2 = 1.
        EdgeDirection dir = (EdgeDirection)(index % 2);
        int y = index / (gridSizeX * 2);
        int x = index % (gridSizeX * 2) / 2;
        return new EdgePosition(x, y, dir);
    }

    public Vector2 GetEdgePosition(int edgeIndex)
    {
        // The result is in cell units, with cell (x,y) at (x,y): an S edge sits half a cell below
        // and a W edge half a cell to the left.
        EdgePosition edge = GetEdgeByIndex(edgeIndex);
        Vector2 position = new Vector2(edge.X, edge.Y);
        if (edge.Direction == EdgeDirection.S)
        {
            position.y -= 0.5f;
        }
        else
        {
            position.x -= 0.5f;
        }

        return position;
    }

    public int GetClosedWindowDoorEdgeIndexAroundCell(int x, int y)
    {
        // Checks the cell's S, W, east and north sides in that order and returns the first closed
        // door or window. Sides beyond the grid give -1, which IsClosedDoorOrWindow rejects.
        int edgeIndx = GetEdgeIndex(x, y, EdgeDirection.S);
        if (IsClosedDoorOrWindow(edgeIndx))
        {
            return edgeIndx;
        }

        edgeIndx = GetEdgeIndex(x, y, EdgeDirection.W);
        if (IsClosedDoorOrWindow(edgeIndx))
        {
            return edgeIndx;
        }

        edgeIndx = GetEdgeIndex(x + 1, y, EdgeDirection.W);
        if (IsClosedDoorOrWindow(edgeIndx))
        {
            return edgeIndx;
        }

        edgeIndx = GetEdgeIndex(x, y + 1, EdgeDirection.S);
        if (IsClosedDoorOrWindow(edgeIndx))
        {
            return edgeIndx;
        }

        return -1;
    }

    public bool IsClosedDoorOrWindow(int edgeIndex)
    {
        if (edgeIndex < 0 || edgeIndex >= Edges.Length)
        {
            return false;
        }

        EdgeTypes edge = Edges[edgeIndex];
        return edge == EdgeTypes.DoorClosed || edge == EdgeTypes.WindowClosed;
    }

    public void GenerateCellRelations()
    {
        // The array is allocated once and later calls keep its first dimensions, only rebuilding
        // the lists. gridSizeX, gridSizeY and cells must already be loaded.
        if (neighbors == null)
        {
            neighbors = new List<CellData>[gridSizeX, gridSizeY];
        }

        for (int i = 0; i < cells.Length; i++)
        {
            UpdateCellRelations(cells[i]);
        }
    }

    /// <summary>
    /// Rebuilds the centre cell and each existing mask neighbour, since a neighbour's list includes
    /// the centre only while the centre is passable.
    /// </summary>
    public void UpdateNeighborsAroundCell(int x, int y)
    {
        CellData cell = GetCellBy2DCoords(x, y);
        if (cell == null)
        {
            Debug.LogError(string.Format("Can't update neigbor cells because center cell with position ({0},{1}) can not found.", x, y));
            return;
        }

        UpdateCellRelations(cell);
        NeighborMask mask;
        NeighborMask[,] maskArr = NeighborsCellsMask.Mask;
        int maskX = maskArr.GetLength(0), maskY = maskArr.GetLength(1);
        for (int xPos = 0; xPos < maskX; xPos++)
        {
            for (int yPos = 0; yPos < maskY; yPos++)
            {
                mask = maskArr[xPos, yPos];
                if (mask == null)
                {
                    continue;
                }

                int dirX, dirY;
                mask.GetNeighborCellPosition(x, y, out dirX, out dirY);
                CellData neighborCell = GetCellBy2DCoords(dirX, dirY);
                if (neighborCell != null)
                {
                    UpdateCellRelations(neighborCell);
                }
            }
        }
    }

    /// <summary>
    /// The new flags are stored before any rebuild because IsEdgeBlokced reads them. Only the edge
    /// list whose flag actually changed is refreshed, so repeating the same values does no work.
    /// </summary>
    public void UpdateForCharacter(bool canJumpLowCover, bool canJumpOverFences)
    {
        bool updateLowJump = false;
        bool updateHighJump = false;
        if (this.canJumpLowCover != canJumpLowCover)
        {
            updateLowJump = true;
        }

        if (this.canJumpOverFences != canJumpOverFences)
        {
            updateHighJump = true;
        }

        this.canJumpLowCover = canJumpLowCover;
        this.canJumpOverFences = canJumpOverFences;
        if (updateLowJump)
        {
            for (int i = 0; i < LowJumpEdges.Count; i++)
            {
                UpdateCellRelationsAroundEdge(LowJumpEdges[i]);
            }
        }

        if (updateHighJump)
        {
            for (int i = 0; i < HighJumpEdges.Count; i++)
            {
                UpdateCellRelationsAroundEdge(HighJumpEdges[i]);
            }
        }
    }

    /// <summary>
    /// Closed windows become WindowOpen and closed doors DoorOpen; other types stay as they are,
    /// but the bordering cells are rebuilt either way.
    /// </summary>
    public void OpenDoorOrWindow(int edgeIndex)
    {
        EdgeTypes edgeType = Edges[edgeIndex];
        if (edgeType == EdgeTypes.WindowClosed)
        {
            Edges[edgeIndex] = EdgeTypes.WindowOpen;
        }
        else if (edgeType == EdgeTypes.DoorClosed)
        {
            Edges[edgeIndex] = EdgeTypes.DoorOpen;
        }

        UpdateCellRelationsAroundEdge(edgeIndex);
    }

    /// <summary>
    /// Only an open door is closed; an open window stays open.
    /// </summary>
    public void CloseDoor(int edgeIndex)
    {
        EdgeTypes edgeType = Edges[edgeIndex];
        if (edgeType == EdgeTypes.DoorOpen)
        {
            Edges[edgeIndex] = EdgeTypes.DoorClosed;
        }

        UpdateCellRelationsAroundEdge(edgeIndex);
    }

    /// <summary>
    /// Rebuilds the cell the edge is stored on and the cell across it: (x,y-1) for S and (x-1,y)
    /// for W, skipped on the grid's bottom or left border.
    /// </summary>
    private void UpdateCellRelationsAroundEdge(int edgeIndex)
    {
        EdgePosition edge = GetEdgeByIndex(edgeIndex);
        UpdateCellRelations(GetCellBy2DCoords(edge.X, edge.Y));
        if (edge.Direction == EdgeDirection.S)
        {
            if (edge.Y > 0)
            {
                UpdateCellRelations(GetCellBy2DCoords(edge.X, edge.Y - 1));
            }
        }
        else
        {
            if (edge.X > 0)
            {
                UpdateCellRelations(GetCellBy2DCoords(edge.X - 1, edge.Y));
            }
        }
    }

    private void UpdateCellRelations(CellData cell)
    {
        // The list object is cleared and reused rather than replaced, so references handed out by
        // GetNeighbors stay current.
        List<CellData> neigs = neighbors[cell.PositionX, cell.PositionY];
        if (neigs == null)
        {
            neigs = new List<CellData>(8);
            neighbors[cell.PositionX, cell.PositionY] = neigs;
        }
        else
        {
            neigs.Clear();
        }

        NeighborMask mask;
        NeighborMask[,] maskArr = NeighborsCellsMask.Mask;
        int maskX = maskArr.GetLength(0), maskY = maskArr.GetLength(1);
        for (int x = 0; x < maskX; x++)
        {
            for (int y = 0; y < maskY; y++)
            {
                mask = maskArr[x, y];
                if (mask == null)
                {
                    continue;
                }

                int dirX, dirY;
                mask.GetNeighborCellPosition(cell.PositionX, cell.PositionY, out dirX, out dirY);
                CellData neCell = GetCellBy2DCoords(dirX, dirY);
                if (neCell == null)
                {
                    continue;
                }

                bool isBlocked = false;
                // A move is dropped if any edge it crosses is blocked; more than one reported edge
                // marks the move as diagonal.
                int edgesCount = mask.GetAdjacentEdges(cell.PositionX, cell.PositionY, tempEdges);
                for (int i = 0; i < edgesCount; i++)
                {
                    if (IsEdgeBlokced(tempEdges[i], edgesCount > 1))
                    {
                        isBlocked = true;
                        break;
                    }
                }

                // Only the target cell's passability is checked, not the source cell's.
                if (!isBlocked && neCell.IsPassable)
                {
                    neigs.Add(neCell);
                }
            }
        }
    }

    /// <summary>
    /// Order matters: out-of-grid positions and hard blockers come first, then diagonal
    /// restrictions, then the jump flags, then the freely open types; anything left, unlisted types
    /// included, blocks. For example, a MidFence passes a straight move only when canJumpOverFences
    /// is set, and never passes a diagonal one.
    /// </summary>
    private bool IsEdgeBlokced(EdgePosition edgePos, bool diagonal)
    {
        if (edgePos.X < 0 || edgePos.X >= gridSizeX || edgePos.Y < 0 || edgePos.Y >= gridSizeY)
        {
            return true;
        }

        EdgeTypes edge = Edges[GetEdgeIndex(edgePos.X, edgePos.Y, edgePos.Direction)];
        if (edge == EdgeTypes.DoorClosed || edge == EdgeTypes.WindowClosed || edge == EdgeTypes.WindowFence)
        {
            return true;
        }

        if (diagonal)
        {
            if (edge == EdgeTypes.WindowOpen || edge == EdgeTypes.LowFence || edge == EdgeTypes.MidFence || edge == EdgeTypes.LowWall)
            {
                return true;
            }
        }

        if (canJumpLowCover)
        {
            if (edge == EdgeTypes.LowFence || edge == EdgeTypes.WindowOpen || edge == EdgeTypes.LowWall)
            {
                return false;
            }
        }

        if (canJumpOverFences && edge == EdgeTypes.MidFence)
        {
            return false;
        }

        if (edge == EdgeTypes.None || edge == EdgeTypes.DoorOpen)
        {
            return false;
        }

        return true;
    }
}

/// <summary>
/// Inclusive cell rectangle in which both X1..X2 and Y1..Y2 belong to it; IsInside matches nothing
/// if X1 &gt; X2 or Y1 &gt; Y2.
/// </summary>
[System.Serializable]
public struct GridBounds
{
    public int X1;
    public int Y1;
    public int X2;
    public int Y2;

    /// <summary>
    /// Midpoint of the world centres of the two corner cells, which is the rectangle's world
    /// centre.
    /// </summary>
    public Vector3 Center
    {
        get
        {
            Vector3 center1 = CellData.GetCellWorldPos3D(X1, Y1);
            Vector3 center2 = CellData.GetCellWorldPos3D(X2, Y2);
            return (center1 + center2) / 2;
        }
    }

    public bool IsInside(int x, int y)
    {
        return x >= X1 && x <= X2 && y >= Y1 && y <= Y2;
    }

    /// <summary>
    /// Widens each side by range: with X1=2, X2=4 and range 1, x from 1 to 5 is accepted; a
    /// negative range shrinks the box.
    /// </summary>
    public bool IsInside(int x, int y, int range)
    {
        if (x < X1 - range)
        {
            return false;
        }

        if (x > X2 + range)
        {
            return false;
        }

        if (y < Y1 - range)
        {
            return false;
        }

        if (y > Y2 + range)
        {
            return false;
        }

        return true;
    }
}
