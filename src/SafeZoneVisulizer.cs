/*
 * Creates one inactive tile per safe-zone cell in Initialize, then switches all of them on or off
 * in Update whenever ShouldBeVisible differs from the last state it applied.
 */
using UnityEngine;
using System.Collections.Generic;

public class SafeZoneVisulizer : MonoBehaviour
{
    [SerializeField]
    private GameObject SafeZoneCell;

    private Battle battle;

    public bool ShouldBeVisible { get; set; }

    private bool visible = false;

    private List<GameObject> cells = new List<GameObject>();
    public void Initialize(Battle battle)
    {
        this.battle = battle;

        for(int i=0; i< battle.Battleground.Grid.SafeZoneCells.Count; i++)
        {
            CellData cell = battle.Battleground.Grid.cells[battle.Battleground.Grid.SafeZoneCells[i]];
            // Each tile is offset by this object's position, rotated 90 degrees about x, and
            // scaled to CellData.CellSize.
            GameObject newSafeZoneCell = Instantiate(SafeZoneCell, cell.PositionWorldSpace3D + transform.position, Quaternion.Euler(90, 0, 0));
            newSafeZoneCell.transform.localScale = new Vector3(CellData.CellSize,CellData.CellSize,CellData.CellSize);
            newSafeZoneCell.transform.SetParent(transform, true);
            newSafeZoneCell.SetActive(false);
            cells.Add(newSafeZoneCell);
        }

        // visible starts false, so setting this true makes the first Update switch every tile on.
        ShouldBeVisible = true;
    }

    private void Update()
    {
        if (battle == null)
        {
            return;
        }

        Cop unit = battle.PhaseController.PlayerPhase.SelectedUnit;
        // Tiles change only on a change of ShouldBeVisible, not every frame.
        if (ShouldBeVisible == visible)
        {
            return;
        }

        visible = ShouldBeVisible;

        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].SetActive(visible);
        }
    }
}
