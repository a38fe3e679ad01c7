/// <summary>
/// Kinds of daily statistic. NumStats is last, so its value of 11 equals the number of entries
/// before it.
/// </summary>
public enum DayStatTypes
{
	CriminalsArrested,
	CriminalsKilled,
	GuiltyVerdicts,
	GangsDestroyed,
	CrimesIgnored,
	InvestigationsIgnored,
	CriminalsEscaped,
	CopsInjured,
	CopsDied,
	CiviliansDied,
	TacticsFailed,
	NumStats
}
