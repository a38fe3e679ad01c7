/*
 * A slot card for an investigation that is either empty, offering to add a cop, or shows an
 * assigned cop and the action that cop will work on. InitializeCop must run first: it stores the
 * investigation and UI, builds the list of actions the cop may take and writes the first one into
 * the cop's work item. SelectNext and SelectPrevious cycle through that list with wrap-around and
 * write the new action into the work item. They also play a slide between two info panels, which
 * are filled at different points of the animation from staged fields.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationAssignedCopCard : MonoBehaviour {
    [SerializeField] private Button Button;
    [SerializeField] private GameObject AddCopRoot;
    [SerializeField] private GameObject ContentRoot;
    [SerializeField] private InvestigationAssignedCardControls Controls;
	[SerializeField] private Image Portrait;
	[SerializeField] private TextMeshProUGUI Title1;
	[SerializeField] private TextMeshProUGUI Description1;
	[SerializeField] private Image Icon1;
	[SerializeField] private TextMeshProUGUI Title2;
	[SerializeField] private TextMeshProUGUI Description2;
	[SerializeField] private Image Icon2;
    [SerializeField] private Animator SlidingAnimator;

    public Employee Cop { get; private set;}

    [System.NonSerialized]
    private Investigation investigation;

    private Sprite IconToSet1 = new Sprite();
    private Sprite IconToSet2 = new Sprite();
    private string TitleToSet1;
    private string TitleToSet2;
    private string DescriptionToSet1;
    private string DescriptionToSet2;
    
    private int actionIndex;
    [System.NonSerialized]
    private List<InvestigationActions> possibleActions = new List<InvestigationActions>();
    [System.NonSerialized]
    private InvestigationMorningComponent investigationUI;
    /// <summary>
    /// Cleared by HideControls, so selection requests are ignored on an empty or locked card.
    /// </summary>
    private bool hasControls;
    private bool slideAnimationInProgress;

    public void MakeEmpty() {
        this.Cop = null;
        AddCopRoot.SetActive(true);
        ContentRoot.SetActive(false);
        HideControls();
    }

    public void InitializeCop(Investigation investigation, Employee cop, InvestigationMorningComponent investigationUI) {
        this.investigationUI = investigationUI;
        this.investigation = investigation;
        this.Cop = cop;
        
        this.Portrait.sprite = Cop.PortraitWide;
        AddCopRoot.SetActive(false);
        ContentRoot.SetActive(true);
        ShowControls();
        GetPossibleActions();
        actionIndex = 0;
        UpdateInfo();
        SetInfo1();
        SetInfo2();
    }

    /// <summary>
    /// Starts from FindClues plus one action per suspect not yet indicted, using the suspect's
    /// Version number directly as the InvestigationActions value. It then removes each action
    /// already held by another cop's work item; this cop's own entry is skipped, so its current
    /// action stays selectable. The count goes to Controls to decide which arrows and hints appear.
    /// </summary>
    private void GetPossibleActions() {
        possibleActions.Clear();
        possibleActions.Add(InvestigationActions.FindClues);

        foreach (SuspectInvestigation suspect in investigation.Suspects) {
            if (!suspect.Indicted) {
                possibleActions.Add((InvestigationActions)suspect.Version);
            }
        }

        foreach (InvestigationWorkItem workItem in investigation.Cops.WorkItems) {
            if (workItem.Cop == Cop) {
                continue;
            }

            possibleActions.Remove(workItem.Action);
        }

        Controls.UpdatePosibleActions(possibleActions.Count);
    }

    public void HideControls() {
        hasControls = false;
        Controls.SetActive(false);
        this.Button.interactable = false;
    }

    public void ShowControls() {
        Controls.SetActive(true);
        hasControls = true;
        this.Button.interactable = true;
    }

    public void SelectNext() {
        if (!hasControls || possibleActions.Count < 2) {
            return;
        }

        // The index wraps: with 3 actions, index 2 goes to 0, and SelectPrevious takes 0 back to
        // 2.
        actionIndex++;

        if (actionIndex >= possibleActions.Count) {
            actionIndex = 0;
        }

        UpdateInfo();
        SetNextItem();
    }

    public void SelectPrevious() {
        if (!hasControls || possibleActions.Count < 2) {
            return;
        }

        actionIndex--;

        if (actionIndex < 0) {
            actionIndex = possibleActions.Count - 1;
        }
        
        UpdateInfo();
        SetPreviousItem();
    }

    public void Remove() {
        investigationUI.RemoveCop();
    }

    private void UpdateInfo() {
        // Takes the work item that investigation.Cops.AddCop returns for this cop and stores the
        // chosen action on it. Both panel slots stage the same text, which SetInfo1 and SetInfo2
        // apply at different moments of a slide.
        InvestigationWorkItem workItem = investigation.Cops.AddCop(Cop);
        workItem.Action = possibleActions[actionIndex];
        IconToSet1 = workItem.ActionIcon;
        TitleToSet1 = workItem.Title;
        DescriptionToSet1 = workItem.Description;

        IconToSet2 = workItem.ActionIcon;
        TitleToSet2 = workItem.Title;
        DescriptionToSet2 = workItem.Description;
        
    }

    private void SetInfo1() {
        Icon1.sprite = IconToSet1;
        Title1.text = TitleToSet1;
        Description1.text = DescriptionToSet1;
    }

    private void SetInfo2() {
        Icon2.sprite = IconToSet2;
        Title2.text = TitleToSet2;
        Description2.text = DescriptionToSet2;

    }

    private void SetPreviousItem() {
        if (slideAnimationInProgress) {
            return;
        }

        SlidingAnimator.SetTrigger("SlideIdle");
        SlidingAnimator.SetTrigger("SlideLeft");
        StartCoroutine(OnSlideLeftComplete());
    }

    private void SetNextItem() {
        if (slideAnimationInProgress) {
            return;
        }

        SlidingAnimator.SetTrigger("SlideRight");
        StartCoroutine(OnSlideRightComplete());
    }

    /// <summary>
    /// StartCoroutine runs this up to its first yield immediately, so the flag is set before
    /// SetNextItem returns. Panel 1 is filled now and panel 2 once the animator reaches the
    /// SlideRight state; the second coroutine clears the flag when IdleLeft is reached.
    /// </summary>
    private IEnumerator OnSlideRightComplete() {
        SetInfo1();
        slideAnimationInProgress = true;

        while(!SlidingAnimator.GetCurrentAnimatorStateInfo(0).IsName("SlideRight")) {
            yield return null;
        }

        SlidingAnimator.SetTrigger("SlideIdle");
        SetInfo2();
        StartCoroutine(OnSlideRightReturnToInitial());
    }

    private IEnumerator OnSlideRightReturnToInitial() {
        while(!SlidingAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleLeft")) {
            yield return null;
        }

        SlidingAnimator.SetTrigger("SlideIdle");
        slideAnimationInProgress = false;        
    }

    /// <summary>
    /// Mirrors the right slide: panel 2 is filled first and panel 1 once SlideLeft is reached, and
    /// the flag is cleared here without a second wait.
    /// </summary>
    private IEnumerator OnSlideLeftComplete() {
        SetInfo2();
        slideAnimationInProgress = true;

        while(!SlidingAnimator.GetCurrentAnimatorStateInfo(0).IsName("SlideLeft")) {
            yield return null;
        }

        SlidingAnimator.SetTrigger("SlideIdle");
        SetInfo1();
        slideAnimationInProgress = false;
    }
}
