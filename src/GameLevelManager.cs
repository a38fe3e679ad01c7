/*
 * Switches scenes behind a screen fade and handles checkpoint saves. LoadLevel starts an
 * asynchronous load with activation held back. After the fade-out it runs the optional save, then
 * the caller's callback, then the activation, in that order, and IsLoading blocks a second load
 * meanwhile. Loading a scene that is not in the asset bundle list starts a coroutine that unloads
 * the tactics bundles once loading settles. The other public methods pick which scene to load and
 * what state setup runs just before it activates.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using System;

public class GameLevelManager
{
    public static bool IsLoading { get; private set; }

    public static void LoadMusicRoom()
    {
        int day = GameManager.State.Day;

        // These listed days play their own single track and go straight to the map, skipping the
        // music room.
        if (day == 1 || day == 19 || day == 31 || day == 33 || day == 36 || day == 39)
        {
            MusicManager.Instance.Play(RadioDatabase.Instance.GetSingleMusicId(day));
            LoadLevel("Map", false);
        }
        else if (GameManager.State.Day >= GameParametersDatabase.Instance.VinylStartDay)
        {
            LoadLevel("VinylRoom", false);
        }
        else
        {
            LoadLevel("RadioRoom", false);
        }
    }

    public static void LoadLevel(string levelName, bool checkpoint = false, System.Action beforeLoadCallback = null)
    {
        // A request made during a load is logged and dropped, not queued.
        if (IsLoading)
        {
            Debug.LogError("Still loading a scene, cannot start loading: " + levelName);
            return;
        }
        IsLoading = true;

        bool shouldUnloadTacticsBundles = false;
        AsyncOperation task = null;

        // The scene name is lowercased before the lookup, so names in the bundle list must be
        // lowercase.
        if (GameAssetBundleManager.AssetBundleScenes.Contains(levelName.ToLower()))
        {
            // If asset bundles should be used for this scene, load them and set the operation accordingly.
            GameAssetBundleManager.LoadAssetBundle(AssetCategory.TacticsShared);
            task = GameAssetBundleManager.LoadSceneAsync(levelName);
        }
        else
        {
            // Otherwise, load the scene in a standard fashion.
            shouldUnloadTacticsBundles = true;
            task = SceneManager.LoadSceneAsync(levelName);
        }

        // Hold the scene activation until the screen has faded out.
        task.allowSceneActivation = false;
        // Activation is re-enabled only inside the fade-out callback, after the save and
        // beforeLoadCallback have run.
        task.priority = 1;

        ScreenFade.FadeOut(() =>
        {
            SaveIfCheckpoint(checkpoint, () =>
            {
                if (beforeLoadCallback != null)
                {
                    beforeLoadCallback();
                }

                InputManager.CurrentMapCategory = InputMapCategories.Default;

                task.allowSceneActivation = true;
                CustomCursor.FadeIn();
                               
                // Only loads that do not use scene bundles release the tactics bundles.
                if (shouldUnloadTacticsBundles)
                {
                    CoroutineScheduler.RunCoroutine(UnloadTacticsBundles());
                }
                // Cleared as soon as activation is allowed, not when the new scene has finished
                // loading.
                IsLoading = false;
            });
        });
    }
    
    private static IEnumerator UnloadTacticsBundles()
    {
        // Wait until loading is completed, and then unload all tactics scene bundles.
        yield return new WaitWhile(() => IsLoading || GameAssetBundleManager.DoingAsyncLoad);
        // Each unload waits for IsLoading and any async bundle load to end, plus one extra frame,
        // so a bundle is not released while still in use.
        yield return null;
        GameAssetBundleManager.UnloadAllSceneBundles();

        // Wait until loading is completed, and then unload the shared tactics asset bundle.
        yield return new WaitWhile(() => IsLoading || GameAssetBundleManager.DoingAsyncLoad);
        yield return null;
        GameAssetBundleManager.UnloadAssetBundle(AssetCategory.TacticsShared);
    }

    static void SaveIfCheckpoint(bool checkpoint, System.Action callback)
    {
        if (!checkpoint)
        {
            callback();
            return;
        }

        // Progress is reported as a whole percentage with integer division; for example, day 7 of
        // 40 gives 700 / 40 = 17.
        SaveGame(false, false, () =>
        {
            // update news achievements
            AchievementsManager.SetGameProgress((GameManager.State.Day * 100) / GameParametersDatabase.Instance.NumDays);

            callback();
        });
    }

    public static void SaveGame(bool dayZeroSave, bool isRetry, System.Action callback)
    {
        ScreenFade.ShowSaveMessage();
        GameManager.SaveGame(dayZeroSave, isRetry, (StorageResults result) =>
        {
            ScreenFade.HideSaveMessage();
            if (result == StorageResults.Success)
            {
                callback();
            }
            else
            {
                string msg = Application.platform == RuntimePlatform.PS4 ? "SaveErrorMessagePS4" : "SaveErrorMessage";
                ScreenFade.ShowFullScreenMessage(TextDatabase.Localize(msg), TextDatabase.Localize("Retry"), TextDatabase.Localize("ContinueWithoutSave"), (int choice) =>
                {
                    ScreenFade.HideFullScreenMessage(() =>
                    {
                        // Choice 1 retries the save with isRetry set. Any other choice carries on
                        // without saving by calling the callback.
                        if (choice == 1)
                        {
                            SaveGame(dayZeroSave, true, callback);
                        }
                        else
                        {
                            callback();
                        }
                    });
                });
            }
        });
    }

    public static void LoadNewGame()
    {
        LoadLevel("ColdOpen", false, () =>
        {
            GameManager.NewGame();
        });
    }

    public static void LoadDay(int day)
    {
        // A day of -1 means the day from the last save, but only when saved days can be loaded.
        if (day == -1 && GameManager.CanLoadDays)
        {
            day = GameManager.GameSave.LastDay.Day;
        }

        string nextScene = "DayStart";
        if (!GameManager.CanLoadDays)
        {
            // New Game, but not from a cold open.
            GameManager.NewGameDayZero();
            // A new game that reached the day-zero investigation or assault goes straight to the
            // map; otherwise it shows the day-start screen flagged as following the cold open.
            if (GameManager.GameSave.DayZero.ReachedInvestigation || GameManager.GameSave.DayZero.ReachedAssault)
            {
                nextScene = "Map";
            }
            else
            {
                DayStartScreen.AfterColdOpen = true;
            }
        }

        LoadLevel(nextScene, false, () => 
        {
            // GameManager.LoadGame(day) runs inside the fade-out callback, before the next scene
            // is activated.
            GameManager.LoadGame(day);
        });
    }


}
