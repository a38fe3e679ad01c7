/*
 * Runs a scripted tutorial battle. TacticsTutorial waits until the battle passed to Initialize has
 * started, with no camera intro or modal UI showing, then walks the Actions array. Each step goes
 * to the battle's InputManager with two callbacks: one hides the hint, and the other sets the next
 * step or, after the last, plays the outro. Some step indices also swap tutorial panels or start
 * scripted events, and a won mission fades out to the DayStart level. TacticsTutorialHint places a
 * grid marker and tooltip per action, TutorialPointOnGrid fades the marker, and TutorialTooltip
 * follows a world point on screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class TacticsTutorial : MonoBehaviour
{
    [SerializeField] TacticsTutorialHint TutorialHint;
    [SerializeField] TutorialAction[] Actions;
    [SerializeField] Animator[] Tutorials;
    [SerializeField] TextMeshPro[] TutorialsTexts;
    [SerializeField] AudioClip AmbushSound;
    
    Battle battle;
    TacticsMusicManager musicPlayer;
    /// <summary>
    /// Both indices start at -1. currentIndex -1 keeps Update idle until the first step is set, and
    /// tutorialIndex -1 makes the first ShowNextTutorial show panel 0.
    /// </summary>
    int currentIndex = -1;
    int tutorialIndex = -1;
    
    bool endedTurn;
    bool aimedShot;
    bool enemyRunAway;

    List<CellData> path = new List<CellData>();

    /// <summary>
    /// Must be called before Start's wait loop can end, because Start and Update both do nothing
    /// while battle is null.
    /// </summary>
    public void Initialize(Battle battle, TacticsMusicManager musicPlayer)
    {
        this.battle = battle;
        this.musicPlayer = musicPlayer;
    }

    /// <summary>
    /// Localizes the panel texts by position (TacticsTutorialText0, TacticsTutorialText1, ...),
    /// then polls each frame until the game has started, the camera intro is over and no modal UI
    /// is up, and only then sets step 0.
    /// </summary>
    IEnumerator Start()
    {
        for (int i = 0; i < TutorialsTexts.Length; i++)
            TutorialsTexts[i].text = TextDatabase.Localize("TacticsTutorialText" + i);

        while (battle == null ||
            !battle.GameStarted ||
            battle.CameraController.DoingIntro ||
            battle.TacticsUI.ModalUIVisible)
        {
            yield return 0;
        }

        SetTutorialAction(0);
    }

    void Update()
    {
        if (battle == null || !battle.GameStarted)
            return;

        // On a win, music stops and every coroutine on this component is stopped. The fade-out is
        // then started through CoroutineScheduler rather than StartCoroutine, so it is not among
        // this component's coroutines.
        if (battle.MissionSuccessfull)
        {
            if (!doingFadeout)
            {
                musicPlayer.StopMusic();

                StopAllCoroutines();
                CoroutineScheduler.RunCoroutine(FadeOutCoroutine());
            }

            return;
        }

        if (currentIndex < 0 || currentIndex >= Actions.Length)
            return;
        
        // At step 9, once the selected unit is down to one action point, the player phase is
        // ended, and only once.
        if (currentIndex == 9 && !endedTurn && battle.PhaseController.PlayerPhase.SelectedUnit != null && battle.PhaseController.PlayerPhase.SelectedUnit.ActionPoints == 1)
        {
            endedTurn = true;
            battle.PhaseController.PlayerPhase.EndPhase();
        }
        
        // At step 22 the cop at Battleground.Cops[1] is flagged to do an aimed shot. At step 23
        // the enemy retreat script starts.
        if (currentIndex == 22 && !aimedShot)
        {
            aimedShot = true;

            (battle.Battleground.Cops[1] as Cop).IsDoingAimedShot = true;
        }

        if (currentIndex == 23 && !enemyRunAway)
        {
            enemyRunAway = true;
            StartCoroutine(EnemyRunAway());
        }

        // The description expands only while the selected cell matches the step's X and Y.
        TutorialAction action = Actions[currentIndex];
        if (battle.InputManager.SelectedCell != null && 
            battle.InputManager.SelectedCell.PositionX == action.X && 
            battle.InputManager.SelectedCell.PositionY == action.Y)
        {
            TutorialHint.ShowDescription();
        }
        else
        {
            TutorialHint.HideDescription();
        }
    }

    void SetTutorialAction(int index)
    {
        currentIndex = index;
        
        // Each of these steps starts ShowNextTutorial to swap to the next tutorial panel.
        if (currentIndex == 0 || currentIndex == 4 || currentIndex == 9 || currentIndex == 14 || currentIndex == 19 || currentIndex == 23)
        {
            StartCoroutine(ShowNextTutorial());
        }

        if (currentIndex < Actions.Length)
        {
            TutorialHint.Show(Actions[currentIndex]);
        }

        if (currentIndex < Actions.Length)
        {
            // Entering the last step gives the unit at player index 1 one extra action point.
            if (currentIndex == Actions.Length - 1)
            {
                battle.PhaseController.PlayerPhase[1].ActionPoints++;
            }
            
            // The first callback hides the hint and the second advances the tutorial. For example,
            // with 25 actions, finishing step 23 sets step 24, and finishing step 24 starts the
            // outro.
            battle.InputManager.SetTutorialAction(Actions[currentIndex], TutorialHint.Cell.transform,
                delegate { TutorialHint.Hide(); },
                delegate
                {
                    if (currentIndex < Actions.Length - 1)
                    {
                        SetTutorialAction(++currentIndex);
                    }
                    else
                    {
                        CoroutineScheduler.RunCoroutine(OutroCoroutine());
                    }
                });
        }
    }

    /// <summary>
    /// Hides the current panel, waits half a second, waits until the player phase is active and not
    /// preparing, waits another half second, then shows the next panel if one is left.
    /// </summary>
    IEnumerator ShowNextTutorial()
    {
        if (tutorialIndex >= 0 &&
            tutorialIndex < Tutorials.Length)
        {
            Tutorials[tutorialIndex].SetBool("IsVisible", false);
        }

        yield return new WaitForSeconds(.5f);

        var playerPhase = battle.PhaseController.PlayerPhase;
        yield return new WaitWhile(() => !playerPhase.IsActive || playerPhase.IsPrepairing);

        yield return new WaitForSeconds(.5f);

        tutorialIndex++;

        if (tutorialIndex < Tutorials.Length)
        {
            Tutorials[tutorialIndex].SetBool("IsVisible", true);
        }
    }

    IEnumerator EnemyRunAway()
    {
        // Fog of war stops updating for the retreat, and the script then waits for the enemy turn
        // to be active and done preparing.
        battle.Battleground.FogOfWar.DisableUpdate();

        var enemyPhase = battle.PhaseController.EnemyPhase;
        yield return new WaitUntil(() => enemyPhase.IsActive && !enemyPhase.IsPrepairing);

        enemyPhase.WaitForScriptedEnemy = true;

        // Takes the first conscious enemy. If none is conscious, the loop leaves the last enemy in
        // the list.
        Enemy enemy = null;
        for (int i = 0; i < battle.Battleground.Enemies.Count; i++)
        {
            enemy = battle.Battleground.Enemies[i] as Enemy;

            if (enemy.IsConscious)
                break;
        }

        StartCoroutine(enemy.MoveToPosition(15, 29, false));

        // Waits until the enemy reaches cell (11, 28) on its way to (15, 29), then closes the door
        // at DoorData[1] and hides the enemy before ending the enemy phase a second later.
        yield return new WaitUntil(() => enemy.GridX == 11 && enemy.GridY == 28);

        battle.Battleground.CloseDoor(battle.StartData.DoorData[1].EdgeIndex, null);

        enemy.OverrideVisibility(false);

        yield return new WaitForSeconds(1);

        enemyPhase.EndPhase();
    }

    /// <summary>
    /// Shows the final panel and clears the HUD, outlines and interactive objects, then plays the
    /// cops' exit and the fade-out in order.
    /// </summary>
    IEnumerator OutroCoroutine()
    {
        StartCoroutine(ShowNextTutorial());

        battle.TacticsUI.TopPanel.IsVisible = false;
        battle.TacticsUI.UnitOverlayInfo.Hide();
        battle.TacticsUI.UnitOverlayInfo.HidePermanentMarkers();
        battle.CameraController.HighlightEffect.HighlightColor = new Color();
        OutlineEffectManager.FadeOutAllOutlines();
        battle.InputManager.InteractiveObjects.IsVisible = false;
        battle.InputManager.InteractiveObjects.Clear();

        // Animate cops
        yield return CopsMovingInCoroutine();

        // fade out
        yield return FadeOutCoroutine();
    }

    /// <summary>
    /// Disables input, then moves the cops at player indices 1, 0 and 2 one at a time, stopping the
    /// music before the third. Afterwards it lights and shows roof 1 and plays the ambush sound
    /// with vibration.
    /// </summary>
    IEnumerator CopsMovingInCoroutine()
    {
        battle.InputManager.DisableInputAndVisualization();

        yield return new WaitForSeconds(1);

        var cop1 = battle.PhaseController.PlayerPhase[1] as Cop;
        yield return StartCoroutine(MoveCopTo(cop1, 14, 29));

        var cop2 = battle.PhaseController.PlayerPhase[0] as Cop;
        yield return StartCoroutine(MoveCopTo(cop2, 13, 29));

        musicPlayer.StopMusic();

        var cop3 = battle.PhaseController.PlayerPhase[2] as Cop;
        yield return StartCoroutine(MoveCopTo(cop3, 9, 29));

        battle.Battleground.ToggleLight(1);
        battle.Battleground.GetRoof(1).SetVisibility(true);

        yield return new WaitForSeconds(.5f);

        var sound = SoundEffectManager.PlaySound(AmbushSound, false, false);
        var vibration = new SoundVibration(sound, VibrationTypes.SmallHit, 0f, 0.2f, 0.43f, 0.7f, 0.88f, 1.3f, 1.62f, 1.8f, 2.13f);
        float time = 0f;
        // The loop calls vibration.Update every frame for 2.5 seconds after the sound starts.
        while (time < 2.5f)
        {
            yield return null;
            time += Time.deltaTime;
            vibration.Update();
        }
    }

    bool doingFadeout;
    /// <summary>
    /// doingFadeout is set first, so Update, which starts this coroutine once the mission is won,
    /// does not start it again.
    /// </summary>
    IEnumerator FadeOutCoroutine()
    {
        doingFadeout = true;
        
        battle.WinTheGame();
        StartCoroutine(battle.CameraController.OutroCoroutine(5, 1));

        GameManager.State.Tactics.Clear();

        CustomCursor.FadeOut();
        InputManager.CurrentMapCategory = InputMapCategories.Default;

        // Four seconds after the camera outro starts, the UI fades to white. After 2.5 seconds
        // more, the screen fade begins with a callback that destroys the battle objects, and
        // DayStart is loaded with AfterColdOpen set.
        yield return new WaitForSeconds(4);
        
        battle.TacticsUI.FadeToWhite();

        yield return new WaitForSeconds(1.5f);
        yield return new WaitForSeconds(1);

        ScreenFade.FadeOut(() => StartCoroutine(battle.DestroyAllObjects()));

        DayStartScreen.AfterColdOpen = true;
        GameLevelManager.LoadLevel("DayStart");
    }

    IEnumerator MoveCopTo(Cop cop, int x, int y)
    {        
        // Updates the status of the cop's starting cell and its neighbours before searching. The
        // search uses int.MaxValue as its limit and writes into the shared path list.
        battle.grid.ChangeCellStatus(cop.GridX, cop.GridY, true);
        battle.grid.UpdateNeighborsAroundCell(cop.GridX, cop.GridY);

        battle.Battleground.PathFinder.Search(cop.GridX, cop.GridY, x, y, int.MaxValue, false, path);

        bool canFadeOut = false;
        // Each step callback repeats that cell update for the new cell and sets canFadeOut on
        // reaching (11, 28). The coroutine, and the cop's Disappear call, finish only after that
        // cell is reached.
        cop.FollowPathSimple(path, () =>
        {
            if (cop.GridX == 11 && cop.GridY == 28)
                canFadeOut = true;

            battle.grid.ChangeCellStatus(cop.GridX, cop.GridY, true);
            battle.grid.UpdateNeighborsAroundCell(cop.GridX, cop.GridY);
        },
        () =>
        {

        });
        
        yield return new WaitUntil(() => canFadeOut);

        cop.Disappear();
    }
}

/// <summary>
/// One tutorial step set in the inspector: the cop, the target cell, the allowed action and the ids
/// used to build localization keys.
/// </summary>
[Serializable]
public class TutorialAction
{
    public int CopIndex;
    public int X;
    public int Y;
    public TacticsActions AllowedAction;
    public int TooltipId;
    public int DescriptionId;
    public bool FakeExecution;

    public string GetTooltip()
    {
        // CopIndex picks the key prefix: 1 is left, 2 is center and 3 is right. For example,
        // CopIndex 2 with TooltipId 5 gives the key TacticsTutorialCenterCopTooltip5. Any other
        // index returns an empty string.
        switch (CopIndex)
        {
            case 1:
                return TextDatabase.Localize("TacticsTutorialLeftCopTooltip" + TooltipId);
            case 2:
                return TextDatabase.Localize("TacticsTutorialCenterCopTooltip" + TooltipId);
            case 3:
                return TextDatabase.Localize("TacticsTutorialRightCopTooltip" + TooltipId);
        }

        return string.Empty;
    }

    public string GetDescription()
    {
        // Uses the same mapping as GetTooltip with DescriptionId. An empty result makes
        // TutorialTooltip treat the step as having no description.
        switch (CopIndex)
        {
            case 1:
                return TextDatabase.Localize("TacticsTutorialLeftCopDescription" + DescriptionId);
            case 2:
                return TextDatabase.Localize("TacticsTutorialCenterCopDescription" + DescriptionId);
            case 3:
                return TextDatabase.Localize("TacticsTutorialRightCopDescription" + DescriptionId);
        }

        return string.Empty;
    }
}

/// <summary>
/// Shows the grid marker and tooltip for the current action only while the hint is visible, no
/// camera intro or outro or modal UI is running, and a unit is selected.
/// </summary>
public class TacticsTutorialHint : MonoBehaviour
{
    [SerializeField] public TutorialPointOnGrid Cell;
    [SerializeField] TutorialTooltip Tooltip;

    Battle battle;
    
    bool isVisible;

    public void Initialize(Battle battle)
    {
        this.battle = battle;
    }

    public void Show(TutorialAction action)
    {
        Vector3 position = CellData.GetCellWorldPos3D(action.X, action.Y);
        Cell.SetPosition(position);

        Tooltip.Initialze(battle.CameraController.GameCamera, position + Vector3.up * 3, GetActionTooltip(action), GetActionDescription(action));

        isVisible = true;
    }

    public void ShowDescription()
    {
        Tooltip.ShowDescription();
    }

    public void HideDescription()
    {
        Tooltip.HideDescription();
    }

    public void Hide()
    {
        isVisible = false;
    }

    void Update()
    {
        if (battle.MissionSuccessfull)
            return;

        if (!battle.GameStarted)
            return;

        if (isVisible &&
            !battle.CameraController.DoingIntro &&
            !battle.CameraController.DoingOutro &&
            !battle.TacticsUI.ModalUIVisible &&
            battle.PhaseController.PlayerPhase.SelectedUnit != null)
        {
            Cop selectedCop = battle.PhaseController.PlayerPhase.SelectedUnit;
            // When the selected cop has overlay markers, the tooltip is raised by 2 and the
            // marker's line sprite is hidden.
            bool hasMarkers = UnitOverlayInfoManager.HasMarker(selectedCop);

            Tooltip.Show(hasMarkers ? 2 : 0);
            Cell.Show(!hasMarkers);
        }
        else
        {
            Cell.Hide();
            Tooltip.Hide();
        }
    }

    string GetActionTooltip(TutorialAction action)
    {
        return action.GetTooltip();
    }

    string GetActionDescription(TutorialAction action)
    {
        return action.GetDescription();
    }
}

/// <summary>
/// Fades two sprites in and out at FadeSpeed alpha per second, so at 5 a full fade takes 0.2
/// seconds. Hide lets alpha drain and deactivates the object at 0, and Show reactivates it.
/// </summary>
public class TutorialPointOnGrid : MonoBehaviour
{
    [SerializeField] SpriteRenderer Sprite1;
    [SerializeField] SpriteRenderer Sprite2;
    [SerializeField] float FadeSpeed = 5;

    Color Color = new Color(1, 1, 1, 0);
    float y;
    bool isVisible;

    /// <summary>
    /// Keeps the height captured in Awake and takes only X and Z from the given position.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        position.y = y;
        transform.position = position;
    }

    public void Show(bool showLine)
    {
        isVisible = true;
        Sprite2.gameObject.SetActive(showLine);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        isVisible = false;
    }

    void Awake()
    {
        Sprite1.color = Color;
        Sprite2.color = Color;
        gameObject.SetActive(false);
        y = transform.position.y;
    }

    void Update()
    {
        if (isVisible)
        {
            Color.a += Time.deltaTime * FadeSpeed;
            if (Color.a > 1)
                Color.a = 1;

            Sprite1.color = Color;
            Sprite2.color = Color;
        }
        else
        {
            Color.a -= Time.deltaTime * FadeSpeed;
            if (Color.a <= 0)
            {
                Color.a = 0;
                gameObject.SetActive(false);
            }

            Sprite1.color = Color;
            Sprite2.color = Color;
        }
    }
}

/// <summary>
/// Runs in edit mode, so OnValidate and LateUpdate redo the layout in the editor. Root's size is
/// blended between the title-only size and the description size by DescriptionSizeBlend. LateUpdate
/// keeps the tooltip over a world position once Initialze has given it a camera.
/// </summary>
[ExecuteInEditMode]
public class TutorialTooltip : MonoBehaviour
{
    static int IsVisibleHash = Animator.StringToHash("IsVisible");

    [SerializeField] RectTransform RectTransform;
    [SerializeField] RectTransform ItemsRoot;

    [SerializeField] RectTransform Root;
    [SerializeField] RectTransform TextRoot;
    [SerializeField] TextMeshProUGUI Text;
    [SerializeField] RectTransform DescriptionRoot;
    [SerializeField] TextMeshProUGUI Description;

    [SerializeField] Animator Animator;

    [Range(0, 1)]
    [SerializeField] float DescriptionSizeBlend;

    bool hasDescription;
    Camera gameCamera;
    Vector3 position;
    float verticalOffset;

    public void Initialze(Camera gameCamera, Vector3 position, string text, string description)
    {
        this.gameCamera = gameCamera;
        this.position = position;

        Text.text = text;
        hasDescription = !string.IsNullOrEmpty(description);
        if (hasDescription)
        {
            Description.text = description;
            Description.ForceMeshUpdate();
            // Short descriptions (under 60 units tall) keep their natural size. Taller ones are
            // fixed at width 500 and keep their preferred height.
            if (Description.preferredHeight < 60)
            {
                DescriptionRoot.sizeDelta = new Vector2(Description.preferredWidth, Description.preferredHeight);
            }
            else
            {
                DescriptionRoot.sizeDelta = new Vector2(500, Description.preferredHeight);
            }
        }

        HideDescription();
        Animator.SetTrigger("HideDescription");
    }

    public void Hide()
    {
        Animator.SetBool(IsVisibleHash, false);
    }

    public void Show(float verticalOffset)
    {
        Animator.SetBool(IsVisibleHash, true);
        this.verticalOffset = verticalOffset;
    }

    public void ShowDescription()
    {
        if (!hasDescription)
            return;

        Animator.SetBool("DescriptionVisible", true);
    }

    public void HideDescription()
    {
        Animator.SetBool("DescriptionVisible", false);
    }
    
    void OnValidate()
    {
        UpdateTextLayout();
    }

    void UpdateTextLayout()
    {
        Vector2 OriginalSizeDelta = TextRoot.sizeDelta;
        Vector2 DesiredSizeDelta = DescriptionRoot.sizeDelta;

        // Example: TextRoot 200x40, DescriptionRoot 500x120 and blend 0.5 give Root 350x80.
        Root.sizeDelta = Vector2.Lerp(OriginalSizeDelta, DesiredSizeDelta, DescriptionSizeBlend);
    }

    void LateUpdate()
    {
        UpdateTextLayout();

        if (gameCamera == null)
            return;

        RectTransform.anchoredPosition = GetOverlayPosition(position);        
    }

    Vector2 GetOverlayPosition(Vector3 position)
    {
        position.y += verticalOffset;

        // Converts the raised world point to a viewport offset from the centre in -0.5..0.5 and
        // scales it by ItemsRoot's size. For example, x 1440 on a 1920-pixel camera gives 0.25,
        // which on a 1600-wide root becomes 400.
        var screenPoint = gameCamera.WorldToScreenPoint(position);
        screenPoint.x = screenPoint.x / gameCamera.pixelWidth - 0.5f;
        screenPoint.y = screenPoint.y / gameCamera.pixelHeight - 0.5f;
        screenPoint.x *= ItemsRoot.rect.width;
        screenPoint.y *= ItemsRoot.rect.height;
        return screenPoint;
    }
}
