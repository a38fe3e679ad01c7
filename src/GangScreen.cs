/*
 * Shows one gang's five-member hierarchy and handles the actions its frames send. Show stores the
 * gang, opens the window and runs Initialize, which fills the frames and then may close the screen
 * by itself or queue the next investigation after a successful interrogation. Interrogation and
 * torture close this window with closingToOpenAnotherScreen set, so OnClose keeps closeCallback
 * and the later Show, called without a callback, reuses it. Sending a member to court closes the
 * gang, then walks the arrested members one by one, showing each court message before the screen
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System;

public class GangScreen : BaseWindowSingleton<GangScreen>
{
    [SerializeField]
    TextMeshProUGUI GangName;

    [SerializeField]
    Transform FramesRoot;

    [SerializeField]
    List<GangFrame> Frames;

    [SerializeField]
    TextMeshProUGUI RewardText;

    [SerializeField]
    Image Logo;

    [SerializeField]
    GameObject InvestigationClosedObject;

    SimpleFocusGroup framesFocusGroup;

    System.Action closeCallback;

    [NonSerialized]
    Gang gang;

    public Gang Gang => gang;

    bool interrogationSuccessfull;

    bool shouldShowInterrogationTutorial;

    bool closingToOpenAnotherScreen;

    bool showingInterrogation;

    protected override void Awake()
    {
        base.Awake();

        framesFocusGroup = FramesRoot.GetComponent<SimpleFocusGroup>();
    }

    public void Show(Gang gang, System.Action closeCallback = null, bool interrogationSuccessfull = false)
    {
        this.gang = gang;

        this.interrogationSuccessfull = interrogationSuccessfull;

        // When returning from another screen, the stored callback is kept; otherwise the passed
        // one replaces it, even if it is null.
        if (!closingToOpenAnotherScreen)
        {
            this.closeCallback = closeCallback;
        }

        // showingInterrogation is true only when returning from InterrogateMember. A failed
        // interrogation before torture is unlocked flags the fail tutorial, which OnOpen then
        // shows.
        if (showingInterrogation && !interrogationSuccessfull && !GameManager.State.Gangs.TortureUnlocked)
        {
            shouldShowInterrogationTutorial = true;
        }

        closingToOpenAnotherScreen = false;
        showingInterrogation = false;
        Open();
        StartCoroutine(Initialize());
    }

    protected override void OnOpen()
    {
        if (shouldShowInterrogationTutorial)
        {
            shouldShowInterrogationTutorial = false;
            ShowInterrogationFailTutorial();
        }
    }

    void ShowInterrogationFailTutorial()
    {
        // The saved setting marks this tutorial as seen, so it is not shown again once saved.
        if (GameSettings.Current.Tutorial.InterrogationFailTutorial)
        {
            return;
        }

        BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(darkenScreen: true, openCallback: null);
        BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("InterrogationFailTutorial"), TutorialArrows.None, new Vector2(0f, 0f), keepPosition: false, callback: () =>
        {
            GameSettings.Current.Tutorial.InterrogationFailTutorial = true;
            GameSettings.Current.Save();
            BaseWindowSingleton<TutorialMessageWindow>.Instance.Close();
        });
    }

    public void ChooseFrame(int memberIndex)
    {
        // Simulates a pointer click on the frame's Button. memberIndex must be a valid index into
        // Frames.
        Button button = Frames[memberIndex].GetComponent<Button>();
        button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
    }

    public IEnumerator ShowInvestigationDispatchWindow(GangMember member)
    {
        // Waits until the window is fully open before dispatching. Clearing
        // closingToOpenAnotherScreen then lets this Close deliver the stored callback.
        yield return new WaitUntil(() => CompletelyOpen);
        InvestigateMember(member, true);
        closingToOpenAnotherScreen = false;
        Close();
    }

    public void InvestigateMember(GangMember member, bool shouldOpenPin = false)
    {
        if (!GameManager.State.DayStarted) { ScreenFade.FadeOut(); }
        // Marked at once, so frames show the member as known, while the assignment itself is
        // created by the action scheduled through DayManager.
        member.InvestigationAdded = true;

        DayManager.ScheduleAction(0, () =>
        {
            var assignment = gang.AddInvestigationAssignment(member);

            if (shouldOpenPin)
            {
                Map.ShowDispatchWindow(assignment);
            }
        });
    }

    public void InterrogateMember(GangMember member)
    {
        closingToOpenAnotherScreen = true;
        showingInterrogation = true;

        ScreenFade.FadeOut(() =>
        {
            // base.Close skips this class's Close override and its extra fade-out, since a fade is
            // already running here.
            base.Close();
            BaseWindowSingleton<GangInterrogationScreen>.Instance.Show(new GangInterrogation(member));
        });
    }

    public void TortureMember(GangMember member)
    {
        BaseWindowSingleton<TortureSelectLocationWindow>.Instance.Show(member, GangTortureLocations.None, location =>
        {
            closingToOpenAnotherScreen = true;

            ScreenFade.FadeOut(() =>
            {
                base.Close();
                BaseWindowSingleton<GangTortureScreen>.Instance.Show(member, location);
            });
        }, null);
    }

    public void OnMemberSentToCourt(GangMember member1)
    {
        gang.Close();
        DisableAllFrames();

        ArrestMemebers(0, () =>
        {
            if (!GameManager.State.DayStarted) { ScreenFade.FadeOut(); }
            base.Close();
        });
    }

    void ArrestMemebers(int index, System.Action callback)
    {
        // Moves index forward to the next arrested member. For example, with members 0 and 2
        // arrested, calls handle 0, then 2, then find none and run the callback.
        for (; index < gang.Members.Count; index++)
        {
            if (!gang.Members[index].IsArrested) continue;
            break;
        }

        if(index >= gang.Members.Count)
        {
            callback();
            return;
        }

        var member = gang.Members[index];
        // The member's InvestigationId must be a key in Investigations.
        var investigation = GameManager.State.Investigations[member.InvestigationId];

        // The recursion goes on only from the court message's callback, so the messages appear one
        // after another rather than all at once.
        investigation.ShowCourtMessage(investigation.Suspects[0], () =>
        {
            DayManager.ScheduleAction(0, () =>
            {
                investigation.IsUnderInvestigation = true;
            });

            member.SentToCourt = true;
            ArrestMemebers(index + 1, callback);
        });
    }

    public override void Close()
    {
        if (!GameManager.State.DayStarted) { ScreenFade.FadeOut(); }
        base.Close();
    }

    protected override void OnClose()
    {
        // Reset so that a close during Initialize's waits does not block the next Initialize.
        initializing = false;

        if (!closingToOpenAnotherScreen)
        {
            var call = closeCallback;
            closeCallback = null;

            if (call != null) call();
        }
    }

    void DisableAllFrames()
    {
        framesFocusGroup.IsActive = false;
        foreach (var frame in Frames)
        {
            frame.Disable();
        }
    }

    bool initializing;
    IEnumerator Initialize()
    {
        // Stops a second run from starting while one is still waiting; OnClose and the end of this
        // method clear the flag.
        if (initializing) yield break;
        initializing = true;

        InvestigationClosedObject.SetActive(false);

        GangName.text = gang.Name;
        RewardText.text = GameUtilities.FormatMoney(gang.MoneyReward);
        Logo.sprite = gang.Logo;

        // Assumes there are at least five frames and five members.
        for (int i = 0; i < 5; i++)
        {
            Frames[i].Initialize(gang.Members[i]);
        }

        yield return new WaitForSeconds(0.5f);

        // A closed gang that is not eliminated shows the closed banner for 2 s, then closes the
        // screen. An eliminated gang stays open, and its focus group is left inactive.
        if (gang.IsClosed)
        {
            if (!gang.IsEliminated)
            {
                InvestigationClosedObject.SetActive(true);
                yield return new WaitForSeconds(2f);
                if (!GameManager.State.DayStarted) { ScreenFade.FadeOut(); }
                base.Close();
            }
        }
        else
        {
            framesFocusGroup.IsActive = true;
        }

        // If the leader is dead and the second member is not arrested, all frames are disabled and
        // the screen closes after 2 s.
        if (gang.Members[0].IsDead && !gang.Members[1].IsArrested)
        {
            DisableAllFrames();
            yield return new WaitForSeconds(2f);
            Close();
        }

        if (interrogationSuccessfull)
        {
            var nextUninteroggadedMember = gang.Members.Find(m => m.CanBeInvestigated);

            if (nextUninteroggadedMember != null)
            {
                // During a shift that has not finished, the dispatch window is shown; otherwise
                // the investigation is only queued.
                if (GameManager.State.DayStarted && !GameManager.State.ShiftFinished)
                {
                    StartCoroutine(ShowInvestigationDispatchWindow(nextUninteroggadedMember));
                }
                else
                {
                    InvestigateMember(nextUninteroggadedMember);
                }
            }
        }

        initializing = false;
    }
}
