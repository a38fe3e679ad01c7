/*
 * Static front for one leaderboard service: registering replaces any earlier service, and uploads,
 * resets and score queries are forwarded to it. With nothing registered, calls log an error and
 * pass callbacks a failure result, false or null. Two helpers pack score detail integers into
 * bytes and back, four bytes per value in BitConverter's machine byte order.
 */
using System;
using UnityEngine;

public class LeaderboardsManager
{
    public const int DetailsCount = 3;

    private static ILeaderboardService service;

    public static bool IsSupported
    {
        get { return service != null && service.IsInitialized; }
    }

    public static void RegisterService(ILeaderboardService newService)
    {
        service = newService;
    }

    public static void UploadScore(Leaderboards leaderboard,
                                   int score,
                                   int[] details,
                                   Action<bool> callback)
    {
        if (service == null)
        {
            Debug.LogError("No leaderboard service initialized.");
            // The caller still gets a false result through the callback; a null callback is
            // skipped.
            if (callback != null)
                callback(false);
            return;
        }

        service.UploadScore(leaderboard, score, details, callback);
        Debug.Log("Uploaded score: " + score + " to leaderbord: " + leaderboard);
    }

    public static void ResetScores()
    {
        if (service == null) {
            Debug.LogError("No leaderboard service initialized.");
            return;
        }
        service.ResetScores();
        Debug.Log("Reset all leaderboard scores.");
    }

    public static void GetScores(Leaderboards leaderboard,
                                 int count,
                                 Action<LeaderboardItem[]> callback)
    {
        if (service == null)
        {
            Debug.LogError("No leaderboard service initialized.");
            if (callback != null)
                callback(null);
            return;
        }
        service.GetScores(leaderboard, count, callback);
    }

    public static byte[] DetailsToBytes(int[] scoreDetails)
    {
        if (scoreDetails == null)
            return null;

        // Each int takes sizeof(int) = 4 bytes, so three details give a 12-byte array with the
        // values in order.
        var bytes = new byte[scoreDetails.Length * sizeof(int)];

        for (int i = 0; i < scoreDetails.Length; i++)
        {
            var detailsByteArray = BitConverter.GetBytes(scoreDetails[i]);

            // copy the detail's bytes into the result array
            for (int j = 0; j < sizeof(int); j++)
            {
                bytes[i * sizeof(int) + j] = detailsByteArray[j];
            }
        }
        return bytes;
    }

    public static int[] BytesToDetails(byte[] bytes, uint count = 12)
    {
        if (bytes == null)
            return null;

        // count is a byte count: the default 12 gives 12 / 4 = 3 ints, matching DetailsCount, and
        // a remainder under 4 is dropped; bytes must hold that many, or BitConverter.ToInt32
        // throws.
        var scoreDetails = new int[count / sizeof(int)];

        for (int i = 0; i < scoreDetails.Length; i++)
        {
            scoreDetails[i] = BitConverter.ToInt32(bytes, i * sizeof(int));
        }

        return scoreDetails;
    }
}
