/*
 * Keeps static lists of cells marked green or red, each with a parallel list of labels matched by
 * index. Because of the Conditional attribute, calls to RemoveCell and ClearAll are dropped from
 * builds where UNITY_EDITOR is not defined, while the lists themselves stay available everywhere.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine; 

public class GridDebugger
{
    static GridDebugger() {
        GreenCells = new List<CellData>();
        GreenCellLabels = new List<string>();
        RedCells = new List<CellData>();
        RedCellLabels = new List<string>();
    }

    public static List<CellData> GreenCells { get; private set; }
    public static List<string> GreenCellLabels { get; private set; }
    public static List<CellData> RedCells { get; private set; }
    public static List<string> RedCellLabels { get; private set; }

    /// <summary>
    /// Removes only the first matching cell in each colour, together with the label at the same
    /// index; the label is removed only when the label list is long enough to reach that index.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void RemoveCell(CellData cell) {
        for (int i = 0; i < GreenCells.Count; i++) {
            if (GreenCells[i] == cell) {
                GreenCells.RemoveAt(i);
                if (GreenCellLabels.Count > i)
                    GreenCellLabels.RemoveAt(i);
                break;
            }
        }
        for (int i = 0; i < RedCells.Count; i++) {
            if (RedCells[i] == cell) {
                RedCells.RemoveAt(i);
                if (RedCellLabels.Count > i)
                    RedCellLabels.RemoveAt(i);
                break;
            }
        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void ClearAll() {
        GreenCells.Clear();
        GreenCellLabels.Clear();
        RedCells.Clear();
        RedCellLabels.Clear();
    }
}
