/*
 * A trap on a grid cell that never blocks movement; it starts active and hidden, and Close or
 * Disarm deactivate it and empty its grid cell so the cell no longer holds the trap.
 */
using UnityEngine;

public class TacticsTrap : TacticsObject
{
    [SerializeField]
    private Animator Animator;

    private Battleground battleground;

    public static readonly Color OutlineColor = new Color(0.675f, 0.17f, 0.17f, 1);

    public bool IsActive { get; set; }

    public override bool BlocksCell
    {
        get
        {
            return false;
        }
    }

    public override bool CanUnitStopOnCell
    {
        get
        {
            return true;
        }
    }

    public void Initialize(Battleground battleground, CellData cell)
    {
        this.battleground = battleground;
        GridX = cell.PositionX;
        GridY = cell.PositionY;
        transform.position = cell.PositionWorldSpace3D;
        IsActive = true;
        IsVisible = false;
    }

    public void Close()
    {
        gameObject.SetActive(true);
        // Shows the object with an opaque white colour and plays the closing animation before the
        // trap is marked inactive.
        SetColor(new Color(1, 1, 1, 1));
        Animator.SetTrigger("Close");
        IsActive = false;
        battleground.Grid.cells[battleground.Grid.GetCellIndex(GridX, GridY)].Content = CellContent.None;
    }

    public void Disarm()
    {
        IsActive = false;
        // Disarming reveals the trap and blinks its outline.
        IsVisible = true;
        // The object may be inactive, and a coroutine starts only on an active one.
        gameObject.SetActive(true);
        StartCoroutine(ShowBlinkingOutline(OutlineColor));
        battleground.Grid.cells[battleground.Grid.GetCellIndex(GridX, GridY)].Content = CellContent.None;
    }
}
