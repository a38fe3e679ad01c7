using UnityEngine;

using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Static owner of the live GameState and the loaded GameSave; every day transition goes through
/// here so the flags below stay in step with the state object.
/// </summary>
public static class GameManager
{
    public static event Action OnDayEnd;

    public static event Action OnGameOver;

    public static GameState State { get { return state; } }

    private static GameState state;

    private static bool loadingGame;
    private static bool dayInitialized;
    /// <summary>
    /// Guards InitializeNewDay and InitializeDebugGame against re-entry; it is set before and
    /// cleared after each initialization.
    /// </summary>
    private static bool initializing;
    private static bool dayStarted;

    /// <summary>
    /// Gets a value indicating whether the game is initialized or not.
    /// </summary>
    /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
    public static bool GameInitialized { get { return dayInitialized; } }

    /// <summary>
    /// Gets a value indicating whether this instance can load days.
    /// </summary>
    /// <value><c>true</c> if this instance can load days; otherwise, <c>false</c>.</value>
    public static bool CanLoadDays { get { return GameSave != null && GameSave.FinishedDays.Count > 0; } }

    /// <summary>
    /// Gets a value indicating whether this instance can continue game.
    /// </summary>
    /// <value><c>true</c> if this instance can continue game; otherwise, <c>false</c>.</value>
    public static bool CanContinueGame { get { return GameSave != null && (GameSave.DayZero.HasProgress || GameSave.FinishedDays.Count > 0); } }

    public static GameSave GameSave { get; private set; }

    public static void TryLoadingProgress(Action<StorageResults> callback)
    {
        // The callback may run later than this method returns; GameSave is only replaced inside
        // it, so callers reading GameSave right after this call may still see the old save.
        global::GameSave.Load((save, result) =>
            {
                GameSave = save;
                if (callback != null)
                    callback(result);
            });
    }

    /// <summary>
    /// Starts the a new game, wiping the game save
    /// </summary>
    public static void NewGame()
    {
        Debug.Log("New game");
        GameSave = new GameSave();
        state = new GameState();
        state.InitializeNewDay(false, 0);
    }

    public static void NewGameDayZero()
    {
        initializing = true;
        state = new GameState();
        state.InitializeNewDay(false, -1);
        dayInitialized = true;
        dayStarted = false;
        initializing = false;
    }

    public static void InitializeColdOpen()
    {
        initializing = true;
        if (state != null)
        {
            GameOver();
        }

        GameSave = new GameSave();
        state = new GameState();
        state.InitializeNewDay(true, -1);

        dayInitialized = true;
        initializing = false;
        dayStarted = false;
    }

    /// <summary>
    /// Loads the game.
    /// </summary>
    /// <param name="day">Day.</param>
    public static void LoadGame(int day = -1)
    {
        // loadingGame is only cleared on the success path below; an early return when there are no
        // days to load leaves it set, and later calls then return at once.
        if (loadingGame)
            return;

        loadingGame = true;

        if (!CanLoadDays)
            return;

        if (day == -1)
        {
            // Deep copies keep the live state from mutating the stored finished day, so a replay
            // can start from the saved snapshot again.
            state = GameSave.LastDay.GetDeepCopy();
        }
        else
        {
            // The indexer returns null when no finished day matches, so the day must already be in
            // FinishedDays.
            state = GameSave[day].GetDeepCopy();

            //If we are loading a day we need to remove the progress done today
            for (int i = GameSave.FinishedDays.Count - 1; i >= 0; i -= 1)
            {
                if (GameSave.FinishedDays[i].Day > day)
                {
                    GameSave.FinishedDays.RemoveAt(i);
                }
                else
                {
                    break;
                }
            }
        }

        // Lets the sub-managers rebuild their links after the copy, which goes through XML.
        state.OnDeserialization();
        dayInitialized = true;
        loadingGame = false;
    }

    /// <summary>
    /// Executed when the game is over
    /// </summary>
    public static void GameOver()
    {
        // Listeners run while state is still set, so they can read the ending game before it is
        // cleared.
        if (OnGameOver != null)
            OnGameOver();

        dayInitialized = false;
        state = null;
        dayStarted = false;
    }

