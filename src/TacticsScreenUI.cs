/*
 * Drives the battle screen's UI flow each frame once a battle is set through Initialize. It fades
 * the whole canvas while the camera is zoomed out, watches the phase controller for turn changes
 * and chains banners before the next phase starts, and refreshes the turns counter when the alarm
 * state flips. When the battle reports success or failure, a one-time end sequence tears down the
 * HUD, plays the outro and shows a victory, story or defeat result, then loads the next scene, a
 * retry or a game-over window. A static instance, set in Awake and cleared in OnDestroy, lets
 * PauseMenuCanBeShown be queried without a reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main class for the tactics UI panel.
/// </summary>
public class TacticsScreenUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup CanvasGroup;

    [SerializeField]
    public UnitOverlayInfoManager OverlayInfo;

    [SerializeField]
    private Image WhiteFade;
    
    /// <summary>
    /// Current battle instance.
    /// </summary>
    public Battle Battle { get; private set; }

    /// <summary>
    /// Whether any of the modal elements are visible.
    /// </summary>
    public bool ModalUIVisible => WindowManager.AnyWindowOpen || Banner.IsVisible
            || RadialMenu.IsVisible || CommandCenter.IsVisible || UnitList.IsVisible;

    /// <summary>
    /// Whether any of the modal elements except the unit list window are visible.
    /// </summary>
    public bool ModalUIExceptUnitListVisible =>
        WindowManager.AnyWindowOpen || Banner.IsVisible || RadialMenu.IsVisible || CommandCenter.IsVisible;

    /// <summary>
    /// Whether any of the modal elements except the command center window are visible.
    /// </summary>
    public bool ModalUIExceptCommandCenterVisible =>
        WindowManager.AnyWindowOpen || Banner.IsVisible || RadialMenu.IsVisible || UnitList.IsVisible;

    /// <summary>
    /// Whether players is interacting with the command center or using the buttons on the top of the screen.
    /// </summary>
    public bool InteractingWithTopButtons =>
        CommandCenter.IsVisible || EndTurn.IsPressed;

    /// <summary>
    /// Whether cursor is hovering game map.
    /// </summary>
    public bool CursorOnMap { get; private set; }

    /// <summary>
    /// Whether pause menu can be shown.
    /// </summary>
    public static bool PauseMenuCanBeShown {
        // With no screen or no battle nothing blocks the pause menu; otherwise any open radial
        // menu, command center, banner or unit list, or an active sniper aim, throw or carry-area
        // choice blocks it.
        get {
            if(instance == null || instance.Battle == null)
                return true;
            return !instance.RadialMenu.IsVisible && !instance.CommandCenter.IsVisible
                && !instance.Banner.IsVisible && !instance.Battle.InputManager.SniperControl.IsControlling
                && !instance.UnitList.IsVisible && !instance.Battle.InputManager.IsThrowing
                && !instance.Battle.InputManager.IsChoosingCarryArea;
        }
    }

    /// <summary>
    /// Top panel instance.
    /// </summary>
    public TacticsTopPanel TopPanel;

    /// <summary>
    /// Banner instance.
    /// </summary>
    public TacticsBanner Banner;

    /// <summary>
    /// Radial menu instance.
    /// </summary>
    public RadialMenu RadialMenu;

    /// <summary>
    /// Unit list instance.
    /// </summary>
    public TacticsUnitList UnitList;

    /// <summary>
    /// Command center instance.
    /// </summary>
    public CommandCenterButton CommandCenter;

    /// <summary>
    /// End turn button instance.
    /// </summary>
    public EndTurnButton EndTurn;

    /// <summary>
    /// Overlay info panel instance.
    /// </summary>
    public UnitOverlayInfoManager UnitOverlayInfo;

    /// <summary>
    /// Sniper crosshair instance.
    /// </summary>
    public SniperCrossHair CrossHair;

    /// <summary>
    /// Objective banner instance.
    /// </summary>
    public TacticsObjectiveBanner ObjectiveBanner;

    /// <summary>
    /// Static instance of this class.
    /// </summary>
    static TacticsScreenUI instance;

    /// <summary>
    /// Whether cursor is on map.
    /// </summary>
    bool cursorOn;

    /// <summary>
    /// Whether mouse button is down.
    /// </summary>
    bool mouseDown;

    /// <summary>
    /// Position where mouse button was pressed.
    /// </summary>
    Vector2 mouseDownPos;

    /// <summary>
    /// Whether game has ended.
    /// </summary>
    bool gameEnded;

    /// <summary>
    /// Current canvas alpha; starting at 1 means the UI is fully shown until the camera zooms out.
    /// </summary>
    float alpha = 1f;

    /// <summary>
    /// Whether is it the first turn.
    /// </summary>
    bool firstTurn = true;

    /// <summary>
    /// Whether the alarm was raised at the last check.
    /// </summary>
    bool wasAlarm;

    /// <summary>
    /// Whether it was player turn at the last check.
    /// </summary>
    bool? wasPlayerTurn = null;

    /// <summary>
    /// Set before the tutorial cold-open window opens, so that window appears on the first player
    /// turn only.
    /// </summary>
    bool coldOpenPreliminaryMessageShown;

    #region Initialization/deinitialization

    /// <summary>
    /// Initializes tactics UI for battle.
    /// </summary>
    public void Initialize(Battle battle)
    {
        // Update stays idle until the battle is assigned here and reports GameStarted.
        Battle = battle;
        OverlayInfo.Initialize(battle);
        UnitList.Initialize(battle);
        TopPanel.Initialize(battle);
        ObjectiveBanner.SetSingleObjective(GameManager.State.Tactics.ObjectiveText);
        CrossHair.Initialize(battle);
    }

    #endregion

    #region Public methods


    public void OnCursorEnter()
    {
        CursorOnMap = true;
    }

    public void OnCursorExit()
    {
        CursorOnMap = false;
        // Clearing the press here means a press begun on the map and released off it never counts
        // as a click.
        mouseDown = false;
    }

    /// <summary>
    /// Checks whether mouse button has been clicked.
    /// </summary>
    /// <returns>True if mouse button has been clicked.</returns>
    public bool CheckMouseClick()
    {
        // Press and release are found by polling the button state, so a click is only seen if this
        // is called in both the press frame and the release frame.
        if(ModalUIVisible || !CursorOnMap)
            return false;

        if(Input.GetMouseButton(0) && !mouseDown)
        {
            // On mouse down
            mouseDown = true;
            mouseDownPos = Input.mousePosition;
        }
        if(mouseDown && !Input.GetMouseButton(0))
        {
            // On mouse up
            mouseDown = false;
            // If mouse hasn't moved
            float distance = Vector2.Distance(Input.mousePosition, mouseDownPos);
            // A release within the event system's drag threshold of the press point is a click; a
            // longer move counts as a drag and is ignored.
            if(distance < EventSystem.current.pixelDragThreshold)
                return true;
        }
        return false;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Fades to white screen and calls callback.
    /// </summary>
    public void FadeToWhite(Action callback = null)
    {
        StartCoroutine(FadeToWhiteCoroutine(callback));
    }

    private IEnumerator FadeToWhiteCoroutine(Action callback)
    {
        WhiteFade.enabled = true;
        Color color = new Color(1, 1, 1, 0);
        // Alpha is 0 for the first frame and then rises by frame time, so the fade takes about one
        // second before the callback runs.
        while(color.a < 1)
        {
            WhiteFade.color = color;
            yield return null;
            color.a += Time.deltaTime;
        }
        WhiteFade.color = color;
        callback?.Invoke();
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Update()
    {
        // Nothing advances while a window is open, so banners and the end sequence wait for it to
        // close.
        if(Battle == null || !Battle.GameStarted || gameEnded || WindowManager.AnyWindowOpen)
            return;
        if(Battle.MissionFailed || Battle.MissionSuccessfull)
        {
            // gameEnded makes the end sequence start once; later frames return at the guard above.
            gameEnded = true;
            StartCoroutine(ShowEndMessage());
            return;
        }
        UpdateVisibility();
        // While zoomed out only the fade runs; turn banners and the alarm check wait until the
        // camera returns.
        if(Battle.CameraController.IsZoomedOut)
            return;
        ShowBanner();
        bool alarm = Battle.PhaseController.AlarmIsRaised;
        // The turns counter is pushed to the top panel only when the alarm state changes; player
        // turns also set it when their banner ends.
        if(wasAlarm != alarm)
            TopPanel.SetTurnsLeft(Battle.PhaseController.TurnsLeft, Battle.PhaseController.AlarmIsRaised);
        wasAlarm = alarm;
    }

    private void UpdateVisibility()
    {
        float newAlpha = alpha;

        // A rate of 2 per second gives a half-second fade either way; raycasts are blocked only
        // while zoomed in, so the faded UI can't be clicked.
        if(Battle.CameraController.IsZoomedOut)
            newAlpha = Mathf.Clamp01(newAlpha - Time.deltaTime * 2f);
        else
            newAlpha = Mathf.Clamp01(newAlpha + Time.deltaTime * 2f);

        // The canvas is written only when alpha actually changes, so frames at full or zero alpha
        // leave it untouched.
        if(alpha != newAlpha)
        {
            alpha = newAlpha;
            CanvasGroup.alpha = alpha;
            CanvasGroup.blocksRaycasts = !Battle.CameraController.IsZoomedOut;
        }
    }

    /// <summary>
    /// Shows appropriate banner if turn has changed.
    /// </summary>
    void ShowBanner()
    {
        bool playerTurn = Battle.PhaseController.CurrentSide == TeamSide.Player;
        // wasPlayerTurn starts null, so the first check always shows a banner even though no
        // change has been seen.
        if(!wasPlayerTurn.HasValue || playerTurn != wasPlayerTurn)
        {
            if(playerTurn)
            {
                // On a tutorial level the cold-open message comes before the first player phase,
                // and its close callback continues the chain.
                if(!coldOpenPreliminaryMessageShown && Battle.IsTutorialLevel)
                    ShowColdOpenPreliminaryMessage(() => StartPlayerPhase());
                else
                    StartPlayerPhase();
            }
            else
            {
                TopPanel.WaitIconVisible = true;
                // The enemy phase starts only from the banner's callback; the wait icon stays up
                // until a player turn banner finishes.
                Banner.ShowEnemyTurn(() => Battle.PhaseController.StartNextPhase());
            }

        }
        wasPlayerTurn = playerTurn;
    }

    void StartPlayerPhase()
    {
        // The objective banner comes first, then the turn banner, then the top panel is shown and
        // the phase starts; each step runs in the previous step's callback.
        ShowObjectiveBanner(() =>
        {
            Banner.ShowTruns(Battle.PhaseController.TurnNumber, Battle.PhaseController.TurnsLeft, () => {
                TopPanel.WaitIconVisible = false;
                TopPanel.IsVisible = true;
                TopPanel.SetTurnsLeft(Battle.PhaseController.TurnsLeft, Battle.PhaseController.AlarmIsRaised);
                Battle.PhaseController.StartNextPhase();
            });
        });
    }

    private void ShowObjectiveBanner(Action callback)
    {
        // Only the first player turn of a non-tutorial battle shows the objective banner;
        // otherwise the callback runs at once.
        if(firstTurn && !Battle.IsTutorialLevel)
        {
            ObjectiveBanner.Show(callback);
            firstTurn = false;
        }
        else
            callback();
    }

    IEnumerator ShowEndMessage()
    {
        // Tutorial levels stop here, right after the input map is reset.
        InputManager.CurrentMapCategory = InputMapCategories.Default;
        if(Battle.IsTutorialLevel)
            yield break;
        // Waits until no modal UI is visible before tearing down the HUD.
        yield return new WaitWhile(() => ModalUIVisible);
        OutlineEffectManager.FadeOutAllOutlines();
        Battle.CameraController.HighlightEffect.HighlightColor = new Color();
        TopPanel.IsVisible = false;
        UnitOverlayInfo.Hide();
        UnitOverlayInfo.HidePermanentMarkers();
        // The outro runs for 5 s in parallel. After 3 s the screen fades to white if any bomb
        // exploded, or else the camera blur is forced on, and 2 s later the result is shown.
        StartCoroutine(Battle.CameraController.OutroCoroutine(5f, Battle.SnowRate));
        yield return new WaitForSeconds(3f);
        if(Battle.Battleground.ExplodedBombs > 0)
            FadeToWhite(null);
        else
            Battle.CameraController.CameraBlur.OverrideBlurred = true;
        yield return new WaitForSeconds(2f);
        bool finished = false;
        // finished is set by whichever result banner or story scene callback runs, and the wait
        // below holds until then.
        if(Battle.MissionSuccessfull)
        {
            // Successful missions other than PoliceStation show the victory banner; PoliceStation
            // plays a story scene instead and unlocks achievements, one of them only if every gang
            // was eliminated.
            if(GameManager.State.Tactics.Id != "PoliceStation")
                Banner.ShowVictory(Battle.CircusMission != null, () => finished = true);
            else
            {
                if(GameManager.State.Gangs.EliminatedAllGangs)
                    AchievementsManager.UnlockAchievement(Achievements.GangOver);

                StorySceneObjectPlayer.Show("S39", () =>
                {
                    AchievementsManager.UnlockAchievement(Achievements.YouveTalkedEnough);
                    finished = true;
                });
            }
        }
        else
        {
            TacticsDefeats defeat = TacticsDefeats.Generic;
            // Defeat with an exploded bomb picks the warehouse variant for TACTICS0005 and the
            // church variant for every other id.
            if(Battle.Battleground.ExplodedBombs > 0)
            {
                if(GameManager.State.Tactics.Id == "TACTICS0005")
                    defeat = TacticsDefeats.WarehhouseBomb;
                else
                    defeat = TacticsDefeats.ChurchBomb;
            }
            Banner.ShowDefeat(defeat, () => finished = true);
        }
        yield return new WaitUntil(() => finished);
        if(Battle.MissionSuccessfull)
        {
            // Battle changes are applied to the main game before any scene load; PoliceStation
            // success goes to DayStart and ends the day, while other missions show results and
            // then load the next scene.
            Battle.PhaseController.PlayerPhase.ApplyChangesToMainGame();
            if(GameManager.State.Tactics.Id == "PoliceStation")
                GameLevelManager.LoadLevel("DayStart", true, () => GameManager.EndTheDay());
            else
            {
                BaseWindowSingleton<TacticsResultsWindow>.Instance.Show(Battle, () => {
                    GameManager.State.Tactics.IsFinished = true;
                    GameManager.State.Tactics.MissionSuccessful = Battle.MissionSuccessfull;
                    LoadNextScene();
                });
            }
        }
        else
        {
            BaseWindowSingleton<ConfirmationWithImageWindow>.Instance.Show(TextDatabase.Localize("Retry", true), null,
                TextDatabase.Localize("TacticsRetryMessage", true), AssetCategory.Messages, "TacticsDefeat", 0,
                null, null, (retry) => {
                    // Retry reloads the active scene. Declining shows game over for TIEASSAULT and
                    // PoliceStation; other missions apply their changes and show results as on
                    // success, with MissionSuccessful recorded as false.
                    if(retry)
                        GameLevelManager.LoadLevel(SceneManager.GetActiveScene().name);
                    else
                    {
                        if(GameManager.State.Tactics.Id == "TIEASSAULT")
                            BaseWindowSingleton<GameOverWindow>.Instance.Show(TextDatabase.Localize("GameOverTieLoseTitle", true),
                                TextDatabase.Localize("GameOverTieLoseDescription", true), false);
                        else if(GameManager.State.Tactics.Id == "PoliceStation")
                            BaseWindowSingleton<GameOverWindow>.Instance.Show(TextDatabase.Localize("GameOverFinalBattleTitle", true),
                                TextDatabase.Localize("GameOverFinalBattleDescription", true), false);
                        else
                        {
                            Battle.PhaseController.PlayerPhase.ApplyChangesToMainGame();
                            BaseWindowSingleton<TacticsResultsWindow>.Instance.Show(Battle, () => {
                                GameManager.State.Tactics.IsFinished = true;
                                GameManager.State.Tactics.MissionSuccessful = Battle.MissionSuccessfull;
                                LoadNextScene();
                            });
                        }
                    }
                }, true);
        }
    }

    private void ShowColdOpenPreliminaryMessage(Action callback)
    {
        coldOpenPreliminaryMessageShown = true;
        string title = TextDatabase.Localize("ColdOpenPreliminaryTitle", true);
        string message = TextDatabase.Localize("ColdOpenPreliminaryMessage", true);
        BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, string.Empty, message, AssetCategory.Messages, "ColdOpenPreliminary", string.Empty,
            MessageItemTypes.Generic, callback);
    }

    private static void LoadNextScene()
    {
        // Assault battles report back to the assault state and continue the end-of-day level
        // sequence; all other battles return to the Map scene.
        if(GameManager.State.Tactics.IsAssault)
        {
            GameManager.State.Assaults.OnAssaultTacticsFinished();
            GameManager.State.LoadNextEndTheDayLevel();
        }
        else
            GameLevelManager.LoadLevel("Map");
    }

    #endregion

}
