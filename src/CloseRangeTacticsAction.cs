/*
 * Base class for actions aimed at a nearby target. A target counts as close when the grid reports
 * the two cells clear-connected, and by default the cop must not be carrying a unit.
 */
using UnityEngine;

public abstract class CloseRangeTacticsAction : TacticsAction
{
    public CloseRangeTacticsAction(Cop cop, Battle battle) :
        base(cop, battle)
    {
    }

    public bool TargetIsCloseRange
    {
        get { return target != null && battle.grid.AreClearConnected(Cop.GridX, Cop.GridY, target.GridX, target.GridY); }
    }

    public bool TargetIsRightNextCell
    {
        get { return TargetIsCloseRange && IsRightNextCell(target, Cop); }
    }

    public override bool IsAvailable
    {
        get { return Cop.CarryingUnit == null && TargetIsCloseRange; }
    }

    private bool IsRightNextCell(TacticsObject target, Cop cop)
    {
        // Manhattan distance must be exactly 1, so diagonal neighbours (distance 2) do not count.
        return Mathf.Abs(target.GridX - cop.GridX) + Mathf.Abs(target.GridY - cop.GridY) == 1;
    }
}
