/*
 * Opens the pause menu from the menu button, the keyboard cancel key, an overlay activation, or
 * the app losing focus or being paused, always subject to CanShowPauseMenu. InitializePauseMenu is
 * a coroutine that loads the PauseMenu prefab from an asset bundle and keeps it across scene
 * loads; the static initializing flag stops overlapping runs. The activator tracks the active
 * scene name through SceneManager.sceneLoaded and closes any visible pause menu on each load. It
 * exposes itself through a static instance set in Awake and cleared in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuActivator : MonoBehaviour
{
    private static bool initializing;
    private static PauseMenuActivator instance;
    private bool hasFocus = true;
    private bool appPaused;
    private string sceneName;

    public static IEnumerator InitializePauseMenu()
    {
        // Exits at once when a menu already exists or another run is still loading it.
        if (PauseMenu.Instance != null || initializing)
        {
            yield break;
        }
        // The flag is cleared only after the prefab has been instantiated, so calls made during
        // the asset bundle waits return immediately.
        initializing = true;
        yield return GameAssetBundleManager.WaitWhileLoading();
        AssetBundleLoadAssetOperation request = GameAssetBundleManager.LoadAsync<GameObject>(AssetCategory.UI, "PauseMenu");
        yield return request;
        GameObject go = UnityEngine.Object.Instantiate(request.asset as GameObject);
        DontDestroyOnLoad(go);
        go.name = "PauseMenu";
        initializing = false;
    }

    /// <summary>
    /// Static entry point; does nothing when no activator exists or the menu is already visible.
    /// </summary>
    public static void OnGameOverlayActivated()
    {
        if(instance == null)
        {
            return;
        }
        if(!instance.CanShowPauseMenu)
        {
            return;
        }

        if(!PauseMenu.IsVisible)
        {
            PauseMenu.Instance.Open();
        }
    }

    private void Update()
    {
        if (!CanShowPauseMenu || PauseMenu.IsVisible)
        {
            return;
        }
        // A constrained console state counts the same as pressing the menu button.
        bool controllerMenu = InputManager.GetButtonDown(InputActions.Menu) || XboxOneConnector.IsConstrained;
        bool pcMenu = !InputManager.UsingGamepad && InputManager.GetButtonDown(InputActions.Cancel);
        // On the Map scene, keyboard Cancel does not pause while the top window stops time,
        // leaving Cancel to that window.
        if(sceneName == "Map" && pcMenu && WindowManager.AnyWindowOpen && WindowManager.TopMostWindow != null && WindowManager.TopMostWindow.StopsTime)
        {
            pcMenu = false;
        }
        // ColdOpen blocks only input-driven opening; focus loss and overlay activation still go
        // through CanShowPauseMenu, which does not exclude it.
        if(sceneName == "ColdOpen")
        {
            pcMenu = false;
            controllerMenu = false;
        }
        if (controllerMenu || pcMenu)
        {
            PauseMenu.Instance.Open();
        }
    }

    private void Awake()
    {
        sceneName = SceneManager.GetActiveScene().name;
        // Unsubscribed in OnDestroy so the static event does not call a destroyed activator.
        SceneManager.sceneLoaded += SceneLoaded;
        instance = this;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
        instance = null;
    }


    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        sceneName = scene.name;
        if (PauseMenu.IsVisible)
        {
            PauseMenu.Instance.CloseAll();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // In the editor, focus changes never pause the game.
        if (Application.isEditor)
        {
            return;
        }
        hasFocus = focus;
        PauseTheGameIfNeeded();
    }

    private void OnApplicationPause(bool pause)
    {
        if (Application.isEditor)
        {
            return;
        }
        appPaused = pause;
        PauseTheGameIfNeeded();
    }

    /// <summary>
    /// False during a screen fade, while a pause menu or splash screen is open, when the tactics
    /// screen forbids it, or in the startup, splash, main menu and credits scenes.
    /// </summary>
    private bool CanShowPauseMenu
    {
        get
        {
            if (ScreenFade.IsFading)
            {
                return false;
            }
            if (PauseMenu.AnyIsOpen)
            {
                return false;
            }
            if (GameSplashScreen.SplashVisible)
            {
                return false;
            }
            if(!TacticsScreenUI.PauseMenuCanBeShown)
            {
                return false;
            }
            if(sceneName == "Startup" || sceneName == "SplashScreen" || sceneName == "MainMenu" || sceneName == "Credits")
            {
                return false;
            }
            return true;
        }
    }

    private void PauseTheGameIfNeeded()
    {
        if(!CanShowPauseMenu)
        {
            return;
        }
        // Only pauses; regaining focus or resuming does not close the menu.
        bool pauseTheGame = !hasFocus || appPaused;
        if (pauseTheGame)
        {
            PauseMenu.Instance.Open();
        }
    }
}
