/*
 * Handles the main menu buttons, starts the menu music and shows Continue and Load only when the
 * loaded save allows them. Every button action first closes an open options menu; NewGame,
 * Continue, LoadCredits and ExitGame then use their own flags to drop repeated presses. The
 * new-game flag is reset when a confirmation is declined or when ShowLoadingMessage runs. A static
 * instance lets ShowLoadingMessage close the calendar and confirmation windows and open the
 * loading message from outside.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : PriorityFocusGroup
{
    [SerializeField]
    private Button ContinueButton;
    [SerializeField]
    private Button LoadButton;

    [SerializeField]
    private AudioSource MusicSource;

    [SerializeField]
    private UIGroupNavigation MainGroup;

    [SerializeField]
    private MainMenuMessageWindow MessageWindow;

    [SerializeField]
    private MainMenuBackground Background;

    private bool startingNewGame = false;
    private bool isContinuing = false;
    private bool loadingCredits = false;
    private bool exiting = false;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; ShowLoadingMessage does nothing while it is null.
    /// </summary>
    private static MainMenu instance;

    public override UIElementPriority Priority
    {
        get { return UIElementPriority.None; }
    }

    public void NewGame()
    {
        if (OptionsMenu.AnyIsOpen)
        {
            OptionsMenu.Instance.ShouldBeClosed();
        }

        if (startingNewGame || GameLevelManager.IsLoading)
            return;

        startingNewGame = true;

        // Asks first when days can already be loaded or the save file was corrupted; the message
        // key names which case applies.
        if (GameManager.CanLoadDays || GameStorageManager.SaveFileWasCorrupted)
        {
            string target = GameStorageManager.SaveFileWasCorrupted ? "NewGameOverCorruptSaveFile" : "NewGameConfirmation";
            ConfirmationWindow.Instance.Show(TextDatabase.Localize("NewGame"), TextDatabase.Localize(target), (accepted) =>
            {
                // A callback arriving after ShowLoadingMessage has cleared the flag is ignored.
                if (startingNewGame)
                {
                    if (accepted)
                    {
                        StartNewGame();
                    }
                    else
                    {
                        startingNewGame = false;
                    }
                }
            });
        }
        else
        {
            StartNewGame();
        }
    }

    private void StartNewGame()
    {
        GameLevelManager.LoadNewGame();
    }

    public void Continue()
    {
        if (OptionsMenu.AnyIsOpen)
        {
            OptionsMenu.Instance.ShouldBeClosed();
        }

        if (isContinuing || GameLevelManager.IsLoading)
            return;

        isContinuing = true;
        // Continue passes -1 to LoadDay, unlike the calendar, which passes a save's Day.
        GameLevelManager.LoadDay(-1);
    }

    public void LoadCredits()
    {
        if (OptionsMenu.AnyIsOpen)
        {
            OptionsMenu.Instance.ShouldBeClosed();
        }

        if (loadingCredits || GameLevelManager.IsLoading)
            return;

        loadingCredits = true;
        GameLevelManager.LoadLevel("Credits", false, null);
    }

    public void ShowCalendar()
    {
        if (OptionsMenu.AnyIsOpen)
        {
            OptionsMenu.Instance.ShouldBeClosed();
        }

        if (isContinuing || exiting)
            return;

        CalendarWindow.Instance.Open();
    }

    public void ShowOptions()
    {
        // Pressing Options while an options menu is open closes it instead, so the button toggles.
        if (OptionsMenu.AnyIsOpen)
        {
            OptionsMenu.Instance.ShouldBeClosed();
            return;
        }

        if (isContinuing || exiting)
            return;

        OptionsMenu.Instance.Open();
    }

    public void ExitGame()
    {
        if (OptionsMenu.AnyIsOpen)
        {
            OptionsMenu.Instance.ShouldBeClosed();
        }

        if (exiting)
            return;

        exiting = true;

        ScreenFade.FadeOut(() =>
        {
            Application.Quit();
        });
    }

    public static void ShowLoadingMessage()
    {
        if (instance == null)
            return;

        // Closing both dialogs means no pending confirmation can still be answered once the
        // loading message shows.
        CalendarWindow.Instance.Close();
        ConfirmationWindow.Instance.Close();

        instance.startingNewGame = false;

        if (!instance.MessageWindow.IsOpen)
        {
            instance.MessageWindow.Open();
        }
    }

    private void Awake()
    {
        instance = this;
        WindowManager.OnFocusGroupOpened(this);
    }

    private void OnDestroy()
    {
        WindowManager.OnFocusGroupClosed(this);
        instance = null;
    }

    private IEnumerator Start()
    {
        InputManager.CurrentMapCategory = InputMapCategories.Default;

        // Both run through CoroutineScheduler rather than through this component's own coroutine
        // runner.
        CoroutineScheduler.RunCoroutine(InitializeCoroutine());
        CoroutineScheduler.RunCoroutine(PauseMenuActivator.InitializePauseMenu());

        yield return GameAssetBundleManager.WaitWhileLoading();

        var music = GameAssetBundleManager.LoadAsync<AudioClip>(AssetCategory.Music, "MainMenu (An Iniquitous Inclination)");
        yield return music;

        MusicSource.clip = music.asset as AudioClip;
        MusicSource.Play();
    }

    private IEnumerator InitializeCoroutine()
    {
        if (GameSettings.Current == null)
        {
            Debug.LogError("Settings is not initialized yet");
            yield break;
        }

        // The message window stays up while save data loads.
        if (!MessageWindow.IsOpen)
        {
            MessageWindow.Open();
        }

        yield return GameStorageManager.LoadDataCoroutine();
        Background.UpdateBackground();

        // Waits for the open to complete so that Close is not issued partway through it.
        yield return new WaitUntil(() => MessageWindow.CompletelyOpen);
        MessageWindow.Close();

        // Button visibility is set only after save data has loaded, because it depends on
        // GameManager's flags.
        ContinueButton.gameObject.SetActive(GameManager.CanContinueGame);
        LoadButton.gameObject.SetActive(GameManager.CanLoadDays);

        if (MainGroup != null)
        {
            MainGroup.SetDirty();
        }
    }
}
