/*
 * Shows the top-of-screen battle HUD: turn counter, mission objectives, wait icon and the selected
 * cop's info. Initialize stores the battle, subscribes UpdateInfo to both phases' unit-action
 * events and sets the objectives; on tutorial levels it hides the end turn, command center and
 * mission parts. Each frame, Update fades the panel toward IsVisible. It also refills the cop info
 * when the shown cop changes or its bullet count differs from the last fill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// UI panel displayed at the top of the screen.
/// </summary>
public class TacticsTopPanel : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup CanvasGroup;

    [SerializeField]
    private TextMeshProUGUI turnsLeft;

    [SerializeField]
    private Image TurnsFrame;

    [SerializeField]
    private GameObject Mission;

    [SerializeField]
    private Animator NormalMissionRoot;

    [SerializeField]
    private TextMeshProUGUI[] MissionObjectives;

    [SerializeField]
    private Animator CountdownMissionRoot;

    [SerializeField]
    private TextMeshProUGUI CountdownObjective;

    [SerializeField]
    private CopInfoUI CopInfo;

    [SerializeField]
    private Animator WaitIcon;

    [SerializeField]
    private GameObject EndTurn;

    [SerializeField]
    private GameObject CommandCenter;

    [Space]
    [SerializeField]
    List<TextMeshProUGUI> ObjectiveTexts;

    [SerializeField]
    Color ObjectiveAlarmColor;

    public bool IsVisible { get; set; }

    bool waitIconVisible;

    /// <summary>
    /// Whether the Wait icon being shown.
    /// </summary>
    public bool WaitIconVisible
    {
        get { return waitIconVisible; }
        set
        {
            // Repeated sets are ignored, and the animator is driven only while the icon is active
            // in the hierarchy. Hiding the icon with more than one objective replays the
            // Objectives2 state on layer 1.
            if(waitIconVisible == value)
                return;
            waitIconVisible = value;
            if(WaitIcon.gameObject.activeInHierarchy)
            {
                WaitIcon.SetBool(IsVisibleHash, value);
                if(!waitIconVisible && objectiveCount > 1)
                    NormalMissionRoot.Play(Objectives2Hash, 1, 0);
            }
        }
    }

    static int IsVisibleHash = Animator.StringToHash("IsVisible");
    static int Objectives2Hash = Animator.StringToHash("Objectives2");
    static int NumObjectivesHash = Animator.StringToHash("NumObjectives");
    static int ShowHash = Animator.StringToHash("Show");

    Battle battle;

    bool changedColor;

    float alpha;

    float FadeSpeed = 2;

    Cop selectedCop;

    int numBullets;

    /// <summary>
    /// Set by SetMissionObjectives; countdown missions count as one objective.
    /// </summary>
    int objectiveCount = 1;

    /// <summary>
    /// Initializes top panel with battle instance.
    /// </summary>
    public void Initialize(Battle battle)
    {
        this.battle = battle;
        battle.PhaseController.PlayerPhase.UnitDoneHisAction += UpdateInfo;
        battle.PhaseController.EnemyPhase.UnitDoneHisAction += UpdateInfo;
        SetMissionObjectives(GameManager.State.Tactics.ObjectiveText);
        if(battle.IsTutorialLevel)
        {
            EndTurn.SetActive(false);
            CommandCenter.SetActive(false);
            Mission.SetActive(false);
            Vector3 pos = CopInfo.transform.localPosition;
            pos.x = 0;
            CopInfo.transform.localPosition = pos;
        }
    }

    public void SetTurnsLeft(int value, bool alarmed)
    {
        turnsLeft.text = value.ToString();
        // The alarm recolors the objective texts and starts the frame color change only the first
        // time it is reported.
        if(alarmed && !changedColor)
        {
            changedColor = true;
            ObjectiveTexts.ForEach((TextMeshProUGUI text) => text.color = ObjectiveAlarmColor);
            StartCoroutine(ChangeTopColor());
        }
    }

    IEnumerator ChangeTopColor()
    {
        // time falls from 1 at half a unit per unscaled second, so the frame moves from its color
        // to dark red over 2 s regardless of time scale.
        float time = 1;
        Color fromColor = TurnsFrame.color;
        Color toColor = new Color(0.35f, 0, 0, fromColor.a);
        while(time > 0)
        {
            yield return null;
            time -= Time.unscaledDeltaTime * 0.5f;
            TurnsFrame.color = Color.Lerp(toColor, fromColor, time);
        }
        TurnsFrame.color = toColor;
    }

    public void SetMissionObjectives(params string[] objectives)
    {
        // A zero max turn count shows the normal objective list; otherwise the countdown layout
        // shows only the first objective along with the turns left.
        if(battle.PhaseController.MaxTurnsCount == 0)
        {
            for(int i = 0; i < objectives.Length; i++)
                MissionObjectives[i].text = objectives[i];
            CountdownMissionRoot.SetBool(IsVisibleHash, false);
            objectiveCount = objectives.Length;
            NormalMissionRoot.SetInteger(NumObjectivesHash, objectiveCount);
            NormalMissionRoot.SetBool(IsVisibleHash, true);
            NormalMissionRoot.SetTrigger(ShowHash);
        }
        else
        {
            NormalMissionRoot.SetBool(IsVisibleHash, false);
            CountdownMissionRoot.SetBool(IsVisibleHash, true);
            CountdownObjective.text = objectives[0];
            turnsLeft.text = battle.PhaseController.TurnsLeft.ToString();
            objectiveCount = 1;
        }
    }

    void Start()
    {
        // The panel starts transparent; with FadeSpeed 2 it takes half a second to appear once
        // IsVisible is set.
        alpha = 0;
        CanvasGroup.alpha = 0;
    }

    void Update()
    {
        if(battle == null)
            return;
        UpdateVisibility();
        // With no selected unit the current disloyal cop is shown instead; UpdateInfo uses the
        // same fallback.
        Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;
        if(cop == null)
            cop = battle.PhaseController.PlayerPhase.CurrentDisloyal;
        if(selectedCop != cop)
            UpdateInfo(null);
        // Besides the event subscriptions, a bullet count that differs from the last fill also
        // triggers a refill.
        if(selectedCop != null && numBullets != selectedCop.NumBulletsInGun)
            UpdateInfo(null);
    }

    private void UpdateVisibility()
    {
        float newAlpha = alpha;

        if(IsVisible)
            newAlpha = Mathf.Clamp01(alpha + Time.deltaTime * FadeSpeed);
        else
            newAlpha = Mathf.Clamp01(alpha - Time.deltaTime * FadeSpeed);

        if(newAlpha != alpha)
        {
            alpha = newAlpha;
            CanvasGroup.alpha = alpha;
            CanvasGroup.blocksRaycasts = IsVisible;
        }
    }

    /// <summary>
    /// The unit argument is ignored; the cop is read back from the player phase, and when there is
    /// none the cop info is hidden.
    /// </summary>
    void UpdateInfo(TacticsUnit unit)
    {
        selectedCop = battle.PhaseController.PlayerPhase.SelectedUnit;
        if(selectedCop == null)
            selectedCop = battle.PhaseController.PlayerPhase.CurrentDisloyal;
        if(selectedCop == null)
            CopInfo.gameObject.SetActive(false);
        else
        {
            CopInfo.gameObject.SetActive(true);
            CopInfo.Fill(selectedCop);
            numBullets = selectedCop.NumBulletsInGun;
        }
    }
}
