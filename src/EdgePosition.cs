/*
 * Names a grid edge by cell coordinates and a direction. GetEdgePosition treats every direction
 * other than W as S, so a cell's north and east sides are addressed as the S and W edges of its
 * neighbours.
 */
using UnityEngine;

public struct EdgePosition {
    public int X;
    public int Y;
    public EdgeDirection Direction;

    public EdgePosition(int x, int y, EdgeDirection direction) {
        this.X = x;
        this.Y = y;
        this.Direction = direction;
    }

    public Vector3 GetWorldPosition3D() {
        return GetEdgePosition(X, Y, Direction);
    }

    /// <summary>
    /// Keeps the cell coordinates inside the grid; the direction is unchanged.
    /// </summary>
    public void Clamp(BattleGrid grid) {
        X = Mathf.Clamp(X, 0, grid.gridSizeX - 1);
        Y = Mathf.Clamp(Y, 0, grid.gridSizeY - 1);
    }

    public override string ToString() {
        return string.Format("{0}:{1} ({2})", X, Y, Direction);
    }

    public static Vector3 GetEdgePosition(int x, int y, EdgeDirection direction) {
        Vector3 pos = Vector3.zero;

        float edgeOffset = CellData.CellSizeHalf;

        // Starts at the cell center and moves half a cell toward the edge. Example for 2:3: the
        // center is 3.5, 4.9; a W edge moves x to 2.8 and an S edge moves z to 4.2.
        pos.x = (x * CellData.CellSize) + edgeOffset;
        pos.y = 0;
        pos.z = (y * CellData.CellSize) + edgeOffset;

        if(direction == EdgeDirection.W) {
            pos.x -= edgeOffset;
        } else {
            pos.z -= edgeOffset;
        }

        return pos;
    }

    public static bool AreOnTheSameLine(EdgePosition edge1, EdgePosition edge2) {
        if(edge1.Direction != edge2.Direction) { return false; }

        // S edges lie on one line when their Y values match, W edges when their X values match;
        // edges with different directions never do.
        if(edge1.Direction == EdgeDirection.S && edge1.Y == edge2.Y) {
            return true;
        }
        if(edge1.Direction == EdgeDirection.W && edge1.X == edge2.X) {
            return true;
        }

        return false;
    }
}
