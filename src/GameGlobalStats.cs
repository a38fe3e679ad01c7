/// <summary>
/// Serializable counters for money earned, tabs earned and the best cop.
/// </summary>
[System.Serializable]
public class GameGlobalStats
{
    public int MoneyEarned { get; set; }
    public int TabsEarned { get; set; }
    public int BestCop { get; set; }
}
