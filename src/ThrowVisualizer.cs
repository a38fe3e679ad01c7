/*
 * Draws the cells a unit could throw to. ShowThrowArea skips work when the unit's cell and both
 * ranges match the last call, otherwise tests every cell within maxRange through the battleground
 * and hands the grid to the visualizer; HideThrowArea resets the remembered values so the next
 * call redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThrowVisualizer : MonoBehaviour
{
    [SerializeField]
    private GridVisulizer Visualizer;

    private Battle battle;

    private bool[,] cells;
    private int maxSupportedRange;

    private int previousX = -1;
    private int previousY = -1;
    private int previousMinRange = -1;
    private int previousMaxRange = -1;

    public void Initialize(Battle battle)
    {
        this.battle = battle;
    }

    public void ShowThrowArea(TacticsUnit unit, int minRange, int maxRange)
    {
        if (previousX == unit.GridX && previousY == unit.GridY && previousMinRange == minRange && previousMaxRange == maxRange)
        {
            return;
        }

        CheckForThrow(unit, minRange, maxRange);

        Visualizer.Generate(cells, unit.GridX, unit.GridY, maxRange, AreConnected);

        previousX = unit.GridX;
        previousY = unit.GridY;
        previousMinRange = minRange;
        previousMaxRange = maxRange;
    }

    public void HideThrowArea()
    {
        Visualizer.Hide();
        previousX = previousY = previousMinRange = previousMaxRange = -1;
    }

    /// <summary>
    /// Answers true for any pair of cells passed to it.
    /// </summary>
    private bool AreConnected(int x1, int y1, int x2, int y2)
    {
        return true;
    }

    private void CheckForThrow(TacticsUnit unit, int minRange, int maxRange)
    {
        // Grows the buffer only when needed; maxRange 3 gives 7 by 7, and a unit at (5, 5) maps
        // cell (2, 5) to index (0, 3).
        if (maxSupportedRange < maxRange)
        {
            var size = maxRange * 2 + 1;
            cells = new bool[size, size];
            maxSupportedRange = maxRange;
        }

        var batteground = battle.Battleground;
        for (var dx = -maxRange; dx <= maxRange; dx++)
        {
            var xIndex = dx + maxRange;
            for (var dy = -maxRange; dy <= maxRange; dy++)
            {
                var yIndex = dy + maxRange;
                cells[xIndex, yIndex] = batteground.CanThrowTo(unit, unit.GridX + dx, unit.GridY + dy, minRange, maxRange);
            }
        }
    }

}
