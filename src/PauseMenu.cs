/*
 * Pauses the game behind a blurred overlay and offers options, a retry of the tactics battle, a
 * return to the main menu, or quitting. Open freezes time, saves the input category and mouse
 * setting before forcing menu-friendly values, and pauses story scenes; OnClose restores all of
 * these, unless the menu closed only to show options. Actions that leave the game go through the
 * serialized confirmation window, and asking prevents a second dialog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : BaseWindowSingleton<PauseMenu>
{
    [SerializeField]
    private ConfirmationWindowNonSingleton ConfirmationWindow;
    [SerializeField]
    private OptionsInPauseMenu OptionsWindow;
    [SerializeField]
    private Canvas Canvas;
    [SerializeField]
    private Camera CanvasCamera;
    [SerializeField]
    private Animator BlurAnimator;

    [SerializeField]
    private Button RetryTacticsButton;

    [SerializeField]
    private UIGroupNavigation Navigation;

    public override UIElementPriority Priority
    {
        get { return UIElementPriority.PauseMenu; }
    }

    public static bool IsVisible { get; private set; }

    /// <summary>
    /// Values from before opening, which OnClose restores; the confirmation handlers overwrite them
    /// so that leaving the level restores defaults instead.
    /// </summary>
    private bool mouseInputAllowed;
    private InputMapCategories initialCategory;

    /// <summary>
    /// True while the menu is closed only to show options, telling OnClose to skip its restore.
    /// </summary>
    private bool showingOptions;

    private bool asking;

    public override void Open()
    {
        // Repeat calls return early, so a second Open cannot overwrite the saved input state with
        // the menu's own values.
        if (IsOpen)
        {
            return;
        }

        RetryTacticsButton.gameObject.SetActive(Battle.IsInTacticsMode);
        Navigation.SetDirty();

        CanvasCamera.gameObject.SetActive(true);

        Canvas.enabled = true;
        BlurAnimator.gameObject.SetActive(true);
        BlurAnimator.SetBool(IsBlurredHash, true);

        IsVisible = true;

        base.Open();

        // Time is frozen after the windows are shown; child animators keep moving only in unscaled
        // time, which SetUpdateModeToUnscaled sets up.
        Time.timeScale = 0;

        initialCategory = InputManager.CurrentMapCategory;
        InputManager.CurrentMapCategory = InputMapCategories.Default;

        mouseInputAllowed = InputManager.MouseInputAllowed;
        InputManager.MouseInputAllowed = true;

        BaseStoryScene.PauseAll();
        VibrationManager.StopVibration(0);

        CameraBlurController.UpdateBlur();
    }

    protected override void OnOpen()
    {
        Animator.SetBool("Left", false);
    }

    protected override void OnClose()
    {
        if (showingOptions)
        {
            return;
        }

        IsVisible = false;

        InputManager.CurrentMapCategory = initialCategory;
        Time.timeScale = 1;

        BaseStoryScene.ResumeAll();
        InputManager.MouseInputAllowed = mouseInputAllowed;

        BlurAnimator.SetBool(IsBlurredHash, false);
        // After a 1 second delay, hides the camera, canvas and blur, but only if the menu was not
        // reopened in the meantime.
        CoroutineScheduler.Invoke(() =>
        {
            if (!IsVisible)
            {
                CanvasCamera.gameObject.SetActive(false);
                Canvas.enabled = false;
                BlurAnimator.gameObject.SetActive(false);
            }
        }, 1f);

        CameraBlurController.UpdateBlur();
    }

    public void ShowOptions()
    {
        Animator.SetBool("Left", true);
        showingOptions = true;
        // Options open only after the close finishes; when they are done, base.Open reopens the
        // menu without repeating this class's Open, since the paused state was never undone.
        Close(() =>
        {
            OptionsWindow.Show(() =>
            {
                base.Open();
                showingOptions = false;

                Animator.SetBool("Left", true);
            });
        });
    }

    public void CloseAll()
    {
        if (showingOptions)
        {
            // Cleared before the Close below so that OnClose runs its full restore.
            showingOptions = false;
            OptionsWindow.Close();
        }

        if (asking)
        {
            ConfirmationWindow.Close();
        }

        Close();
    }

    public void GoToMainMenu()
    {
        // Ignored while a dialog is up or while the menu is not completely open.
        if (asking || !CompletelyOpen)
            return;

        asking = true;

        ConfirmationWindow.Show(TextDatabase.Localize("ExitToMainMenuWarning"), (accepted) =>
        {
            asking = false;

            if (accepted)
            {
                initialCategory = InputMapCategories.Default;
                mouseInputAllowed = true;
                // Close runs before the fade, so OnClose restores time and applies the defaults
                // set above while the screen goes black.
                Close();

                ScreenFade.SetFadeColor(Color.black);
                ScreenFade.FadeOut(() =>
                {
                    Time.timeScale = 1;
                    CustomCursor.ResetCursorImage();
                    GameManager.GameOver();
                    MusicManager.Instance.StopMusic(0);

                    GameLevelManager.LoadLevel("MainMenu", false, null);
                    CustomCursor.FadeIn();
                });
            }
        });
    }

    public void RetryTactics()
    {
        if (asking || !CompletelyOpen)
            return;

        asking = true;

        ConfirmationWindow.Show(TextDatabase.Localize("TradeWarning"), (accepted) =>
        {
            asking = false;

            if (accepted)
            {
                initialCategory = InputMapCategories.Default;
                mouseInputAllowed = true;
                Close();

                ScreenFade.SetFadeColor(Color.black);
                ScreenFade.FadeOut(() =>
                {
                    Time.timeScale = 1;
                    CustomCursor.ResetCursorImage();

                    CustomCursor.FadeIn();
                    // Reloads whichever scene is active, restarting it.
                    GameLevelManager.LoadLevel(SceneManager.GetActiveScene().name, false, null);
                });
            }
        });
    }

    public void QuitGame()
    {
        if (asking || !CompletelyOpen)
            return;

        asking = true;

        ConfirmationWindow.Show(TextDatabase.Localize("ExitGameWarning"), (accepted) =>
        {
            asking = false;

            if (accepted)
            {
                Application.Quit();
            }
        });
    }

    /// <summary>
    /// Cached once so that Open and OnClose set the parameter by ID rather than by name.
    /// </summary>
    private static int IsBlurredHash = Animator.StringToHash("IsBlurred");

    [ContextMenu("Set update mode to unscaled.")]
    private void SetUpdateModeToUnscaled()
    {
        var animators = GetComponentsInChildren<Animator>();
        foreach (var item in animators)
        {
            item.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        SceneManager.sceneLoaded += SceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
        // Clears the static flag so it does not stay true once this menu is gone.
        IsVisible = false;
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
    }
}
