/*
 * Passes a fixed 3 by 3 mask, with the four edge-middle cells set and the center left false, to
 * the grid visualizer at a given position.
 */
using UnityEngine;

public class CarryingAreaVisualizer : MonoBehaviour {
    [SerializeField] private GridVisulizer Visualizer;

    private bool[,] cells;

    public void Show(int x, int y) {
        // cells is built in Start, so calling Show before Start passes a null mask.
        Visualizer.Generate(cells, x, y, 1, new AreConnected(this.AreConnected));
    }

    public void Hide() {
        Visualizer.Hide();
    }

    void Start() {
        cells = new bool[3, 3];
        cells[1, 0] = true;
        cells[0, 1] = true;
        cells[2, 1] = true;
        cells[1, 2] = true;
    }

    private bool AreConnected(int x1, int y1, int x2, int y2) {
        // there is always a connection between cells, no matter what
        return true;
    }
}
