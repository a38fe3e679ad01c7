/*
 * Previews the route from the selected cop to a hovered cell. A PathFinder search gives the path
 * nodes and a distance, the distance becomes the action points shown by SelectedCell, the smoothed
 * path is drawn with the LineRenderer, and a fading cop figure at the last cell shows the cover it
 * would get there. The roof over the hovered cell is hidden while that cell is previewed. Between
 * OnCopStartedMoving and OnCopFinishedMoving, Update lowers the shown action points once enough
 * distance is covered, and UpdatePath trims the nodes already walked. The SmoothPath is created in
 * Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathVisualizer : MonoBehaviour
{
    [SerializeField]
    private LineRenderer Line;

    [SerializeField]
    private SelectedCell SelectedCell;

    private Battle battle;
    /// <summary>
    /// Filled by PathFinder.Search and trimmed in place by UpdatePath; the same list is reused for
    /// every search.
    /// </summary>
    private List<CellData> pathNodes = new List<CellData>();
    /// <summary>
    /// Last cell and unit that were drawn, used to skip repeated calls; HidePath resets
    /// previousCell.
    /// </summary>
    private CellData previousCell;
    private TacticsUnit previousUnit;
    private SmoothPath path;
    private int actionPoints;
    private Cop cop;
    /// <summary>
    /// The roof this visualizer has made invisible, restored when the hovered cell moves under
    /// another roof or the path is hidden.
    /// </summary>
    private TacticsRoof roof;

    private Vector3[] positions;
    private UnitCover cover;
    private PathVisualizerHead fullCoverMale, fullCoverFemale, halfCoverMale, halfCoverFemale;

    public void Initialize(Battle battle)
    {
        this.battle = battle;
    }

    public void ShowPathTo(CellData selectedCell)
    {
        if(selectedCell == null)
        {
            HidePath();
            return;
        }

        Cop unit = battle.PhaseController.PlayerPhase.SelectedUnit;
        if(unit.HasActionPoints && !unit.IsMoving && !unit.IsExecutingAction)
        {
            // The same cell for the same unit leaves the current drawing as it is; only HidePath
            // clears previousCell to allow a redraw.
            if (selectedCell == previousCell && unit == previousUnit)
            {
                return;
            }


            // The roof is updated before the destination checks, so it is hidden even when no path
            // is drawn afterwards.
            UpdateRoof(selectedCell);

            previousCell = selectedCell;
            previousUnit = unit;

            CellData currentCell = battle.Battleground.Grid.GetCellBy2DCoords(unit.GridX, unit.GridY);
            // The search is capped at two moves. With MaxMoveDistance 6, three action points give
            // 6 * 2 = 12 and one action point gives 6.
            int maxSearch = unit.MaxMoveDistance * Mathf.Min(unit.ActionPoints, 2);

            bool canUseCell = battle.Battleground.CanUnitStopOnCell(selectedCell.PositionX, selectedCell.PositionY);

            // A cell where the unit cannot stop is still accepted as a destination when it holds
            // an object that is not visible.
            if (!canUseCell)
            {
                TacticsObject obj = battle.Battleground.GetObjectInCell(selectedCell.PositionX, selectedCell.PositionY);
                if (obj != null && obj.IsVisible == false)
                {
                    canUseCell = true;
                }
            }

            if (canUseCell)
            {
                float totalDistance = battle.Battleground.PathFinder.Search(currentCell, selectedCell, maxSearch, false, pathNodes);
                // A total distance of zero or less is treated as no path, and the preview is
                // hidden.
                if (totalDistance > 0)
                {
                    actionPoints = PathFinder.GetActionPoints(totalDistance, unit.MaxMoveDistance);
                    SelectedCell.SetActionPoints(actionPoints);
                    // The same node list is smoothed again for the line; SelectedCell shows the
                    // action points worked out just above.
                    path.Initialize(pathNodes, 0, 0, 0);
                    ShowPath(path);
                    ShowCopAtTheEnd();
                }
                else
                {
                    HidePath();
                }
            }
            else
            {
                HidePath();
            }
        }
    }

    public void OnCopStartedMoving(Cop cop)
    {
        this.cop = cop;
    }

    public void OnCopFinishedMoving()
    {
        this.cop = null;
    }

    private void Update()
    {
        if(cop == null)
        {
            return;
        }

        // The threshold is 1.4 times MaxMoveDistance. With MaxMoveDistance 6, the display drops
        // from 2 to 1 after 8.4 units moved, and because actionPoints becomes 1 this happens only
        // once per move.
        if(cop.UnitController.DistanceMoved >= cop.MaxMoveDistance * 1.4f && actionPoints > 1)
        {
            //Cop has done distance to be showed one action point
            actionPoints = 1;
            SelectedCell.SetActionPoints(1);
        }
    }

    private void UpdateRoof(CellData selectedCell)
    {
        BattleGrid grid = battle.Battleground.Grid;

        // CellRoofAreas is indexed by the flat cell index and gives the roof area index for that
        // cell.
        int roofIdx = grid.CellRoofAreas[grid.GetCellIndex(selectedCell.PositionX, selectedCell.PositionY)];

        TacticsRoof newRoof = battle.Battleground.GetRoof(roofIdx);
        // Hovering under the same roof changes nothing, so the roof is not toggled on every cell
        // change.
        if(newRoof == roof)
        {
            return;
        }

        // The previously hidden roof is made visible again before another one is considered.
        if (roof != null)
        {
            roof.SetVisibility(true);
            roof = null;
        }

       
        // Only a roof that is currently visible gets hidden and remembered, so restoring it later
        // cannot show a roof this class did not hide.
        if (newRoof == null || !newRoof.IsVisible)
        {
            return;
        }

        roof = newRoof;
        roof.SetVisibility(false);
    }

    public void HidePath()
    {
        // Forgets the drawn cell, so the next ShowPathTo draws again, also for the same cell.
        previousCell = null;
        actionPoints = 0;
        SelectedCell.SetActionPoints(0);
        // Deactivating this GameObject removes the drawn line.
        gameObject.SetActive(false);
        HideCop();

        if (roof != null)
        {
            roof.SetVisibility(true);
            roof = null;
        }
    }

    /// <summary>
    /// Hides the cop figure and forgets the roof without making it visible again, so that roof
    /// stays hidden.
    /// </summary>
    public void DestinationSelected()
    {
        HideCop();
        roof = null;
    }

    private void HideCop()
    {
        if (fullCoverMale != null)
        {
            fullCoverMale.Hide();
        }
        if (halfCoverMale != null)
        {
            halfCoverMale.Hide();
        }
        if (fullCoverFemale != null)
        {
            fullCoverFemale.Hide();
        }
        if (halfCoverFemale != null)
        {
            halfCoverFemale.Hide();
        }
    }

    /// <summary>
    /// Each node after the first that matches the cell under position cuts off the nodes before it.
    /// For nodes A, B, C, D with the cop on C, RemoveRange(0, 2) leaves C, D.
    /// </summary>
    public void UpdatePath(Vector3 position)
    {
        CellData selectedCell = battle.Battleground.Grid.GetCellByWorldCoords(position);

        for (int i = 1; i < pathNodes.Count; i++)
        {
            if (pathNodes[i].PositionX == selectedCell.PositionX && pathNodes[i].PositionY == selectedCell.PositionY)
            {
                pathNodes.RemoveRange(0, i);
            }
        }

        // With fewer than two nodes there is no segment left to draw.
        if (pathNodes.Count < 2)
        {
            HidePath();
            return;
        }

        path.Initialize(pathNodes, 0, 0, 0);
        ShowPath(path);
    }

    private void Start()
    {
        path = new SmoothPath();
    }

    private void ShowPath(SmoothPath path)
    {
        gameObject.SetActive(true);

        // The buffer only grows; positionCount is set to path.Count, so the line uses the first
        // path.Count entries.
        if (positions == null || positions.Length < path.Count)
        {
            positions = new Vector3[path.Count];
        }

        List<Vector2> nodes = path.GetNodes();

        for (int i = 0; i < path.Count; i++)
        {
            // Each Vector2 node becomes a Vector3 with x and y kept and z set to 0.
            positions[i] = nodes[i];
        }

        Line.positionCount = path.Count;
        Line.SetPositions(positions);
    }

    private void ShowCopAtTheEnd()
    {
        if (pathNodes.Count < 2)
        {
            HideCop();
            return;
        }

        //Show where cop will duck
        if (cover == null)
        {
            // Created once on first use and reused for every later preview.
            cover = new UnitCover(null, battle);
        }

        CellData lastCell = pathNodes[pathNodes.Count - 1];
        CellData previousLastCell = pathNodes[pathNodes.Count - 2];

        //Cover vector should go toward enemies, so by reversing this vector it casts toward last cell
        Vector3 coverVector = (lastCell.PositionWorldSpace3D - previousLastCell.PositionWorldSpace3D).normalized;

        // Cover is evaluated at the last cell, using the direction of the final step between the
        // last two nodes.
        cover.UpdateForPosition(lastCell.PositionX, lastCell.PositionY, coverVector, true, true);

        // The figure's position and facing are set from the last cell and the cover's
        // SuggestedDirection before Show applies the cover sprites.
        PathVisualizerHead head = GetCopObject(cover.IsInHalfCover && cover.IsInHalfCover);
        head.transform.position = lastCell.PositionWorldSpace3D;
        head.transform.forward = cover.SuggestedDirection;
        Cop selectedCop = battle.PhaseController.PlayerPhase.SelectedUnit;
        // With the AllCoversFull skill, every side that has cover is shown as full cover.
        head.Show(cover, lastCell.PositionX, lastCell.PositionY, selectedCop.Skills.Contains(TacticsSkills.AllCoversFull));
    }

    /// <summary>
    /// Chooses the figure by the selected cop's gender and the cover type. Each of the four prefabs
    /// is instantiated the first time it is needed, and the other cover variant of the same gender
    /// is hidden.
    /// </summary>
    private PathVisualizerHead GetCopObject(bool isHalfCovre)
    {
        Cop selectedCop = battle.PhaseController.PlayerPhase.SelectedUnit;
        bool isMale = selectedCop.EmployeeData.Gender == GenderTypes.Male;

        if (isHalfCovre)
        {
            if (isMale)
            {
                if (halfCoverMale == null)
                {
                    halfCoverMale = Instantiate(GameAssetBundleManager.LoadPrefab<PathVisualizerHead>(AssetCategory.TacticsShared, "CopMale HalfCover"));
                }

                if (fullCoverMale != null)
                {
                    fullCoverMale.Hide();
                }

                return halfCoverMale;
            }
            else
            {
                if (halfCoverFemale == null)
                {
                    halfCoverFemale = Instantiate(GameAssetBundleManager.LoadPrefab<PathVisualizerHead>(AssetCategory.TacticsShared, "CopFemale HalfCover"));
                }

                if (fullCoverFemale != null)
                {
                    fullCoverFemale.Hide();
                }

                return halfCoverFemale;
            }
        }
        else
        {
            if (isMale)
            {
                if (fullCoverMale == null)
                {
                    fullCoverMale = Instantiate(GameAssetBundleManager.LoadPrefab<PathVisualizerHead>(AssetCategory.TacticsShared, "CopMale FullCover"));
                }

                if (halfCoverMale != null)
                {
                    halfCoverMale.Hide();
                }

                return fullCoverMale;
            }
            else
            {
                if (fullCoverFemale == null)
                {
                    fullCoverFemale = Instantiate(GameAssetBundleManager.LoadPrefab<PathVisualizerHead>(AssetCategory.TacticsShared, "CopFemale FullCover"));
                }

                if (halfCoverFemale != null)
                {
                    halfCoverFemale.Hide();
                }

                return fullCoverFemale;
            }
        }
    }
}
