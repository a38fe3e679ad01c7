/*
 * Implements the leaderboard service on Steamworks, where requests complete asynchronously through
 * CallResults created in Initialize. Initialize must run before the other members, since those
 * fields are null until then. FindLeaderboards looks up Leaderboards enum values by name one at a
 * time, each lookup started from the previous result, and stores found handles in
 * leaderboardHandles. Uploads and score downloads resolve a stored handle and start the Steam
 * call. They keep the caller's callback in a field that the matching result handler takes, clears
 * and invokes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Steamworks;

public class SteamLeaderboardManager : ILeaderboardService
{
	/// <summary>
	/// Keeps registration with LeaderboardsManager to once if Initialize runs again.
	/// </summary>
	private Boolean registered;
	private Boolean foundLeaderboards;
	private CallResult<LeaderboardFindResult_t> findLeaderboardCallback;
	/// <summary>
	/// Board whose lookup is in flight, so OnLeaderboardFound knows which key to store; null
	/// between lookups.
	/// </summary>
	private Leaderboards? boardToFind = null;
	/// <summary>
	/// Continuation that starts the next lookup; set only while the current board is not the last
	/// enum value.
	/// </summary>
	private Action leaderboardCallback;
	private Action<Boolean> uploadScoreCallback;
	private Action<LeaderboardItem[]> scoresCallback;
	private CallResult<LeaderboardScoresDownloaded_t> leaderboardScoresDownloaded;
	private CallResult<LeaderboardScoreUploaded_t> leaderboardScoreUploaded;
	private System.Array boards = Enum.GetValues(typeof(Leaderboards));

	private Dictionary<Leaderboards, SteamLeaderboard_t> leaderboardHandles = new Dictionary<Leaderboards, SteamLeaderboard_t>();

	public void Initialize()
	{
		if (!this.registered)
		{
			this.registered = true;
			LeaderboardsManager.RegisterService(this);
		}
		this.findLeaderboardCallback = CallResult<LeaderboardFindResult_t>.Create(new CallResult<LeaderboardFindResult_t>.APIDispatchDelegate(this.OnLeaderboardFound));
		this.leaderboardScoresDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(new CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate(this.OnLeaderboardScoresDownloaded));
		this.leaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(new CallResult<LeaderboardScoreUploaded_t>.APIDispatchDelegate(this.OnLeaderboardScoreUploaded));
	}

	public void FindLeaderboards()
	{
		// The flag is set before the first lookup, so later calls never restart the chain, even if
		// lookups failed.
		if (foundLeaderboards)
			return;
		foundLeaderboards = true;
		FindLeaderboardRecursive(Leaderboards.SandboxDaysSurvived);
	}

	private void FindLeaderboardRecursive(Leaderboards leaderboard)
	{
		this.boardToFind = leaderboard;
		SteamAPICall_t handle = SteamUserStats.FindLeaderboard(leaderboard.ToString());
		this.findLeaderboardCallback.Set(handle, new CallResult<LeaderboardFindResult_t>.APIDispatchDelegate(this.OnLeaderboardFound));

		// The last element of Enum.GetValues ends the chain; for any other board the continuation
		// increments the enum value, so lookups follow the numeric values from SandboxDaysSurvived
		// onward.
		var isLast = (Leaderboards)boards.GetValue(boards.Length - 1) == leaderboard;

		if (!isLast)
		{
			this.leaderboardCallback = () =>
			{
				leaderboard = ++leaderboard;
				FindLeaderboardRecursive(leaderboard);
			};
		}
	}

	private void OnLeaderboardFound(LeaderboardFindResult_t param, Boolean failure)
	{
		if (param.m_bLeaderboardFound == 0 || failure)
			Debug.LogError("Leaderboard '" + this.boardToFind + "'could not be found");
		else
		{
			Debug.Log("Leaderboard id='" + this.boardToFind + "' found");
			leaderboardHandles[this.boardToFind.Value] = param.m_hSteamLeaderboard;
		}

		// The continuation is taken and cleared before it runs, because running it starts the next
		// lookup, which stores a new one.
		this.boardToFind = null;
		Action callback = this.leaderboardCallback;
		this.leaderboardCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	#region ILeaderboardService

	Boolean ILeaderboardService.IsInitialized
	{
		get { return true; }
	}

	void ILeaderboardService.UploadScore(Leaderboards leaderboard, Int32 score, Int32[] scoreDetails, Action<Boolean> callback)
	{
		this.uploadScoreCallback = callback;

		SteamLeaderboard_t target = this.GetLeaderboardHandle(leaderboard);

		// KeepBest keeps the stored score unless the new one is better; the details count is the
		// array length, or 0 when null.
		var handle = SteamUserStats.UploadLeaderboardScore(target, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, scoreDetails, (scoreDetails != null) ? (scoreDetails.Length) : (0));
		// Passing null keeps the OnLeaderboardScoreUploaded handler given in Initialize.
		this.leaderboardScoreUploaded.Set(handle, null);
	}

	void ILeaderboardService.ResetScores()
	{
		// ForceUpdate overwrites each found board's entry with score 0 and no details; no results
		// are awaited.
		var scoreDetails = new Int32[3];
		foreach (var item in leaderboardHandles)
			SteamUserStats.UploadLeaderboardScore(item.Value, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, 0, scoreDetails, 0);
	}

	void ILeaderboardService.GetScores(Leaderboards leaderboard, Int32 count, Action<LeaderboardItem[]> callback)
	{
		this.scoresCallback = callback;

		var target = this.GetLeaderboardHandle(leaderboard);

		// Requests a window around the player: count 5 gives -2 to 2, the player's row with two
		// above and two below.
		var handle1 = SteamUserStats.DownloadLeaderboardEntries(target, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -((count - 1) / 2), (count - 1) / 2);
		this.leaderboardScoresDownloaded.Set(handle1, null);
	}

	private void RaiseScoresCallback(LeaderboardItem[] entries)
	{
		Action<LeaderboardItem[]> callback = this.scoresCallback;
		this.scoresCallback = null;
		if (callback != null)
		{
			callback(entries);
		}
	}

	private void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, Boolean bIOFailure)
	{
		Debug.Log("[" + LeaderboardScoresDownloaded_t.k_iCallback + " - LeaderboardScoresDownloaded] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_hSteamLeaderboardEntries + " -- " + pCallback.m_cEntryCount);

		if (bIOFailure)
		{
			// An I/O failure passes null to the callback, while a successful request with no
			// entries passes an empty array.
			RaiseScoresCallback(null);
		}
		else
		{
			var leaderboardItems = new List<LeaderboardItem>();
			var leaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
			var count = pCallback.m_cEntryCount;

			LeaderboardEntry_t entry;
			for (var i = 0; i < count; i++)
			{
				var scoreDetails = new Int32[3];
				var result = SteamUserStats.GetDownloadedLeaderboardEntry(leaderboardEntries, i, out entry, scoreDetails, 3);
				// Up to three detail values are read per entry, and entries the call rejects are
				// dropped; the player's row is found by matching persona name to
				// SteamConnector.UserName.
				if (result)
					leaderboardItems.Add(new LeaderboardItem
					{
						UserName = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser),
						IsPlayer = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser) == SteamConnector.UserName,
						Rank = entry.m_nGlobalRank,
						Score = entry.m_nScore,
						Details = scoreDetails
					});
			}

			RaiseScoresCallback(leaderboardItems.ToArray());
		}
	}

	private void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t param, Boolean bIOFailure)
	{
		Debug.Log("[" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " + param.m_bSuccess + " -- " + param.m_hSteamLeaderboard + " -- " + param.m_nScore + " -- " + param.m_bScoreChanged + " -- " + param.m_nGlobalRankNew + " -- " + param.m_nGlobalRankPrevious);
		Action<Boolean> callback = this.uploadScoreCallback;
		this.uploadScoreCallback = null;
		if (callback != null)
		{
			callback(param.m_bSuccess == 1);
		}
	}

	private SteamLeaderboard_t GetLeaderboardHandle(Leaderboards leaderboard)
	{
		SteamLeaderboard_t result;
		if (!leaderboardHandles.TryGetValue(leaderboard, out result))
		{
			// A board whose lookup failed or has not finished only logs here; the default handle
			// is returned and still passed to Steam.
			Debug.LogError("Leaderboard '" + leaderboard + "' is not found yet.");
		}

		return result;
	}

	#endregion
}
