/*
 * Holds the per-battle placement data for a grid map as serializable lists: enemies, cops, doors,
 * windows, loot, light switches, camera feeds, hostages, bombs, switches and enemy spawn points.
 * Cell entries are found by a linear scan on their coordinates. Most Get methods append a new
 * entry when nothing matches, but the enemy, cop, door and window lookups return null instead.
 * Doors and windows are keyed by grid edge index, not by cell. CleanUpAfterResize reads the
 * snapshots that CollectDoorDataBeforeResize and CollectWindowDataBeforeResize fill, so those must
 * run first, while CleanUpForDataCollection brings the lists back in line with the grid's current
 * cell contents and edge types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BattleStartData {

    /// <summary>
    /// Enemies are matched by the coordinates of their EnemySource cell, not by their own X/Y
    /// fields.
    /// </summary>
    public List<EnemyData> EnemyDataList = new List<EnemyData>();

    /// <summary>
    /// Inside this class the name DoorData in an expression such as DoorData.Count or DoorData.Add
    /// means this list, while new DoorData() still means the type; the same holds for WindowData.
    /// </summary>
    public List<DoorData> DoorData = new List<DoorData>();
    public List<WindowData> WindowData = new List<WindowData>();

    public List<CopData> CopDataList = new List<CopData>();

    public List<TacticsLootData> LootDataList = new List<TacticsLootData>();
    public List<TacticsLightSiwtchData> LightSwitchList = new List<TacticsLightSiwtchData>();
    public List<TacticsCameraFeedData> CameraFeedList = new List<TacticsCameraFeedData>();

    public List<TacticsHostageData> HostageList = new List<TacticsHostageData>();
    public List<TacticsBombData> BombList = new List<TacticsBombData>();

    public List<SwitchData> SwitchList = new List<SwitchData>();

    public List<EnemySpawnPointData> EnemySpawnPoints = new List<EnemySpawnPointData>();

    /// <summary>
    /// Resize snapshots, filled in ascending edge-index order by the Collect...BeforeResize methods
    /// and read by position in CleanUpAfterResize. They are private and unmarked, so Unity does not
    /// serialize them with the rest.
    /// </summary>
    private List<DoorData> tempDoorData = new List<DoorData>();
    private List<WindowData> tempWindowData = new List<WindowData>();

    /// <summary>
    /// Returns the first match, or null when no enemy stands on the cell; unlike the loot or
    /// hostage getters it never creates an entry.
    /// </summary>
    public EnemyData GetEnemyDataForCell(CellData cell) {
        for(int i = 0; i < EnemyDataList.Count; i++) {
            EnemyData data = EnemyDataList[i];
            if(data.EnemySource.PositionX != cell.PositionX) { continue; }
            if(data.EnemySource.PositionY != cell.PositionY) { continue; }
            return data;
        }
        return null;
    }

    /// <summary>
    /// Lookup only: returns null when no cop is on the cell and adds nothing.
    /// </summary>
    public CopData GetCopDataForCelll(CellData cell) {
        for(int i = 0; i < CopDataList.Count; i++) {
            CopData data = CopDataList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            return data;
        }
        return null;
    }

    /// <summary>
    /// Used by CreateNewCopData to test whether a slot is taken; returns the first cop holding the
    /// slot, or null.
    /// </summary>
    public CopData GetCopDataForSlotIndex(int slotIndex) {
        for(int i = 0; i < CopDataList.Count; i++) {
            CopData data = CopDataList[i];
            if(data.SlotIndex == slotIndex) {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Stops after the first match, so if two cops share a cell, one stays in the list.
    /// </summary>
    public void RemoveCopData(CellData cell) {
        for(int i = 0; i < CopDataList.Count; i++) {
            CopData data = CopDataList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            CopDataList.RemoveAt(i);
            break;
        }
    }

    /// <summary>
    /// Picks the lowest free slot. With n cops at most n slots are used, so scanning 0..n always
    /// finds one and slotIndex never stays -1. Example: slots {0, 2} in use gives 0 taken, then 1
    /// free, so the new cop gets 1. No check is made for a cop already on the cell.
    /// </summary>
    public CopData CreateNewCopData(CellData cell) {
        int slotIndex = -1;
        for(int i = 0; i < CopDataList.Count + 1; i++) {
            if(GetCopDataForSlotIndex(i) == null) {
                slotIndex = i;
                break;
            }
        }

        CopData data = new CopData() {
            X = cell.PositionX,
            Y = cell.PositionY,
            SlotIndex = slotIndex
        };
        CopDataList.Add(data);

        return data;
    }

    /// <summary>
    /// Get-or-create: a plain lookup on an empty cell also adds a new entry, so checking for
    /// presence this way grows the list.
    /// </summary>
    public TacticsCameraFeedData GetCameraFeedData(CellData cell) {
        for(int i = 0; i < CameraFeedList.Count; i++) {
            TacticsCameraFeedData data = CameraFeedList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            return data;
        }

        TacticsCameraFeedData newData = new TacticsCameraFeedData() { X=cell.PositionX, Y=cell.PositionY };
        CameraFeedList.Add(newData);

        return newData;

    }

    public void RemoveCameraFeedData(CellData cell) {
        for(int i = 0; i < CameraFeedList.Count; i++) {
            TacticsCameraFeedData data = CameraFeedList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            CameraFeedList.RemoveAt(i);
            // Steps back after RemoveAt so the element that slid into index i is also tested;
            // every entry on the cell is removed, not just the first.
            i--;
        }
    }

    /// <summary>
    /// Same get-or-create pattern as the camera feed getter; a new entry has RoomId 0 and no scene
    /// object.
    /// </summary>
    public TacticsLightSiwtchData GetLightSwitchData(CellData cell) {
        for(int i = 0; i < LightSwitchList.Count; i++) {
            TacticsLightSiwtchData data = LightSwitchList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            return data;
        }

        TacticsLightSiwtchData newData = new TacticsLightSiwtchData() { X=cell.PositionX, Y=cell.PositionY };
        LightSwitchList.Add(newData);

        return newData;
    }

    /// <summary>
    /// Removes every light switch entry on the cell, re-checking index i after each removal.
    /// </summary>
    public void RemoveLightSiwtchData(CellData cell) {
        for(int i = 0; i < LightSwitchList.Count; i++) {
            TacticsLightSiwtchData data = LightSwitchList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            LightSwitchList.RemoveAt(i);
            i--;
        }
    }

    /// <summary>
    /// Returns the hostage on the cell, creating and storing one if none exists.
    /// </summary>
    public TacticsHostageData GetHostageData(CellData cell) {
        for(int i = 0; i < HostageList.Count; i++) {
            TacticsHostageData data = HostageList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            return data;
        }

        TacticsHostageData newData = new TacticsHostageData() {
            X = cell.PositionX,
            Y = cell.PositionY
        };
        HostageList.Add(newData);

        return newData;
    }

    /// <summary>
    /// Removes all hostage entries on the cell.
    /// </summary>
    public void RemoveHostageData(CellData cell) {
        for(int i = 0; i < HostageList.Count; i++) {
            TacticsHostageData data = HostageList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            HostageList.RemoveAt(i);
            i--;
        }
    }

    /// <summary>
    /// Returns the bomb on the cell, creating and storing one if none exists.
    /// </summary>
    public TacticsBombData GetBombData(CellData cell) {
        for(int i = 0; i < BombList.Count; i++) {
            TacticsBombData data = BombList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            return data;
        }

        TacticsBombData newData = new TacticsBombData() {
            X = cell.PositionX,
            Y = cell.PositionY
        };
        BombList.Add(newData);

        return newData;
    }

    /// <summary>
    /// Removes all bomb entries on the cell.
    /// </summary>
    public void RemoveBombData(CellData cell) {
        for(int i = 0; i < BombList.Count; i++) {
            TacticsBombData data = BombList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            BombList.RemoveAt(i);
            i--;
        }
    }

    /// <summary>
    /// Get-or-create on SwitchList; a new switch has target 0:0, null objects and strings, and
    /// OneUse false.
    /// </summary>
    public SwitchData GetSwitchData(CellData cell) {
        for(int i = 0; i < SwitchList.Count; i++) {
            SwitchData data = SwitchList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            return data;
        }

        SwitchData newData = new SwitchData() {
            X = cell.PositionX,
            Y = cell.PositionY
        };
        SwitchList.Add(newData);

        return newData;
    }

    /// <summary>
    /// Works on the same SwitchList that GetSwitchData fills, removing every entry on the cell.
    /// </summary>
    public void RemoveBuzzSwitchData(CellData cell) {
        for(int i = 0; i < SwitchList.Count; i++) {
            SwitchData data = SwitchList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            SwitchList.RemoveAt(i);
            i--;
        }
    }

    /// <summary>
    /// Returns the first door entry for the edge, or null; it does not check that the edge still
    /// holds a door.
    /// </summary>
    public DoorData DoorDataForEdge(int edgeIndex) {
        for(int i = 0; i < DoorData.Count; i++) {
            DoorData data = DoorData[i];
            if(data.EdgeIndex != edgeIndex) { continue; }
            return data;
        }
        return null;
    }

    /// <summary>
    /// Returns the first window entry for the edge, or null.
    /// </summary>
    public WindowData WindowDataForEdge(int edgeIndex) {
        for(int i = 0; i < WindowData.Count; i++) {
            WindowData data = WindowData[i];
            if(data.EdgeIndex != edgeIndex) { continue; }
            return data;
        }
        return null;
    }

    /// <summary>
    /// Get-or-create; a new loot entry has a null LootId and the default TacticsItems value.
    /// </summary>
    public TacticsLootData GetLootDataForCell(CellData cell) {
        for(int i = 0; i < LootDataList.Count; i++) {
            TacticsLootData data = LootDataList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            return data;
        }
        TacticsLootData newData = new TacticsLootData();
        newData.X = cell.PositionX;
        newData.Y = cell.PositionY;
        LootDataList.Add(newData);
        return newData;
    }

    /// <summary>
    /// Removes only the first loot entry on the cell.
    /// </summary>
    public void RemoveLootFromCell(CellData cell) {
        for(int i = 0; i < LootDataList.Count; i++) {
            TacticsLootData data = LootDataList[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            LootDataList.RemoveAt(i);
            break;
        }
    }

    /// <summary>
    /// Get-or-create; a new spawn point starts with MaxSpawns 5, while the parameterless
    /// constructor alone would leave it at 0.
    /// </summary>
    public EnemySpawnPointData GetEnemySpawnPointData(CellData cell) {
        for(int i = 0; i < EnemySpawnPoints.Count; i++) {
            EnemySpawnPointData data = EnemySpawnPoints[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            return data;
        }

        EnemySpawnPointData newData = new EnemySpawnPointData() {
            X = cell.PositionX,
            Y = cell.PositionY,
            MaxSpawns = 5
        };
        EnemySpawnPoints.Add(newData);

        return newData;
    }

    /// <summary>
    /// Removes every spawn point on the cell.
    /// </summary>
    public void RemoveEnemySpawnPointData(CellData cell) {
        for(int i = 0; i < EnemySpawnPoints.Count; i++) {
            EnemySpawnPointData data = EnemySpawnPoints[i];
            if(data.X != cell.PositionX) { continue; }
            if(data.Y != cell.PositionY) { continue; }
            EnemySpawnPoints.RemoveAt(i);
            i--;
        }
    }

    /// <summary>
    /// Runs after the grid changes size. It drops door and window entries whose edge is now outside
    /// the grid, fills any door or window edge that lacks data from the snapshot, deletes data on
    /// edges that are no longer doors or windows, trims enemy paths, and drops every cell entry
    /// that lies outside the new size.
    /// </summary>
    public void CleanUpAfterResize(BattleGrid grid) {

        // Only the upper bounds are tested: an entry whose decoded edge has X >= gridSizeX or Y >=
        // gridSizeY is removed, and the loop steps back so nothing is skipped.
        for(int i = 0; i < DoorData.Count; i++) {
            DoorData data = DoorData[i];
            EdgePosition pos = grid.GetEdgeByIndex(data.EdgeIndex);
            if(pos.X >= grid.gridSizeX || pos.Y >= grid.gridSizeY) {
                DoorData.RemoveAt(i);
                i--;
            }
        }

        // The n-th door edge, if it lacks data, takes the settings of the n-th door collected
        // before the resize, so both passes must walk edges in the same index order.
        int doorDataIndex = 0;
        for(int i = 0; i < grid.Edges.Length; i++) {
            DoorData data = DoorDataForEdge(i);
            if(grid.Edges[i] == EdgeTypes.DoorClosed || grid.Edges[i] == EdgeTypes.DoorOpen) {
                if(data == null) {
                    // Precondition: the snapshot must hold at least as many entries as there are
                    // door edges up to this one; if the resized grid has more door edges than were
                    // collected, this index is out of range and throws.
                    DoorData doorToCopy = tempDoorData[doorDataIndex];
                    DoorData.Add(new DoorData() {
                        EdgeIndex = i,
                        IsGenerated = doorToCopy.IsGenerated,
                        MeshIndex = doorToCopy.MeshIndex,
                        Direction = doorToCopy.Direction,
                        OpensFromBehind = doorToCopy.OpensFromBehind
                    });
                }
                // Counts every door edge, including those that already had data, so positions stay
                // aligned with the snapshot order.
                doorDataIndex++;
            } else {
                // The edge is no longer a door, so its leftover entry is removed.
                if(data != null) {
                    DoorData.Remove(data);
                    data = null;
                }
            }
        }

        for(int i = 0; i < WindowData.Count; i++) {
            WindowData data = WindowData[i];
            EdgePosition pos = grid.GetEdgeByIndex(data.EdgeIndex);
            if(pos.X >= grid.gridSizeX || pos.Y >= grid.gridSizeY) {
                WindowData.RemoveAt(i);
                i--;
            }
        }

        // Mirrors the door pass: the n-th window edge without data copies IsGenerated and
        // MeshIndex from the n-th collected window.
        int windowDataIndex = 0;
        for(int i = 0; i < grid.Edges.Length; i++) {
            WindowData data = WindowDataForEdge(i);
            if(grid.Edges[i] == EdgeTypes.WindowClosed || grid.Edges[i] == EdgeTypes.WindowOpen) {
                if(data == null) {
                    WindowData windowToCopy = tempWindowData[windowDataIndex];
                    WindowData.Add(new WindowData() {
                        EdgeIndex = i,
                        IsGenerated = windowToCopy.IsGenerated,
                        MeshIndex = windowToCopy.MeshIndex
                    });
                }
                windowDataIndex++;
            } else {
                if(data != null) {
                    WindowData.Remove(data);
                    data = null;
                }
            }
        }

        // Walks backwards so removing enemy i does not shift enemies not yet visited. Path points
        // outside the grid are trimmed first; the whole enemy is then dropped if its source cell
        // is outside. Example on a 10 by 10 grid: a path through 9:4 and 10:4 keeps 9:4, and an
        // enemy whose source is 10:2 is removed.
        for(int i = EnemyDataList.Count - 1; i > -1; i--) {
            for(int j = 0; j < EnemyDataList[i].Actions.Count; j++) {
                EnemyData.Action action = EnemyDataList[i].Actions[j];
                for(int k = action.Path.Count - 1; k > -1; k--) {
                    if(action.Path[k].PositionX >= grid.gridSizeX || action.Path[k].PositionY >= grid.gridSizeY) {
                        action.Path.RemoveAt(k);
                    }
                }
            }
            if(EnemyDataList[i].EnemySource.PositionX >= grid.gridSizeX || EnemyDataList[i].EnemySource.PositionY >= grid.gridSizeY) {
                EnemyDataList.RemoveAt(i);
            }
        }

        // The remaining lists use a forward scan with i-- after each RemoveAt, for the same
        // reason.
        for(int i = 0; i < CopDataList.Count; i++) {
            CopData data = CopDataList[i];
            if(data.X >= grid.gridSizeX || data.Y >= grid.gridSizeY) {
                CopDataList.RemoveAt(i);
                i--;
            }
        }

        for(int i = 0; i < LootDataList.Count; i++) {
            TacticsLootData data = LootDataList[i];
            if(data.X >= grid.gridSizeX || data.Y >= grid.gridSizeY) {
                LootDataList.RemoveAt(i);
                i--;
            }
        }

        for(int i = 0; i < CameraFeedList.Count; i++) {
            TacticsCameraFeedData data = CameraFeedList[i];
            if(data.X >= grid.gridSizeX || data.Y >= grid.gridSizeY) {
                CameraFeedList.RemoveAt(i);
                i--;
            }
        }

        for(int i = 0; i < LightSwitchList.Count; i++) {
            TacticsLightSiwtchData data = LightSwitchList[i];
            if(data.X >= grid.gridSizeX || data.Y >= grid.gridSizeY) {
                LightSwitchList.RemoveAt(i);
                i--;
            }
        }

        for(int i = 0; i < HostageList.Count; i++) {
            TacticsHostageData data = HostageList[i];
            if(data.X >= grid.gridSizeX || data.Y >= grid.gridSizeY) {
                HostageList.RemoveAt(i);
                i--;
            }
        }

        for(int i = 0; i < BombList.Count; i++) {
            TacticsBombData data = BombList[i];
            if(data.X >= grid.gridSizeX || data.Y >= grid.gridSizeY) {
                BombList.RemoveAt(i);
                i--;
            }
        }

        for(int i = 0; i < SwitchList.Count; i++) {
            SwitchData data = SwitchList[i];
            if(data.X >= grid.gridSizeX || data.Y >= grid.gridSizeY) {
                SwitchList.RemoveAt(i);
                i--;
            }
        }

        for(int i = 0; i < EnemySpawnPoints.Count; i++) {
            EnemySpawnPointData data = EnemySpawnPoints[i];
            if(data.X >= grid.gridSizeX || data.Y >= grid.gridSizeY) {
                EnemySpawnPoints.RemoveAt(i);
                i--;
            }
        }

    }

    /// <summary>
    /// Moves all data by the number of cells added on each axis. Door and window positions are
    /// encoded in an edge index, so they are recomputed through the grid instead of offset, and
    /// enemies shift their own data.
    /// </summary>
    public void ShiftData(BattleGrid grid, int addedCellsX, int addedCellsY) {
        for(int i = 0; i < DoorData.Count; i++) {
            DoorData[i].EdgeIndex = grid.ShiftEdgeIndex(DoorData[i].EdgeIndex, addedCellsX, addedCellsY);
        }

        for(int i = 0; i < WindowData.Count; i++) {
            WindowData[i].EdgeIndex = grid.ShiftEdgeIndex(WindowData[i].EdgeIndex, addedCellsX, addedCellsY);
        }

        for(int i = 0; i < EnemyDataList.Count; i++) {
            EnemyDataList[i].ShiftData(addedCellsX, addedCellsY);
        }

        // Cell entries are offset directly: with 2 cells added on X, a cop at 3:1 moves to 5:1.
        for(int i = 0; i < CopDataList.Count; i++) {
            CopDataList[i].X += addedCellsX;
            CopDataList[i].Y += addedCellsY;
        }

        for(int i = 0; i < LootDataList.Count; i++) {
            LootDataList[i].X += addedCellsX;
            LootDataList[i].Y += addedCellsY;
        }

        for(int i = 0; i < CameraFeedList.Count; i++) {
            CameraFeedList[i].X += addedCellsX;
            CameraFeedList[i].Y += addedCellsY;
        }

        for(int i = 0; i < LightSwitchList.Count; i++) {
            LightSwitchList[i].X += addedCellsX;
            LightSwitchList[i].Y += addedCellsY;
        }

        for(int i = 0; i < HostageList.Count; i++) {
            HostageList[i].X += addedCellsX;
            HostageList[i].Y += addedCellsY;
        }

        for(int i = 0; i < BombList.Count; i++) {
            BombList[i].X += addedCellsX;
            BombList[i].Y += addedCellsY;
        }

        for(int i = 0; i < SwitchList.Count; i++) {
            SwitchList[i].X += addedCellsX;
            SwitchList[i].Y += addedCellsY;
        }

        for(int i = 0; i < EnemySpawnPoints.Count; i++) {
            EnemySpawnPoints[i].X += addedCellsX;
            EnemySpawnPoints[i].Y += addedCellsY;
        }
    }

    /// <summary>
    /// For each door edge, in index order, stores the existing entry itself (a reference, not a
    /// copy) or a default entry if none exists, so CleanUpAfterResize can pair the n-th door edge
    /// with the n-th snapshot item.
    /// </summary>
    public void CollectDoorDataBeforeResize(BattleGrid grid) {
        tempDoorData.Clear();
        for(int i = 0; i < grid.Edges.Length; i++) {
            if(grid.Edges[i] == EdgeTypes.DoorClosed || grid.Edges[i] == EdgeTypes.DoorOpen) {
                DoorData data = DoorDataForEdge(i);
                if(data != null) {
                    tempDoorData.Add(data);
                } else {
                    tempDoorData.Add(new DoorData() { EdgeIndex = i });
                }
            }
        }
    }

    /// <summary>
    /// Same snapshot for window edges, stored in the same ascending edge order.
    /// </summary>
    public void CollectWindowDataBeforeResize(BattleGrid grid) {
        tempWindowData.Clear();
        for(int i = 0; i < grid.Edges.Length; i++) {
            if(grid.Edges[i] == EdgeTypes.WindowClosed || grid.Edges[i] == EdgeTypes.WindowOpen) {
                WindowData data = WindowDataForEdge(i);
                if(data != null) {
                    tempWindowData.Add(data);
                } else {
                    tempWindowData.Add(new WindowData() { EdgeIndex = i });
                }
            }
        }
    }

    /// <summary>
    /// Brings the lists in line with the grid before the data is gathered: enemy, cop and loot
    /// entries are kept only where the cell still holds that content, and door and window data is
    /// added or removed to match the edge types. Camera feeds, light switches, hostages, bombs,
    /// switches and spawn points are not touched here.
    /// </summary>
    public void CleanUpForDataCollection(BattleGrid grid) {

        // remove enemy and cop data that's not on the grid any longer
        for(int i = 0; i < EnemyDataList.Count; i++) {
            // A null cell, meaning the coordinates are off the grid, or a cell whose content is no
            // longer Enemy, drops the entry.
            EnemyData enemyData = EnemyDataList[i];
            CellData enemyCell = grid.GetCellBy2DCoords(enemyData.EnemySource.PositionX, enemyData.EnemySource.PositionY);
            if(enemyCell == null || enemyCell.Content != CellContent.Enemy) {
                EnemyDataList.RemoveAt(i);
                i--;
            }
        }

        for(int i = 0; i < CopDataList.Count; i++) {
            CopData copData = CopDataList[i];
            CellData copCell = grid.GetCellBy2DCoords(copData.X, copData.Y);
            if(copCell == null || copCell.Content != CellContent.Cop) {
                CopDataList.RemoveAt(i);
                i--;
            }
        }

        // create new door data if any
        for(int i = 0; i < grid.Edges.Length; i++) {
            // New door edges get a default entry with only EdgeIndex set.
            DoorData data = DoorDataForEdge(i);
            if(grid.Edges[i] == EdgeTypes.DoorClosed || grid.Edges[i] == EdgeTypes.DoorOpen) {
                if(data == null) {
                    DoorData.Add(new DoorData() { EdgeIndex = i });
                }
            }
        }

        // remove door data on edges that don't have doors any longer
        for(int i = 0; i < DoorData.Count; i++) {
            DoorData data = DoorData[i];
            // Checked before indexing Edges, so a stale index beyond the array never throws.
            if(data.EdgeIndex >= grid.Edges.Length) {
                DoorData.RemoveAt(i);
                i--;
                continue;
            }

            // Any other edge type means the door was removed, so the entry goes.
            EdgeTypes edge = grid.Edges[data.EdgeIndex];
            if(edge != EdgeTypes.DoorClosed && edge != EdgeTypes.DoorOpen) {
                DoorData.RemoveAt(i);
                i--;
            }
        }

        // create new window data if any
        for(int i = 0; i < grid.Edges.Length; i++) {
            WindowData data = WindowDataForEdge(i);
            if(grid.Edges[i] == EdgeTypes.WindowClosed || grid.Edges[i] == EdgeTypes.WindowOpen) {
                if(data == null) {
                    WindowData.Add(new WindowData() { EdgeIndex = i });
                }
            }
        }

        // remove window data on edges that don't have windows any longer
        for(int i = 0; i < WindowData.Count; i++) {
            WindowData data = WindowData[i];
            if(data.EdgeIndex >= grid.Edges.Length) {
                WindowData.RemoveAt(i);
                i--;
                continue;
            }

            EdgeTypes edge = grid.Edges[data.EdgeIndex];
            if(edge != EdgeTypes.WindowClosed && edge != EdgeTypes.WindowOpen) {
                WindowData.RemoveAt(i);
                i--;
            }
        }

        // remove loot from cells without loot
        for(int i = 0; i < LootDataList.Count; i++) {
            // Loot data survives only on cells whose content is still Loot.
            TacticsLootData lootData = LootDataList[i];
            CellData lootCell = grid.GetCellBy2DCoords(lootData.X, lootData.Y);
            if(lootCell == null || lootCell.Content != CellContent.Loot) {
                LootDataList.RemoveAt(i);
                i--;
            }
        }

    }

    /// <summary>
    /// Empties the placement lists; SwitchList and the two resize snapshots are left as they are.
    /// </summary>
    public void Clear() {
        EnemyDataList.Clear();
        CopDataList.Clear();
        DoorData.Clear();
        WindowData.Clear();
        LootDataList.Clear();
        CameraFeedList.Clear();
        LightSwitchList.Clear();
        HostageList.Clear();
        BombList.Clear();
        EnemySpawnPoints.Clear();
    }

}

/// <summary>
/// Door settings for one grid edge; every field except EdgeIndex is carried over when the grid is
/// resized.
/// </summary>
[Serializable]
public class DoorData {
    public int EdgeIndex;
    public bool IsGenerated;
    public int MeshIndex;
    public bool OpensFromBehind;
    public int Direction;
}

/// <summary>
/// Window settings for one grid edge; IsGenerated and MeshIndex are carried over on resize.
/// </summary>
[Serializable]
public class WindowData {
    public int EdgeIndex;
    public bool IsGenerated;
    public int MeshIndex;
}

/// <summary>
/// SlotIndex is set by CreateNewCopData to the lowest index not already in use.
/// </summary>
[Serializable]
public class CopData {
    public int X;
    public int Y;
    public int SlotIndex;
}

/// <summary>
/// Loot placed on one cell.
/// </summary>
[Serializable]
public class TacticsLootData {
    public int X;
    public int Y;
    public string LootId;
    public TacticsItems Item;
}

/// <summary>
/// Light switch placed on a cell, with a room id and a scene object reference.
/// </summary>
[Serializable]
public class TacticsLightSiwtchData {
    public int X;
    public int Y;
    public int RoomId;
    public GameObject ObjectInScene;
}

/// <summary>
/// Camera feed placed on a cell, with a room id and a scene object reference.
/// </summary>
[Serializable]
public class TacticsCameraFeedData {
    public int X;
    public int Y;
    public int RoomId;
    public GameObject ObjectInScene;
}

/// <summary>
/// Hostage position in cell coordinates.
/// </summary>
[Serializable]
public class TacticsHostageData {
    public int X;
    public int Y;
}

/// <summary>
/// Bomb position in cell coordinates.
/// </summary>
[Serializable]
public class TacticsBombData {
    public int X;
    public int Y;
}

/// <summary>
/// A switch on cell X/Y with a separate target cell; ShiftData moves only X/Y, not the target.
/// </summary>
[Serializable]
public class SwitchData {
    public int X;
    public int Y;
    public int TargetX;
    public int TargetY;
    public GameObject SwitchObject;
    public GameObject ObjectToTurnOn;
    public bool OneUse;
    public string Id;
    public string SoundEffect;
}

/// <summary>
/// Enemy spawn point on a cell, with a mesh choice and a spawn cap.
/// </summary>
[Serializable]
public class EnemySpawnPointData {
    public int X;
    public int Y;
    public int MeshIndex;
    public int MaxSpawns;

    /// <summary>
    /// Leaves MaxSpawns at 0; GetEnemySpawnPointData sets 5 for entries it creates.
    /// </summary>
    public EnemySpawnPointData() {

    }

    /// <summary>
    /// Copy constructor: copies all four fields from data.
    /// </summary>
    public EnemySpawnPointData(EnemySpawnPointData data) {
        this.X = data.X;
        this.Y = data.Y;
        this.MeshIndex = data.MeshIndex;
        this.MaxSpawns = data.MaxSpawns;
    }

}
