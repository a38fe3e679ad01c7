/*
 * A serializable grid cell with integer coordinates, passability, content and a facing, plus
 * helpers that map cell coordinates to world positions at the cell center.
 */
using System;
using UnityEngine;

[Serializable]
public class CellData {
    public const float CellSize = 1.4f;
    public const float CellSizeHalf = CellSize / 2;

    public int PositionX;
    public int PositionY;
    public bool IsPassable;
    public CellContent Content;
    public sbyte LookDirection;

    public Quaternion ContentRotation {
        get {
            // LookDirection counts quarter turns about the Y axis: 1 gives 90 degrees, -1 gives
            // -90.
            return Quaternion.Euler(0, LookDirection * 90, 0);
        }
    }

    public Vector2 PositionWorldSpace2D {
        get {
            return GetCellWorldPos2D(PositionX, PositionY);
        }
    }

    public Vector3 PositionWorldSpace3D {
        get {
            return GetCellWorldPos3D(PositionX, PositionY);
        }
    }

    public void Initialize(int xCoordinate, int yCoordinate, bool isPassable) {
        PositionX = xCoordinate;
        PositionY = yCoordinate;
        IsPassable = isPassable;
    }

    public override string ToString() {
        return PositionX + ":" + PositionY;
    }

    /// <summary>
    /// Returns the cell center: x 2 gives 2 * 1.4 + 0.7 = 3.5. The Vector2 converts implicitly to a
    /// Vector3 with z 0.
    /// </summary>
    public static Vector3 GetCellWorldPos2D(int x, int y) {
        float halfCellSize = CellSizeHalf;
        return new Vector2((x * CellSize) + halfCellSize, (y * CellSize) + halfCellSize);
    }

    public static Vector3 GetCellWorldPos3D(int x, int y) {
        Vector2 pos = GetCellWorldPos2D(x, y);
        // Grid Y becomes world z, with height 0.
        return new Vector3(pos.x, 0, pos.y);
    }
}
