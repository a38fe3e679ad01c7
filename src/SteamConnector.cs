using System;
using System.Linq;
using UnityEngine;
using Steamworks;

/// <summary>
/// Connects achievements from the game to steam platform.
/// </summary>
public class SteamConnector : MonoBehaviour, IAchievementService
{
    /// <summary>
    /// App id passed to RestartAppIfNecessary in non-debug builds.
    /// </summary>
    const uint SteamAppId = 0u;

    //Provides a userFriendly name from steam.
    public static string UserName
    {
        // Calls Steam directly; it requires Steam to be initialised.
        get { return SteamFriends.GetPersonaName(); }
    }

    Callback<UserStatsReceived_t> userStatsReceivedCallback;
    Callback<UserStatsStored_t> userStatsStoredCallback;
    Callback<UserAchievementStored_t> userAchievementStoredCallback;
    Callback<GameOverlayActivated_t> gameOverlayActivatedCallback;
    /// <summary>
    /// requestedStats: stats have been requested. storedStats: unsent changes exist. statsValid:
    /// stats have arrived from Steam.
    /// </summary>
    bool requestedStats;
    bool storedStats;
    bool statsValid;
    private CGameID m_GameID;

    /// <summary>
    /// Unlocks achievement on steam if it is not done yet.
    /// </summary>
    /// <param name="achievement"></param>
    void IAchievementService.UnlockAchievement(Achievements achievement)
    {
        try {
            // Exceptions are logged and not rethrown, so one failing service does not stop
            // AchievementsManager from reaching the others.
            UnlockAchievementInternal(achievement);
        } catch (Exception ex) {
            Debug.LogError("Error while unlocking achievenement: " + ex.Message);
        }
    }

    void IAchievementService.ResetAchievements()
    {
        try
        {
            ResetStatsInternal();
        }
        catch (Exception ex)
        {
            Debug.LogError("Error while resetting achievements: " + ex.Message);
        }
    }

    /// <summary>
    /// Steam progress is not reported; this call is ignored.
    /// </summary>
    void IAchievementService.SetGameProgress(float completionPercent)
    {
    }

    void OnEnable()
    {
        // Only non-debug builds enforce launching through the Steam client.
        if(!Debug.isDebugBuild)
            ValidateApp();

        // Without Steam nothing is registered, so AchievementsManager will not call this
        // connector.
        if (!SteamManager.Initialized)
            return;
        
        // Cache the GameID for use in the Callbacks
        m_GameID = new CGameID(SteamUtils.GetAppID());

        Debug.Log("Welcom steam user: " + SteamFriends.GetPersonaName());
        Debug.Log("game ID: " + m_GameID.m_GameID);

        // Callback objects are kept in fields so they stay alive and keep receiving events.
        userStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        userStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        userAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        gameOverlayActivatedCallback = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

        requestedStats = false;
        statsValid = false;

        // Registers on every enable; enabling the object again adds it to the list once more.
        AchievementsManager.RegisterService(this);
    }

    // The Update method will run after the object has been enabled.
    void Update()
    {
        // Stats are requested first, and changes are sent only after Steam has delivered them.
        if (!SteamManager.Initialized)
            return;

        // Get info from Steam
        if (!requestedStats)
        {
            // Is Steamworks Initialized?
            if (!SteamManager.Initialized)
            {
                requestedStats = true;
                return;
            }
            // If the request fails, requestedStats stays false and the request is retried next
            // frame.
            bool bSuccess = SteamUserStats.RequestCurrentStats();
            requestedStats = bSuccess;
        }

        // Store changes to Steam so they persist after the game is closed.
        if (!statsValid)
            return;
        // storedStats set by an unlock means a store is still pending.
        if (storedStats)
        {
            bool bSuccess = SteamUserStats.StoreStats();
            storedStats = !bSuccess;  // if this failed, we never sent anything to the server, try again later
        }
    }

    /// <summary>
    /// Prevents launching game outside the steam client.
    /// </summary>
    private void ValidateApp() {
        try {
            // Returns true when the game was started outside Steam; Steam relaunches it and this
            // copy quits.
            if (SteamAPI.RestartAppIfNecessary(new AppId_t(SteamAppId))) {
                Application.Quit();
                return;
            }
        } catch (DllNotFoundException e) {
            // A missing native library also ends the game.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);
            Application.Quit();
        }
    }
    /// <summary>
    /// Privatly used within the connector, sets achievements and syncs them with steam server.
    /// The sync is delayed so it will get executed later when the engine is ready to process it.
    /// </summary>
    /// <param name="achievement">The achievement to unlock</param>
    private void UnlockAchievementInternal(Achievements achievement)
    {
        // Only marks the achievement locally; Update sends it to Steam on a later frame once stats
        // are valid.
        SteamUserStats.SetAchievement(achievement.ToString());
        storedStats = true;
    }

    /// <summary>
    /// Privatly used to reset stats within the connector.
    /// </summary>
    private void ResetStatsInternal() {

        // Passing true resets achievements as well as stats; the stats are then requested again so
        // the local copy matches.
        SteamUserStats.ResetAllStats(true);
        SteamUserStats.RequestCurrentStats();
    }


    /// <summary>
    /// Handles the stats and achievements received from Steam.
    /// </summary>
    void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                statsValid = true;

                // Checks that each Achievements enum name exists on Steam, so each enum name must
                // match the Steam achievement id exactly.
                foreach (var achievementName in Enum.GetNames(typeof(Achievements)))
                {
                    // The result is used only to detect unknown names; the achieved value is
                    // ignored.
                    bool ret = SteamUserStats.GetAchievement(achievementName, out bool achieved);
                    if(ret) {
                        continue;
                    }
                    Debug.LogWarning(
                        "SteamUserStats.GetAchievement failed for Achievement " +
                        achievementName + "\nIs it registered in the Steam Partner site?");
                }

            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    // callback from the asynchronous storestat handler 
    // calls either k_EResultInvalidParam or k_EResultOk in response to a 
    // successful call to SteamUserStats.StoreStats(), meaning the data has been successfully persisted on the server.
    void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                // A fake success result for this app makes OnUserStatsReceived accept it and mark
                // stats valid again.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    // callback from SteamUserStats.SetAchievement
    void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // A max progress of zero marks a full unlock rather than a progress update.
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName +
            "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    void OnGameOverlayActivated(GameOverlayActivated_t param)
    {
        // Pauses only when the overlay opens; closing it does not resume the game.
        if(param.m_bActive == 1)
        PauseMenuActivator.OnGameOverlayActivated();
    }
}
