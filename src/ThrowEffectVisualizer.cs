/*
 * Shows the cells a thrown grenade would affect. ShowEffectArea first asks the battleground
 * whether the unit can throw to the chosen cell; if not the area is hidden, otherwise each cell
 * within effectRange is tested, the grid visualizer draws the result and a grenade marker is
 * attached to the cell cursor once.
 */
using UnityEngine;

public class ThrowEffectVisualizer : MonoBehaviour
{
    [SerializeField]
    private GridVisulizer Visualizer;

    [SerializeField]
    private GameObject CellCursor;

    private Battle battle;

    private UnitMarker marker;

    private bool[,] cells;
    private int maxSupportedRange;
    
    private int previousGrenadeX = -1;
    private int previousGrenadeY = -1;
    private int previousEffectRange = -1;

    public bool ValidEffectArea { get; private set; }

    public void Initialize(Battle battle)
    {
        this.battle = battle;
    }

    public void ShowEffectArea(TacticsUnit unit, int grenadeX, int grenadeY, int minRange, int maxRange, int effectRange)
    {
        if (grenadeX == previousGrenadeX && grenadeY == previousGrenadeY && effectRange == previousEffectRange)
        {
            return;
        }

        ValidEffectArea = battle.Battleground.CanThrowTo(unit, grenadeX, grenadeY, minRange, maxRange);
        // An unreachable target hides any area and marker already shown.
        if (!ValidEffectArea)
        {
            HideEffectArea();
            return;
        }

        CheckEffectArea(grenadeX, grenadeY, effectRange);

        Visualizer.Generate(cells, grenadeX, grenadeY, effectRange, AreConnected);

        if (marker == null)
        {
            marker = UnitOverlayInfoManager.AddPermanentMarker(CellCursor.transform, OverlayMarkers.Grenade, -50f);
        }
    }

    public void HideEffectArea()
    {
        previousGrenadeX = previousGrenadeY = previousEffectRange = -1;
        Visualizer.Hide();

        if (marker != null)
        {
            marker.Hide();
            marker = null;
        }
    }

    private void CheckEffectArea(int grenadeX, int grenadeY, int effectRange)
    {
        // The buffer only grows: range 2 needs 5 by 5, and a later range 1 reuses it, filling
        // indices 0 to 2 in each direction.
        if (maxSupportedRange < effectRange)
        {
            var size = effectRange * 2 + 1;
            cells = new bool[size, size];
            maxSupportedRange = effectRange;
        }

        var batteground = battle.Battleground;
        for (var dx = -effectRange; dx <= effectRange; dx++)
        {
            var xIndex = dx + effectRange;
            for (var dy = -effectRange; dy <= effectRange; dy++)
            {
                var yIndex = dy + effectRange;
                // Index dx + effectRange shifts offsets to start at 0: with range 2, the cell two
                // left of the grenade lands in column 0.
                cells[xIndex, yIndex] = batteground.CanGrenadeAffect(grenadeX, grenadeY, grenadeX + dx, grenadeY + dy, effectRange);
            }
        }
    }

    /// <summary>
    /// Answers true for any pair of cells passed to it.
    /// </summary>
    private bool AreConnected(int x1, int y1, int x2, int y2)
    {
        return true;
    }
}
