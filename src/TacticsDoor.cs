/*
 * Drives an animated door standing on one grid edge. Initialize looks up the edge, places and
 * turns the door depending on the edge beside it, snaps already-open doors open and works out the
 * cell from which a back door opens. CanBeOpened checks a unit's cell against those rules, while
 * Open, Break and Close pick an animator trigger and store a callback that the animator fires back
 * through OnActionEnded. Only one callback is held at a time, so starting a new action replaces
 * any pending one.
 */
using UnityEngine;
using System;

public class TacticsDoor : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;

    private BattleGrid grid;
    private EdgePosition edge;
    /// <summary>
    /// Pending completion handler, set by Open, Close and Break and consumed once by OnActionEnded.
    /// </summary>
    private Action callback;

    /// <summary>
    /// The one cell a back door can be opened from, filled by GetOpenPosition.
    /// </summary>
    private int openX;
    private int openY;

    public bool IsBackDoor { get; private set; }

    public int EdgeIndex { get; private set; } //used for saving and loading in tactics saves

    public void Initialize(BattleGrid grid, int edgeIndex, bool canBeOpenedFromBehind, int direction)
    {
        this.grid = grid;
        EdgeIndex = edgeIndex;
        edge = grid.GetEdgeByIndex(edgeIndex);
        this.transform.position = edge.GetWorldPosition3D();
        // S edges run along grid x; the edge one step lower in x decides whether the door
        // turns 180 degrees.
        if (edge.Direction == EdgeDirection.S)
        {
            //left side left edge (grid co-ord x-axis)
            //check type for to left as height-wise edges stick to "+x" axis
            var left = grid.Edges[grid.GetEdgeIndex(edge.X - 1, edge.Y, edge.Direction)];
            // A neighbouring edge that is a door, None, or any low blockage, fence or wall turns
            // the door to face the other way.
            if (EdgeIsNotGood(left))
            {
                //rotate 180 instead
                this.transform.rotation = Quaternion.Euler(0f, 180f, 0);
            }
            else
            {
                this.transform.rotation = Quaternion.identity;
            }
        }
        else
        {
            var left = grid.Edges[grid.GetEdgeIndex(edge.X, edge.Y - 1, edge.Direction)];
            if (EdgeIsNotGood(left))
            {
                this.transform.rotation = Quaternion.Euler(0f, 90f, 0);
            }
            else
            {
                this.transform.rotation = Quaternion.Euler(0f, -90f, 0);
            }
        }

        var type = grid.Edges[edgeIndex];
        // Open is given a point offset by (1, 0, 1) from the door so it can choose a side: with
        // identity rotation the door faces +z, the vector from that point to the door is (-1, 0,
        // -1) at 135 degrees to forward, and the right-hand trigger plays.
        if (type == EdgeTypes.DoorOpen)
        {
            //no animation for already open doors
            Open(transform.position + new Vector3(1, 0, 1), null);
        }

        IsBackDoor = canBeOpenedFromBehind;
        // Direction values other than 0 to 3 throw from here.
        GetOpenPosition(direction);
    }

    public bool CanBeOpened(int unitX, int unitY)
    {
        // A back door opens only from the one cell recorded by GetOpenPosition.
        if (IsBackDoor)
        {
            return unitX == openX && unitY == openY;
        }

        if (edge.Direction == EdgeDirection.S)
        {
            // For an S edge at (4, 2) the door opens from (4, 2) or (4, 1), the two cells it
            // separates.
            return unitX == edge.X && (unitY == edge.Y || unitY == edge.Y - 1);
        }

        // Other edges separate cells along x, so an edge at (4, 2) accepts (4, 2) and (3, 2).
        return unitY == edge.Y && (unitX == edge.X || unitX == edge.X - 1);
    }

    public void Open(Vector3 unitPosition, Action callback)
    {
        this.callback = callback;

        //figure out whether the unit is on the left or right of the door
        var unitDoorDiff = transform.position - unitPosition;
        var doorFwd = transform.forward;
        // The vector from the unit to the door is compared with the door's forward axis; below 90
        // degrees the two point roughly the same way.
        var angle = Vector3.Angle(unitDoorDiff, doorFwd);
        if (angle < 90)
        {
            //we are infront of the door (the side we're facing)
            var leftOfDoorCell = GetCellToLeft();
            // A missing or passable cell beside the door lets the full swing play; a blocked one
            // switches to the 90 variant of the trigger.
            if (leftOfDoorCell == null || leftOfDoorCell.IsPassable)
            {
                Animator.SetTrigger("OpenLeft");
            }
            else
            {
                Animator.SetTrigger("OpenLeft90");
            }
        }
        else
        {
            //we are behind the door (back side)
            var rightOfDoorCell = GetCellToRight();
            if (rightOfDoorCell == null || rightOfDoorCell.IsPassable)
            {
                Animator.SetTrigger("OpenRight");
            }
            else
            {
                Animator.SetTrigger("OpenRight90");
            }
        }
    }

    public void Close(Action callback)
    {
        this.callback = callback;
        Animator.SetTrigger("Close");
    }

    /// <summary>
    /// Chooses a side exactly as Open does, but plays the matching break triggers.
    /// </summary>
    public void Break(Vector3 unitPosition, Action callback)
    {
        this.callback = callback;

        //figure out whether the unit is on the left or right of the door
        var unitDoorDiff = transform.position - unitPosition;
        var doorFwd = transform.forward;
        var angle = Vector3.Angle(unitDoorDiff, doorFwd);
        if (angle < 90)
        {
            //we are infront of the door (the side we're facing)
            var leftOfDoorCell = GetCellToLeft();
            if (leftOfDoorCell == null || leftOfDoorCell.IsPassable)
            {
                Animator.SetTrigger("BreakLeft");
            }
            else
            {
                Animator.SetTrigger("BreakLeft90");
            }
        }
        else
        {
            //we are behind the door (back side)
            var rightOfDoorCell = GetCellToRight();
            if (rightOfDoorCell == null || rightOfDoorCell.IsPassable)
            {
                Animator.SetTrigger("BreakRight");
            }
            else
            {
                Animator.SetTrigger("BreakRight90");
            }
        }
    }

    public void OnActionEnded() //called by the door animator
    {
        // The handler is cleared before it runs, so a callback that starts another door action
        // keeps the new handler it sets.
        var callback = this.callback;
        this.callback = null;
        callback?.Invoke();
    }

    /// <summary>
    /// Picks the cell beside the edge on the door's left, using the sign of the forward axis to
    /// tell which way the door was turned; callers treat a null result like a passable cell.
    /// </summary>
    private CellData GetCellToLeft()
    {
        var forward = transform.forward;
        if (edge.Direction == EdgeDirection.S)
        {
            if (forward.z > 0)
            {
                return grid.GetCellBy2DCoords(edge.X - 1, edge.Y);
            }
            else
            {
                return grid.GetCellBy2DCoords(edge.X + 1, edge.Y - 1);
            }
        }
        else
        {
            if (forward.x > 0)
            {
                return grid.GetCellBy2DCoords(edge.X, edge.Y + 1);
            }
            else
            {
                return grid.GetCellBy2DCoords(edge.X - 1, edge.Y - 1);
            }
        }
    }

    /// <summary>
    /// Mirror of GetCellToLeft for the right-hand side, with the same dependence on the forward
    /// sign.
    /// </summary>
    private CellData GetCellToRight()
    {
        var forward = transform.forward;
        if (edge.Direction == EdgeDirection.S)
        {
            if (forward.z > 0)
            {
                return grid.GetCellBy2DCoords(edge.X - 1, edge.Y - 1);
            }
            else
            {
                return grid.GetCellBy2DCoords(edge.X + 1, edge.Y);
            }
        }
        else
        {
            if (forward.x > 0)
            {
                return grid.GetCellBy2DCoords(edge.X - 1, edge.Y + 1);
            }
            else
            {
                return grid.GetCellBy2DCoords(edge.X, edge.Y - 1);
            }
        }
    }

    private void GetOpenPosition(int direction)
    {
        // Maps the direction code to the cell a back door opens from; for an edge at (4, 2), code
        // 0 gives (4, 1), code 1 gives (3, 2), and codes 2 and 3 give (4, 2).
        switch (direction)
        {
            case 0: //south east
                openX = edge.X;
                openY = edge.Y - 1;
                break;
            case 1: //north west
                openX = edge.X - 1;
                openY = edge.Y;
                break;
            case 2: //north east
                openX = edge.X;
                openY = edge.Y;
                break;
            case 3: //south west
                openX = edge.X;
                openY = edge.Y;
                break;
            default:
                throw new System.Exception("Invalid door direction: " + direction);
        }
    }

    private bool EdgeIsNotGood(EdgeTypes left)
    {
        return left == EdgeTypes.DoorClosed
            || left == EdgeTypes.DoorOpen
            || left == EdgeTypes.None
            || left == EdgeTypes.LowBlockage
            || left == EdgeTypes.LowFence
            || left == EdgeTypes.LowWall;
    }
}
