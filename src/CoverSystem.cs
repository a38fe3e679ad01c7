/*
 * Picks a cell for an AI unit to move to, preferring reachable cells with cover on one of their
 * four sides. Each call searches a path cost map once from the unit, out to move distance times
 * action points, then widens the candidate area one move distance at a time until a set is kept.
 * Candidates are PossibleCover objects recycled through a pool, and their own sort order decides
 * which one wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoverSystem {

    private PathfinderCostMap pathMap;

    private Battleground battleground;
    private BattleGrid grid;
    private int maxRange;

    private List<PossibleCover> coverPool = new List<PossibleCover>();
    private List<PossibleCover> possibleCovers = new List<PossibleCover>();

    public CoverSystem(Battleground battleground) {
        this.battleground = battleground;
        this.grid = battleground.Grid;
        pathMap = new PathfinderCostMap(battleground.Grid);
    }

    public void GetBestCover(TacticsUnit unit, bool wantsToShoot, bool passive, out int x, out int y) {
        // maxRange also fixes where the unit sits in the cost map, which GetPossibleCovers relies
        // on when converting grid to map indices.
        maxRange = unit.MaxMoveDistance * unit.ActionPoints;
        pathMap.Search(unit.GridX, unit.GridY, maxRange);

        ClearPossibleCovers();
        int multiplier = 0;
        // Range grows by MaxMoveDistance each pass. Before the last action point, a set in which
        // no candidate has CanBeShotFromThis above zero is discarded so the search widens. Because
        // the unit's own cell is always added, a kept set is never empty and the loop stops.
        // Example with 2 action points and move 4: range 4 first, and if nothing can shoot, range
        // 8, which is kept.
        while(possibleCovers.Count == 0 && multiplier <= unit.ActionPoints) {
            multiplier++;
            GetPossibleCovers(unit, unit.GridX, unit.GridY, unit.MaxMoveDistance * multiplier, passive);

            if(multiplier < unit.ActionPoints) {
                bool found = false;
                for(int i = 0; i < possibleCovers.Count; i++) {
                    if(possibleCovers[i].CanBeShotFromThis > 0) {
                        found = true;
                        break;
                    }
                }
                if(!found) {
                    ClearPossibleCovers();
                }
            }
        }

        if(possibleCovers.Count > 0) {
            possibleCovers.Sort();
            for(int i = 0; i < possibleCovers.Count; i++) {
                PossibleCover cover = possibleCovers[i];
                // When shooting is wanted, candidates with no shot are skipped even if they sort
                // higher.
                if(wantsToShoot && cover.CanBeShotFromThis <= 0) { continue; }
                x = cover.Cell.PositionX;
                y = cover.Cell.PositionY;
                return;
            }
        }

        // No candidate can shoot, so the search runs again without that requirement; that call has
        // wantsToShoot false and cannot recurse further.
        if(wantsToShoot) {
            GetBestCover(unit, false, passive, out x, out y);
            return;
        }

        // Fallback: the unit stays where it is.
        x = unit.GridX;
        y = unit.GridY;
    }

    /// <summary>
    /// The unit's own cell is added first whatever its cover, so staying put is always a candidate.
    /// The square search box is then clipped to the grid.
    /// </summary>
    private List<PossibleCover> GetPossibleCovers(TacticsUnit unit, int unitX, int unitY, int range, bool passive) {
        ClearPossibleCovers();
        
        PossibleCover cover = GetNewCover();
        cover.Initialize(battleground, unit, grid.GetCellBy2DCoords(unit.GridX, unit.GridY), passive);
        possibleCovers.Add(cover);

        int minX = Mathf.Max(unitX - range, 0);
        int maxX = Mathf.Min(unitX + range, grid.gridSizeX - 1);
        int minY = Mathf.Max(unitY - range, 0);
        int maxY = Mathf.Min(unitY + range, grid.gridSizeY - 1);

        // The cost map is centered on the unit at index maxRange, so a grid x maps to x - unitX +
        // maxRange. Example: unit at x 5, maxRange 8, minX 1 gives map index 4, and x 5 gives 8.
        int pathMapX = minX - unitX + maxRange;

        for(int x = minX; x <= maxX; x++, pathMapX++) {
            int pathMapY = minY - unitY + maxRange;
            for(int y = minY; y <= maxY; y++, pathMapY++) {
                CellData cell = grid.GetCellBy2DCoords(x, y);
                if(!cell.IsPassable) { continue; }
                // Euclidean distance cuts the box corners: with range 4, an offset of 3:3 is about
                // 4.24 and is skipped.
                if(DistanceInCells(unitX, unitY, x, y) > range) { continue; }
                if(!IsCellPossibleCover(unit, x, y)) { continue; }
                // The cost map holds world distance, so the range in cells is scaled by CellSize:
                // range 4 allows a path cost up to 5.6.
                if(pathMap.CostMap[pathMapX, pathMapY] <= range * CellData.CellSize) {
                    cover = GetNewCover();
                    cover.Initialize(battleground, unit, cell, passive);
                    possibleCovers.Add(cover);
                }
            }
        }

        return possibleCovers;
    }

    /// <summary>
    /// Reuses objects that ClearPossibleCovers returned to the pool before allocating new ones.
    /// </summary>
    private PossibleCover GetNewCover() {
        if(coverPool.Count > 0) {
            return coverPool.PopItem();
        }
        return new PossibleCover();
    }

    private void ClearPossibleCovers() {
        if(possibleCovers.Count > 0) {
            coverPool.AddRange(possibleCovers);
            possibleCovers.Clear();
        }
    }

    /// <summary>
    /// The cell must be one the unit can stop on. Cover counts on any side: the cell's own S and W
    /// edges, the S edge of the cell above (its north side) and the W edge of the cell to the right
    /// (its east side).
    /// </summary>
    private bool IsCellPossibleCover(TacticsUnit unit, int x, int y) {
        if(!battleground.CanUnitStopOnCell(unit, x, y)) { return false; }

        CoverTypes cover;

        cover = grid.GetCoverOnEdge(grid.GetEdgeIndex(x, y, EdgeDirection.S));
        if(cover != CoverTypes.None) return true;

        cover = grid.GetCoverOnEdge(grid.GetEdgeIndex(x, y, EdgeDirection.W));
        if(cover != CoverTypes.None) return true;

        cover = grid.GetCoverOnEdge(grid.GetEdgeIndex(x, y + 1, EdgeDirection.S));
        if(cover != CoverTypes.None) return true;

        cover = grid.GetCoverOnEdge(grid.GetEdgeIndex(x + 1, y, EdgeDirection.W));
        if(cover != CoverTypes.None) return true;

        return false;
    }

    /// <summary>
    /// Straight-line distance in cell units, not a path distance.
    /// </summary>
    private static float DistanceInCells(int x1, int y1, int x2, int y2) {
        return Vector2.Distance(new Vector2(x1, y1), new Vector2(x2, y2));
    }

}
