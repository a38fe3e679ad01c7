/*
 * Stats tooltip that fills its stats panel from the given cop when details are shown.
 */
using UnityEngine;

public class CopStatsTooltip : CopTooltipBase
{
    [SerializeField]
    private UnitStatsUI StatsUI;

    public override void ShowDetails(Employee cop)
    {
        base.ShowDetails(cop);

        StatsUI.Initialize(cop);
    }

}
