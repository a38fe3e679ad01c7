/// <summary>
/// Holds leaderboard row data and the single board identifier. Also a contract that uploads a score
/// with detail values and fetches a count of entries, both through callbacks.
/// </summary>
public struct LeaderboardItem
{
    public string UserName;
    public bool IsPlayer;
    public int Rank;
    public int Score;
    public int[] Details;
}

public enum Leaderboards
{
    SandboxDaysSurvived
}

public interface ILeaderboardService
{
    bool IsInitialized { get; }
    void UploadScore(Leaderboards leaderboard, int score, int[] scoreDetails, System.Action<bool> callback);
    void ResetScores();
    void GetScores(Leaderboards leaderboard, int count, System.Action<LeaderboardItem[]> callback);
}
