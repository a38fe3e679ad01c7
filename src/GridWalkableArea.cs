/*
 * Marks which tiles around a centre fall within a path-cost window and hands that map to a
 * GridMeshVisualizer. Initialize must run first to set the battle and create the cost-map
 * pathfinder. ShowWalkableArea then runs the search, fills the reused cells array and passes
 * AreConnected as the callback used for diagonal pairs.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate bool AreConnected(int x1, int y1, int x2, int y2);

public class GridWalkableArea : MonoBehaviour
{

    [SerializeField]
    private GridMeshVisualizer Visualizer;
    private Battle battle;
    private PathfinderCostMap pathfinder;
    private int maxSupportedRange = 0;
    private bool[,] cells;

    public void Initialize(Battle battle)
    {
        this.battle = battle;
        this.pathfinder = new PathfinderCostMap(battle.grid);
    }

    public void ShowWalkableArea(int x, int y, int minRange, int maxRange)
    {
        DoPathFinding(x, y, minRange, maxRange);
        Visualizer.Generate(cells, x, y, maxRange, AreConnected);
    }

    public void Hide()
    {
        Visualizer.Hide();
    }

    private void DoPathFinding(int centerX, int centerY, int minRange, int maxRange)
    {
        
        // The array is regrown only for a larger range; smaller ranges reuse it and touch only its
        // first 2*maxRange+1 rows and columns.
        if (cells == null || maxSupportedRange < maxRange)
        {
            int cellCount = maxRange * 2 + 1;
            cells = new bool[cellCount, cellCount];
            maxSupportedRange = maxRange;
        }

        pathfinder.Search(centerX, centerY, maxRange);

        // A tile is kept when costMin < cost <= costMax: with minRange 1 and maxRange 4, a cost of
        // exactly one cell size is left out and exactly four is kept.
        float costMin = minRange * CellData.CellSize;
        float costMax = maxRange * CellData.CellSize;

        for (int y = -maxRange; y <= maxRange; y++)
        {
            // x1 and y1 index the local arrays; x2 and y2 are the matching grid coordinates.
            int x1 = y + maxRange;
            int x2 = x1 + centerX - maxRange;

            for (int x = -maxRange; x <= maxRange; x++)
            {
                int y1 = x + maxRange;
                float cost = pathfinder.CostMap[x1, y1];
                cells[x1, y1] = cost > costMin && cost <= costMax;
                int y2 = y1 + centerY - maxRange;

                // A reachable tile where a unit can't stop is dropped, unless it holds an object
                // whose IsVisible is false.
                if (cells[x1,y1] && !battle.Battleground.CanUnitStopOnCell(x2, y2))
                {
                    TacticsObject obj = battle.Battleground.GetObjectInCell(x2, y2);

                    if (obj == null || obj.IsVisible)
                    {
                        cells[x1, y1] = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when (x2, y2) is among the grid neighbours of (x1, y1); an unknown first cell gives
    /// false.
    /// </summary>
    private bool AreConnected(int x1, int y1, int x2, int y2)
    {
        CellData cell = battle.grid.GetCellBy2DCoords(x1, y1);

        if (cell == null)
            return false;

        List<CellData> neighbors = battle.grid.GetNeighbors(cell);

        for (int i = 0; i < neighbors.Count; i++)
        {
            if (neighbors[i].PositionX == x2 && neighbors[i].PositionY == y2)
                return true;
        }

        return false;
    }

}
