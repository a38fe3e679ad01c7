/*
 * Serializable description of one enemy: which mesh it uses, its start cell, a list of actions
 * each holding a path of cells, and whether it kills the hostage. Cells are stored as plain
 * coordinate structs, and ShiftData moves all of them by the same offset.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyData {
    public int MeshIndex = 0;
    public Cell EnemySource;
    public List<Action> Actions = new List<Action>();
    public bool KillsHostage;

    public EnemyData() {
    }

    /// <summary>
    /// Adds the offsets to the source cell and to every path cell; for example (2,3) shifted by
    /// (1,0) becomes (3,3).
    /// </summary>
    public void ShiftData(int addedCellsX, int addedCellsY) {
        EnemySource.PositionX += addedCellsX;
        EnemySource.PositionY += addedCellsY;

        foreach(var action in Actions) {
            for (int i = 0; i < action.Path.Count; i++) {
                // Cell is a struct, so the list hands back a copy; the copy has to be written back
                // into the list below or the change would be lost.
                var cell = action.Path[i];
                cell.PositionX += addedCellsX;
                cell.PositionY += addedCellsY;
                action.Path[i] = cell;
            }
        }
    }

    [System.Serializable]
    public class Action {
        public List<Cell> Path = new List<Cell>();
    }

    [System.Serializable]
    public struct Cell {
        public int PositionX;
        public int PositionY;

        public Cell(CellData cell) {
            this.PositionX = cell.PositionX;
            this.PositionY = cell.PositionY;
        }

        /// <summary>
        /// Returns false for a null cell instead of throwing.
        /// </summary>
        public bool Similar(CellData cell) {
            return cell != null &&
                cell.PositionX == this.PositionX &&
                cell.PositionY == this.PositionY;
        }

        public CellData ToCellData() {
            return new CellData {
                PositionX = this.PositionX,
                PositionY = this.PositionY
            };
        }
    }
}
