/*
 * Represents a bomb placed on a grid cell that units can stand on but that never blocks movement.
 * Initialize places it on its cell and clears both flags; TryToDiffuse or Exploded then settles
 * its outcome, and UpdateVisibility asks the battleground whether it has come into view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TacticsBomb : TacticsObject
{
    private Battle battle;

    public override bool BlocksCell
    {
        get { return false; }
    }

    public override bool CanUnitStopOnCell
    {
        get
        {
            return true;
        }
    }

    public bool IsDefused { get; private set; }
    public bool IsExploded { get; private set; }
    public Cop CopToDiffuse { get; private set; }

    public static readonly Color OutlineColor = new Color(0.675f, 0.17f, 0.17f, 1);

    public void Initialize(Battle battle, CellData cell)
    {
        this.battle = battle;

        GridX = cell.PositionX;
        GridY = cell.PositionY;
        if (SceneManager.GetActiveScene().name == "Church")
        {
            //Small position hack to make bombs appear above in-world cross
            var toAdd = new Vector3(0, 0, -0.9f);
            transform.position = cell.PositionWorldSpace3D + toAdd;
        }
        else
        {
            transform.position = cell.PositionWorldSpace3D;
        }
        

        transform.rotation = cell.ContentRotation;

        IsDefused = false;
        IsExploded = false;
    }

    public void TryToDiffuse(Cop cop)
    {
        CopToDiffuse = cop;
        // Random.value falls between 0 and 1, so a chance of 0.7 defuses on roughly seven tries in
        // ten; any failure marks the bomb exploded instead, and the cop is recorded either way.
        var success = (Random.value < cop.GetDiffuseBombChance());
        if (success)
        {
            IsDefused = true;
        }
        else
        {
            IsExploded = true;
        }
    }

    public void Exploded()
    {
        IsExploded = true;
    }

    public bool UpdateVisibility(Cop cop = null)
    {
        // Once visible the bomb is never re-checked, so true comes back only from the call where
        // it first becomes visible, which also starts the blinking outline.
        if (IsVisible)
        {
            return false;
        }

        var isVisible = battle.Battleground.IsObjectVisible(this);
        if (IsVisible == isVisible)
        {
            return false;
        }

        IsVisible = isVisible;

        if (IsVisible)
        {
            StartCoroutine(ShowBlinkingOutline(OutlineColor));
        }
        return IsVisible;
    }
}
