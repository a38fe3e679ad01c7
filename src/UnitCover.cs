/*
 * Records which of the four edges around a grid cell give a unit cover. From them it works out the
 * facing the unit should take, the side cells it can lean out to, and whether its cover hides it
 * from an observer. Update (for the unit's own cell) or UpdateForPosition (for any cell) must run
 * first. Both call Clear, then AddCovers fills the edge lists and the per-side cover and blocked
 * flags that every query reads along with gridX and gridY. The facing comes from two steps: first
 * an open side along a cover edge, then a check of adjacent visible hostile units that can
 * override it. Most queries return None, -1 or an empty list when no cover edge was recorded.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitCover
{
    #region Private Variables

    private TacticsUnit unit;
    private Battle battle;
    /// <summary>
    /// The cell last analysed. GetUnitToCoverDirection overwrites it with the unit's current cell
    /// whenever a unit is attached.
    /// </summary>
    private int gridX;
    private int gridY;

    /// <summary>
    /// True when the edge on that side has any type other than None or DoorOpen. A blocked side is
    /// never offered as an opening.
    /// </summary>
    private bool frontBlocked;
    private bool backBlocked;
    private bool leftBlocked;
    private bool rightBlocked;

    /// <summary>
    /// True when the edge on that side carries Half or Full cover.
    /// </summary>
    private bool frontCover;
    private bool backCover;
    private bool leftCover;
    private bool rightCover;

    /// <summary>
    /// Parallel lists kept in step by AddCoverFor, one entry per covering edge, in the order left,
    /// right, back, front.
    /// </summary>
    private List<EdgePosition> edges = new List<EdgePosition>();
    private List<int> edgeIndexes = new List<int>();
    private List<bool> fullCovers = new List<bool>();

    #endregion

    #region Constructor

    public UnitCover(TacticsUnit unit, Battle battle)
    {
        this.unit = unit;
        this.battle = battle;
    }

    #endregion

    #region Public Properties

    public bool IsInCover
    {
        get { return edgeIndexes.Count > 0; }
    }
    /// <summary>
    /// True if any recorded edge is Half, even when another edge is Full.
    /// </summary>
    public bool IsInHalfCover { get; private set; }

    public Vector3 SuggestedDirection { get; private set; }

    #endregion

    #region Methods

    public void Update()
    {
        Clear();

        // In any of these states the cover data stays cleared, so IsInCover is false and every
        // query reports no cover. The facing stays as it is.
        if (unit.IsDead || unit.IsInSafeZone ||
            unit.RemainingStunnedTurns > 0 || (unit is Enemy && (unit as Enemy).FreezeTurns > 0) ||
            unit.Injury == InjuryBodyParts.Leg || unit.Injury == InjuryBodyParts.Torso || unit.IsCarrying || (unit is Enemy && !battle.PhaseController.AlarmIsRaised))
        {
            SuggestedDirection = unit.transform.forward;
            if (unit is Cop)
            {
                (unit as Cop).UpdateCoverMesh(false);
            }
            return;
        }

        gridX = unit.GridX;
        gridY = unit.GridY;

        AddCovers(gridX, gridY);
        // The enemy check runs after the cover-based pick, so an adjacent visible hostile unit
        // overrides the cover facing.
        SuggestedDirection = ChangeSuggestecDirectionBasedOnEnemies(GetSuggestedDirection(unit.transform.forward), gridX, gridY, unit is Cop);

        if (unit is Cop)
        {
            (unit as Cop).UpdateCoverMesh(false);
        }
    }

    /// <summary>
    /// Evaluates a hypothetical cell with a facing given by the caller. Clear does not reset
    /// SuggestedDirection, so when calculateSuggestedDirection is false it keeps its previous
    /// value.
    /// </summary>
    public void UpdateForPosition(int x, int y, Vector3 currentDirection, bool isCop, bool calculateSuggestedDirection)
    {
        Clear();

        gridX = x;
        gridY = y;

        if(!isCop && !battle.PhaseController.AlarmIsRaised)
        {
            SuggestedDirection = currentDirection;
            return;
        }

        AddCovers(x, y);

        if (calculateSuggestedDirection)
        {
            SuggestedDirection = ChangeSuggestecDirectionBasedOnEnemies(GetSuggestedDirection(currentDirection), x, y, isCop);
        }
    }

    /// <summary>
    /// The S edge of cell (x, y) is its back side, and its W edge is its left side. So front is the
    /// S edge of (x, y + 1), and right is the W edge of (x + 1, y). These return None whenever the
    /// last update recorded no cover, whatever x and y are.
    /// </summary>
    public CoverTypes GetCoverInFront(int x, int y)
    {
        return GetCoverOnEdge(x, y + 1, EdgeDirection.S);
    }

    public CoverTypes GetCoverInBack(int x, int y)
    {
        return GetCoverOnEdge(x, y, EdgeDirection.S);
    }

    public CoverTypes GetCoverInLeft(int x, int y)
    {
        return GetCoverOnEdge(x, y, EdgeDirection.W);
    }

    public CoverTypes GetCoverInRight(int x, int y)
    {
        return GetCoverOnEdge(x + 1, y, EdgeDirection.W);
    }

    private CoverTypes GetCoverOnEdge(int x, int y, EdgeDirection direction)
    {
        if (!IsInCover)
        {
            return CoverTypes.None;
        }

        var grid = battle.Battleground.Grid;
        return grid.GetCoverOnEdge(grid.GetEdgeIndex(x, y, direction));
    }

    /// <summary>
    /// Finds a recorded cover edge with the same cover type as the hit edge that lies on the same
    /// line as it. The first match in left, right, back, front order wins, and -1 means none.
    /// </summary>
    public int GetCoverEdgeIndex(int hitEdgeIndex)
    {
        if (!IsInCover)
        {
            return -1;
        }

        var grdi = battle.Battleground.Grid;
        var hitCoverType = grdi.GetCoverOnEdge(hitEdgeIndex);
        var hitEdge = grdi.GetEdgeByIndex(hitEdgeIndex);

        for (int i = 0; i < edges.Count; i++)
        {
            if (hitCoverType != grdi.GetCoverOnEdge(edgeIndexes[i]))
            {
                continue;
            }

            if (EdgePosition.AreOnTheSameLine(hitEdge, edges[i]))
            {
                return edgeIndexes[i];
            }
        }

        return -1;
    }

    public void GetOpeningGettingShot(int coverEdgeIndex, List<CoverOpening> openings)
    {
        openings.Clear();
        if (!IsInCover)
        {
            return;
        }
        // S edges run along x, so the openings for them lie left and right; any other edge lies
        // along y, so the openings lie front and back.
        EdgePosition edge = battle.Battleground.Grid.GetEdgeByIndex(coverEdgeIndex);
        if (edge.Direction == EdgeDirection.S)
        {
            // A side is an opening only if the unit's own edge on that side is not blocked and the
            // cover does not continue as Full past it. For example, with a front S edge at (3, 6),
            // left is open unless the S edge at (2, 6) is Full.
            if (!leftBlocked && GetCover(edge, -1, 0) != CoverTypes.Full)
            {
                openings.Add(new CoverOpening(gridX - 1, gridY));
            }
            if (!rightBlocked && GetCover(edge, 1, 0) != CoverTypes.Full)
            {
                openings.Add(new CoverOpening(gridX + 1, gridY));
            }
        }
        else
        {
            if (!frontBlocked && GetCover(edge, 0, 1) != CoverTypes.Full)
            {
                openings.Add(new CoverOpening(gridX, gridY + 1));
            }
            if (!backBlocked && GetCover(edge, 0, - 1) != CoverTypes.Full)
            {
                openings.Add(new CoverOpening(gridX, gridY - 1));
            }
        }
    }

    /// <summary>
    /// Same rules as the openings for getting shot, but the side cell must also be passable,
    /// because the unit steps into it to shoot.
    /// </summary>
    public void GetOpeningShooting(int coverEdgeIndex, List<CoverOpening> openings)
    {
        openings.Clear();
        if (!IsInCover)
        {
            return;
        }
        EdgePosition edge = battle.Battleground.Grid.GetEdgeByIndex(coverEdgeIndex);
        if (edge.Direction == EdgeDirection.S)
        {
            if (!leftBlocked && IsCellEmpty(-1, 0) && GetCover(edge, -1, 0) != CoverTypes.Full)
            {
                openings.Add(new CoverOpening(gridX - 1, gridY));
            }
            if (!rightBlocked && IsCellEmpty(1, 0) && GetCover(edge, 1, 0) != CoverTypes.Full)
            {
                openings.Add(new CoverOpening(gridX + 1, gridY));
            }
        }
        else
        {
            if (!frontBlocked && IsCellEmpty(0, 1) && GetCover(edge, 0, 1) != CoverTypes.Full)
            {
                openings.Add(new CoverOpening(gridX, gridY + 1));
            }
            if (!backBlocked && IsCellEmpty(0, -1) && GetCover(edge, 0, -1) != CoverTypes.Full)
            {
                openings.Add(new CoverOpening(gridX, gridY - 1));
            }
        }
    }

    public void GetAllOpenings(List<CoverOpening> openings)
    {
        openings.Clear();
        if (!IsInCover)
        {
            return;
        }

        // Merges the openings of every recorded cover edge. OpeningsContains stops duplicates, for
        // example when both the front and back S edges offer the left cell.
        for (int i = 0; i < edges.Count; i++)
        {
            EdgePosition edge = edges[i];
            if (edge.Direction == EdgeDirection.S)
            {
                if (!leftBlocked && IsCellEmpty(-1, 0) && GetCover(edge, -1, 0) != CoverTypes.Full && !OpeningsContains(openings, gridX - 1, gridY))
                {
                    openings.Add(new CoverOpening(gridX - 1, gridY));
                }
                if (!rightBlocked && IsCellEmpty(1, 0) && GetCover(edge, 1, 0) != CoverTypes.Full && !OpeningsContains(openings, gridX + 1, gridY))
                {
                    openings.Add(new CoverOpening(gridX + 1, gridY));
                }
            }
            else
            {
                if (!frontBlocked && IsCellEmpty(0, 1) && GetCover(edge, 0, 1) != CoverTypes.Full && !OpeningsContains(openings, gridX, gridY + 1))
                {
                    openings.Add(new CoverOpening(gridX, gridY + 1));
                }
                if (!backBlocked && IsCellEmpty(0, -1) && GetCover(edge, 0, -1) != CoverTypes.Full && !OpeningsContains(openings, gridX, gridY - 1))
                {
                    openings.Add(new CoverOpening(gridX, gridY - 1));
                }
            }
        }
    }

    public Vector3 GetUnitToCoverDirection(int coverEdgeIndex)
    {
        // When a unit is attached, this replaces any position set by UpdateForPosition with the
        // unit's current cell.
        if (unit != null)
        {
            gridX = unit.GridX;
            gridY = unit.GridY;
        }

        EdgePosition edge = battle.grid.GetEdgeByIndex(coverEdgeIndex);
        if (edge.Direction == EdgeDirection.S)
        {
            // For an S edge at the unit's own Y the result is back, and a larger Y is forward; W
            // edges are compared on X the same way.
            return edge.Y > gridY ? Vector3.forward : Vector3.back;
        }

        // A W edge at the unit's own X is its left side, and a larger X is the right side.
        return edge.X > gridX ? Vector3.right : Vector3.left;
    }

    /// <summary>
    /// How the unit uses the cover edge to act from cell (x, y): over it from its own cell
    /// (Straight), or leaning out to the side cell (Left or Right, as seen facing the cover). The
    /// direction is the facing that the animation starts from, toward the cover. An edge of -1 means
    /// no cover is used: None, and the caller picks the facing.
    /// </summary>
    public CoverDirections GetCoverDirection(int x, int y, int coverEdgeIndex, out Vector3 direction)
    {
        if (coverEdgeIndex == -1)
        {
            direction = Vector3.zero;
            return CoverDirections.None;
        }

        // Also refreshes gridX and gridY from the unit.
        direction = GetUnitToCoverDirection(coverEdgeIndex);

        if (x == gridX && y == gridY)
        {
            return CoverDirections.Straight;
        }

        // Facing forward (+z), the right side is +x: the cross product of the facing and the offset
        // to the side cell points up for a cell on the right.
        var side = new Vector3(x - gridX, 0, y - gridY);
        return Vector3.Cross(direction, side).y > 0 ? CoverDirections.Right : CoverDirections.Left;
    }

    /// <summary>
    /// Roughly, cover hides the unit when the observer lies within 80 degrees of the direction from
    /// the cell to any cover edge's position. An observer at 0 degrees is blocked, one at 90
    /// degrees is not.
    /// </summary>
    public bool BlocksVision(int observerX, int observerY)
    {
        if (!IsInCover)
        {
            return false;
        }

        Vector2 thisPos = new Vector2(gridX, gridY);
        Vector2 otherPos = new Vector2(observerX, observerY);
        Vector2 toOther = (otherPos - thisPos).normalized;

        for (int i = 0; i < edgeIndexes.Count; i++)
        {
            var edgeIndex = edgeIndexes[i];
            var cEdge = battle.Battleground.Grid.GetEdgePosition(edgeIndex);
            var toEdge = (cEdge - thisPos).normalized;

            float angle = Vector2.Angle(toEdge, toOther);

            if (angle < 80)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// For an S edge it tries left, then right, each needing no cover on that side and none on the
    /// shifted edge. W edges try forward, then back. If nothing qualifies it falls back to left or
    /// forward.
    /// </summary>
    private Vector3 GetBestDirectionForCover(int coverEdges)
    {
        EdgePosition edge = battle.Battleground.Grid.GetEdgeByIndex(coverEdges);
        if (edge.Direction == EdgeDirection.S)
        {
            if (!leftCover && GetCover(edge, -1, 0) == CoverTypes.None)
            {
                return Vector3.left;
            }
            else if (!rightCover && GetCover(edge, 1, 0) == CoverTypes.None)
            {
                return Vector3.right;
            }
        }
        else
        {
            if (!frontCover && GetCover(edge, 0, 1) == CoverTypes.None)
            {
                return Vector3.forward;
            }
            if (!backCover && GetCover(edge, 0, -1) == CoverTypes.None)
            {
                return Vector3.back;
            }
        }

        return edge.Direction == EdgeDirection.S ? Vector3.left : Vector3.forward;
    }

    /// <summary>
    /// Resets the lists and flags but leaves gridX, gridY and SuggestedDirection as they are.
    /// </summary>
    public void Clear()
    {
        edges.Clear();
        edgeIndexes.Clear();
        fullCovers.Clear();

        IsInHalfCover = false;

        frontBlocked = backBlocked = leftBlocked = rightBlocked = false;
        frontCover = backCover = leftCover = rightCover = false;
    }

    private void AddCovers(int x, int y)
    {
        var grid = battle.Battleground.Grid;

        // The call order left, right, back, front sets the order of the parallel lists. That order
        // decides which edge wins first-match searches such as GetCoverEdgeIndex.
        AddCoverFor(grid.GetEdgeIndexBetweenCells(x, y, x - 1, y), out leftCover, out leftBlocked);
        AddCoverFor(grid.GetEdgeIndexBetweenCells(x, y, x + 1, y), out rightCover, out rightBlocked);
        AddCoverFor(grid.GetEdgeIndexBetweenCells(x, y, x, y - 1), out backCover, out backBlocked);
        AddCoverFor(grid.GetEdgeIndexBetweenCells(x, y, x, y + 1), out frontCover, out frontBlocked);
    }

    /// <summary>
    /// An index of -1 counts as neither cover nor blocked. The blocked flag comes from the edge
    /// type and the cover flag from GetCoverOnEdge, so they are set separately. Only edges with
    /// Half or Full cover reach the lists.
    /// </summary>
    private void AddCoverFor(int edgeIndex, out bool isCover, out bool blocked)
    {
        if (edgeIndex == -1)
        {
            isCover = false;
            blocked = false;
            return;
        }

        var edgeType = battle.Battleground.Grid.Edges[edgeIndex];
        blocked = edgeType != EdgeTypes.None && edgeType != EdgeTypes.DoorOpen;

        var cv = battle.Battleground.Grid.GetCoverOnEdge(edgeIndex);

        if(cv == CoverTypes.None)
        {
            isCover = false;
            return;
        }

        edgeIndexes.Add(edgeIndex);
        fullCovers.Add(cv == CoverTypes.Full);

        if (cv == CoverTypes.Half)
        {
            IsInHalfCover = true;
        }

        edges.Add(battle.Battleground.Grid.GetEdgeByIndex(edgeIndex));

        isCover = true;
    }

    private bool OpeningsContains(List<CoverOpening> openings, int x, int y)
    {
        for (int i = 0; i < openings.Count; i++)
        {
            if (openings[i].X == x && openings[i].Y == y)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks whether the cell at the offset from gridX, gridY is passable on the grid.
    /// </summary>
    private bool IsCellEmpty(int offsetX, int offsetY)
    {
        var otherX = gridX + offsetX;
        var otherY = gridY + offsetY;

        return battle.Battleground.Grid.IsCellPassable(otherX, otherY);
    }

    /// <summary>
    /// The first pass picks, from the sides along each cover edge, the one closest in angle to the
    /// current facing. A side qualifies when it has no cover and the shifted edge has none either.
    /// For example, facing (1, 0, 0.2) with front cover open on both sides, right (about 11
    /// degrees) beats left (about 169 degrees).
    /// </summary>
    private Vector3 GetSuggestedDirection(Vector3 currentDirection)
    {
        float minAngle = float.MaxValue;
        var bestDirection = Vector3.zero;

        for (int i = 0; i < edges.Count; i++)
        {
            EdgePosition edge = edges[i];
            if (edge.Direction == EdgeDirection.S)
            {
                if (!leftCover && GetCover(edge, -1, 0) == CoverTypes.None)
                {
                    CheckDirection(currentDirection, Vector3.left, ref minAngle, ref bestDirection);
                }
                if (!rightCover && GetCover(edge, 1, 0) == CoverTypes.None)
                {
                    CheckDirection(currentDirection, Vector3.right, ref minAngle, ref bestDirection);
                }
            }
            else
            {
                if (!frontCover && GetCover(edge, 0, 1) == CoverTypes.None)
                {
                    CheckDirection(currentDirection, Vector3.forward, ref minAngle, ref bestDirection);
                }
                if (!backCover && GetCover(edge, 0, -1) == CoverTypes.None)
                {
                    CheckDirection(currentDirection, Vector3.back, ref minAngle, ref bestDirection);
                }
            }
        }

        // A direction picked in the first pass is a unit axis, never zero, so zero means no side
        // qualified.
        if(bestDirection != Vector3.zero)
        {
            return bestDirection;
        }

        // The second pass drops the shifted-edge check. If still nothing qualifies, or there are
        // no edges at all, the current facing is returned unchanged.
        minAngle = float.MaxValue;
        bestDirection = currentDirection;

        for (int i = 0; i < edges.Count; i++)
        {
            if (edges[i].Direction == EdgeDirection.S)
            {
                if (!leftCover)
                {
                    CheckDirection(currentDirection, Vector3.left, ref minAngle, ref bestDirection);
                }
                if (!rightCover)
                {
                    CheckDirection(currentDirection, Vector3.right, ref minAngle, ref bestDirection);
                }
            }
            else
            {
                if (!frontCover)
                {
                    CheckDirection(currentDirection, Vector3.forward, ref minAngle, ref bestDirection);
                }
                if (!backCover)
                {
                    CheckDirection(currentDirection, Vector3.back, ref minAngle, ref bestDirection);
                }
            }
        }

        return bestDirection;
    }

    private static void CheckDirection(Vector3 currentDirection, Vector3 direction, ref float minAngle, ref Vector3 bestDirection)
    {
        float angle = Vector3.Angle(currentDirection, direction);

        // The strict comparison keeps the earlier candidate on a tie, so left beats right and
        // forward beats back when the angles are equal.
        if (angle < minAngle)
        {
            minAngle = angle;
            bestDirection = direction;
        }
    }

    /// <summary>
    /// Looks at all eight neighbours and turns toward the hostile unit closest in angle to the
    /// suggested direction. Ties go to the earlier call. A diagonal result such as (1, 0, 1) is not
    /// normalized, so its length is about 1.414. If no neighbour qualifies, suggestedDirection is
    /// returned unchanged.
    /// </summary>
    private Vector3 ChangeSuggestecDirectionBasedOnEnemies(Vector3 suggestedDirection, int x, int y, bool isCop)
    {
        float minAngle = float.MaxValue;
        var bestDirection = suggestedDirection;

        CheckDirectionForEnemy(suggestedDirection, x, y, 1, 0, isCop, ref minAngle, ref bestDirection);
        CheckDirectionForEnemy(suggestedDirection, x, y, 0, 1, isCop, ref minAngle, ref bestDirection);
        CheckDirectionForEnemy(suggestedDirection, x, y, 1, 1, isCop, ref minAngle, ref bestDirection);
        CheckDirectionForEnemy(suggestedDirection, x, y, 0, -1, isCop, ref minAngle, ref bestDirection);
        CheckDirectionForEnemy(suggestedDirection, x, y, -1, 0, isCop, ref minAngle, ref bestDirection);
        CheckDirectionForEnemy(suggestedDirection, x, y, -1, -1, isCop, ref minAngle, ref bestDirection);
        CheckDirectionForEnemy(suggestedDirection, x, y, 1, -1, isCop, ref minAngle, ref bestDirection);
        CheckDirectionForEnemy(suggestedDirection, x, y, -1, 1, isCop, ref minAngle, ref bestDirection);

        return bestDirection;
    }

    private void CheckDirectionForEnemy(Vector3 currentDirection, int x, int y, int OffsetX, int OffsetY, bool isCop, ref float minAngle, ref Vector3 bestDirection)
    {
        // Counts only neighbours with a clear connection on the grid, and only units that are
        // alive, visible, outside the safe zone and without a torso injury.
        if (!battle.Battleground.Grid.AreClearConnected(x, y, x + OffsetX, y + OffsetY))
        {
            return;
        }

        var priority = battle.Battleground.GetObjectInCell(x + OffsetX, y + OffsetY) as TacticsUnit;

        if (priority == null || priority.IsDead || priority.IsInSafeZone || priority.Injury == InjuryBodyParts.Torso || !priority.IsVisible)
        {
            return;
        }

        // A cop ignores cops and a non-cop ignores enemies. A unit that is neither kind counts as
        // hostile for both.
        if ((priority is Cop && isCop) || (priority is Enemy && !isCop))
        {
            return;
        }

        var soughtDirection = new Vector3(OffsetX, 0, OffsetY);

        float angle = Vector3.Angle(currentDirection, soughtDirection);

        if (angle < minAngle)
        {
            minAngle = angle;
            bestDirection = soughtDirection;
        }
    }

    private CoverTypes GetCover(EdgePosition edge, int xOffset, int yOffset)
    {
        // Looks up the edge with the same direction shifted by the offset. For example, the S edge
        // at (3, 6) with offset (-1, 0) becomes the S edge at (2, 6).
        int edgeIndex = battle.Battleground.Grid.GetEdgeIndex(edge.X + xOffset, edge.Y + yOffset, edge.Direction);

        return battle.Battleground.Grid.GetCoverOnEdge(edgeIndex);
    }
    #endregion
}

public struct CoverOpening
{
    public int X;
    public int Y;

    public CoverOpening(int x, int y)
    {
        X = x;
        Y = y;
    }

    public float DistanceToUnit(int x, int y)
    {
        // Scales cell indices by CellSize before measuring, so cells (0, 0) and (3, 4) are 5 times
        // CellSize apart.
        Vector2 cellPosFrom = new Vector2(x, y) * CellData.CellSize;
        Vector2 cellPosTo = new Vector2(X, Y) * CellData.CellSize;

        float distInMeters = Vector2.Distance(cellPosFrom, cellPosTo);
        return distInMeters;
    }
}
