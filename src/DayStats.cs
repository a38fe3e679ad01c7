/// <summary>
/// Holds one day's counters and turns them into tabs. GetCount maps each enum value to its counter,
/// and GetTabs multiplies that count by the matching per-stat rate from GameParametersDatabase; for
/// example, 3 arrests at rate 2 give 6, while TacticsFailed uses TacticsFailPenalty.
/// CheckTabsEarned sums GetTabs over every type. A negative total from day 8 on extends Jack's
/// losing streak, and any other result resets it. Only a positive total is added to the global
/// tabs. An unknown type throws, and Clear zeroes every counter.
/// </summary>
public class DayStats
{
    public int CriminalsArrested { get; set; }
    public int CriminalsKilled { get; set; }
    public int GuiltyVerdicts { get; set; }
    public int GangsDestroyed { get; set; }
    public int CrimesIgnored { get; set; }
    public int InvestigationsIgnored { get; set; }
    public int CriminalsEscaped { get; set; }

    public int CopsInjured { get; set; }
    public int CopsDied { get; set; }
    public int CiviliansDied { get; set; }
    public int TacticsFailed { get; set; }

    public int GetCount(DayStatTypes t)
    {
        switch (t)
        {
            case DayStatTypes.CriminalsArrested: return CriminalsArrested;
            case DayStatTypes.CriminalsKilled: return CriminalsKilled;
            case DayStatTypes.GuiltyVerdicts: return GuiltyVerdicts;
            case DayStatTypes.GangsDestroyed: return GangsDestroyed;
            case DayStatTypes.CrimesIgnored: return CrimesIgnored;
            case DayStatTypes.InvestigationsIgnored: return InvestigationsIgnored;
            case DayStatTypes.CriminalsEscaped: return CriminalsEscaped;

            case DayStatTypes.CopsInjured: return CopsInjured;
            case DayStatTypes.CopsDied: return CopsDied;
            case DayStatTypes.CiviliansDied: return CiviliansDied;
            case DayStatTypes.TacticsFailed: return TacticsFailed;

            default: throw new System.Exception("Invalid day stat type: " + t);
        }
    }

    public int GetTabs(DayStatTypes t)
    {
        int count = GetCount(t);
        int tabs = 0;

        switch (t)
        {
            case DayStatTypes.CriminalsArrested: tabs = GameParametersDatabase.Instance.CriminalsArrestedTabs; break;
            case DayStatTypes.CriminalsKilled: tabs = GameParametersDatabase.Instance.CriminalsKilledTabs; break;
            case DayStatTypes.GuiltyVerdicts: tabs = GameParametersDatabase.Instance.GuiltyVerdictsTabs; break;
            case DayStatTypes.GangsDestroyed: tabs = GameParametersDatabase.Instance.GangsDestroyedTabs; break;
            case DayStatTypes.CrimesIgnored: tabs = GameParametersDatabase.Instance.CrimesIgnoredTabs; break;
            case DayStatTypes.InvestigationsIgnored: tabs = GameParametersDatabase.Instance.InvestigationsIgnoredTabs; break;
            case DayStatTypes.CriminalsEscaped: tabs = GameParametersDatabase.Instance.CriminalsEscapedTabs; break;

            case DayStatTypes.CopsInjured: tabs = GameParametersDatabase.Instance.CopsInjuredTabs; break;
            case DayStatTypes.CopsDied: tabs = GameParametersDatabase.Instance.CopsDiedTabs; break;
            case DayStatTypes.CiviliansDied: tabs = GameParametersDatabase.Instance.CiviliansDiedTabs; break;
            case DayStatTypes.TacticsFailed: tabs = GameParametersDatabase.Instance.TacticsFailPenalty; break;

            default: throw new System.Exception("Invalid day stat type: " + t);
        }
        return count * tabs;
    }

    public void CheckTabsEarned()
    {
        // calculate tabs earned
        int tabsEarned = 0;
        // Relies on DayStatTypes values running from 0 up to NumStats without gaps.
        for (int i = 0; i < (int)DayStatTypes.NumStats; i++)
        {
            tabsEarned += GetTabs((DayStatTypes)i);
        }


        // count consecutive losing days
        if (tabsEarned < 0 && GameManager.State.Day >= 8)
        {
            GameManager.State.Jack.LosingTabsDaysInARow++;
        }
        else
        {
            GameManager.State.Jack.LosingTabsDaysInARow = 0;
        }


        // add earned tabs to the total
        if (tabsEarned > 0)
        {
            GameSettings.Current.GlobalStats.TabsEarned += tabsEarned;
        }
   
    }

    public void Clear()
    {
        CriminalsArrested = 0;
        CriminalsKilled = 0;
        GuiltyVerdicts = 0;
        GangsDestroyed = 0;
        CrimesIgnored = 0;
        InvestigationsIgnored = 0;
        CriminalsEscaped = 0;
        CopsInjured = 0;
        CopsDied = 0;
        CiviliansDied = 0;
        TacticsFailed = 0;
    }
}