    public static void JumpToDay(int day)
    {
        if (state == null)
        {
            // With no state, the save must be loaded first; the day is only initialized once the
            // load callback fires, whatever its result.
            TryLoadingProgress(result =>
                {
                    InitializeNewDay(day);
                });
        }
        else
        {
            GameOver();
            InitializeNewDay(day);
        }
    }

    public static void InitializeDebugGame()
    {
        if (initializing)
            return;

        initializing = true;

        Debug.LogWarning("ONLY FOR DBUG: Forcefully Starting/loading the game. This should not happen in normal gameplay.");

        // The empty callback does not wait for the load; CanLoadDays below sees whatever GameSave
        // holds at that moment.
        TryLoadingProgress(result =>
            {

            });

        if (CanLoadDays)
        {
            LoadGame();
            // LoadGame restores the last finished day, so this advances to the day after it.
            state.InitializeNewDay(false, -1);
        }
        else
        {
            NewGame();
        }

        dayInitialized = true;
        initializing = false;
        dayStarted = false;
    }

    /// <summary>
    /// Initializes a new day at the start of the level
    /// </summary>
    public static void InitializeNewDay(int overrideDay = -1)
    {
        if (initializing)
            return;

        initializing = true;

        if (state == null)
        {
            // As in the debug path, the load is not awaited; when the callback is deferred,
            // NewGame runs and wipes GameSave.
            TryLoadingProgress(result =>
                {
                });

            if (CanLoadDays)
            {
                LoadGame();
            }
            else
            {
                NewGame();
            }
        }

        // overrideDay of -1 means advance normally; any other value forces that day number.
        state.InitializeNewDay(false, overrideDay);
        dayInitialized = true;
        initializing = false;
        dayStarted = false;
    }

    /// <summary>
    /// Starts a day that has been previously initialized with <see cref="InitializeNewDay"/>
    /// </summary>
    public static void StartTheDay()
    {
        state.StartTheDay();
        TimeScale = 1.0f;
        dayStarted = true;
        IsPaused = false;
        // Formats the event name with three digits, e.g. day 7 becomes Day007.
        MyAnalytics.CustomEvent($"Day{state.Day:000}");
    }

    /// <summary>
    /// Concludes the day encapsulated on the current GameState
    /// </summary>
    public static void EndTheDay()
    {
        // Makes ending idempotent, so a second call does not end the day or raise OnDayEnd twice.
        if (!dayStarted)
            return;

        dayStarted = false;
        State.EndTheDay();

        if (OnDayEnd != null)
            OnDayEnd();
    }

    public static void SaveGame(bool dayZeroSave, bool isRetry, Action<StorageResults> callback)
    {
        try
        {
            if (!dayZeroSave)
            {
                // Concludes before copying so the stored snapshot holds the concluded day; a
                // day-zero save stores no finished day and only writes DayZero progress.
                state.ConcludeTheDay();
                GameSave.FinishedDays.Add(state.GetDeepCopy());
            }
            GameSave.Save(isRetry, callback);
        }
        catch (Exception e)
        {
            Debug.LogError("Error trying to save the game:" + e.ToString());
            // Failures here are reported through the callback as OtherError rather than thrown to
            // the caller.
            callback(StorageResults.OtherError);
        }
    }

    public static byte[] GetSaveForBugReport()
    {
        var bytes = GameSave.GetBytes();
        return bytes;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is paused.
    /// </summary>
    /// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
    public static bool IsPaused { get; set; }

    /// <summary>
    /// Gets a value indicating whether the day has officially started or not.
    /// </summary>
    /// <value><c>true</c> if this instance day started; otherwise, <c>false</c>.</value>
    public static bool DayStarted { get { return dayStarted; } }

    public static float TimeScale { get; set; }

    public static bool ShowingTutorial { get; set; }

    public static void UpdateDay()
    {
        if (!dayStarted || IsPaused || state == null)
            return;

        // Scaled game time; a TimeScale of 0 freezes the clock without pausing.
        state.UpdateDay(Time.deltaTime * TimeScale);
    }
}
