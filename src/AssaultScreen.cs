/*
 * The main assault planning screen. It shows the assault's title, deadline and three-item
 * checklist, places its blueprint, and picks the day-zero or normal buttons. Show fills everything
 * in, and Open triggers OnOpen. OnOpen runs any due tutorial, finishes wiretaps and updates the
 * blueprint, and only then marks the screen active. Until then HasFocus stays false, which holds
 * back the checklist refresh and the go button's Update. Go either fades out on day zero or loads
 * the assault level. Close asks for confirmation when closing would forfeit the assault.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AssaultScreen : BaseWindowSingleton<AssaultScreen>
{
    [SerializeField] public RectTransform BlueprintRoot;

    [SerializeField] TextMeshProUGUI Title;
    [SerializeField] TextMeshProUGUI Deadline;

    [SerializeField] AssaultChecklistItem[] ChecklistItems;

    [SerializeField] GameObject NormalButtons;
    [SerializeField] GameObject DayZeroButtons;

    [SerializeField] AssaultGoButton GoButtonNormal;
    [SerializeField] AssaultGoButton GoButtonDayZero;

    [SerializeField] UITextLocalizer CloseButtonText;

    [SerializeField] Animator TutorialAnimator;

    public AssaultBlueprint Blueprint { get; private set; }

    bool isActive;

    Assault assault;
    Action closeCallback;
    string blueprintAssaultId;

    /// <summary>
    /// Focus also needs isActive, which Show clears and OnOpen sets only after tutorials and
    /// wiretaps are done.
    /// </summary>
    public override bool HasFocus
    {
        get
        {
            return base.HasFocus && isActive;
        }
    }

    public void Show(Assault assault, Action closeCallback)
    {
        isActive = false;

        this.assault = assault;
        this.closeCallback = closeCallback;

        Open();

        this.Title.text = assault.Title;

        // The last day gets its own title, one day uses a singular string, and more days format
        // the count into a plural string.
        if (assault.DaysLeft == 0)
        {
            this.Deadline.text = "<color=#AC2B2BFF>" + TextDatabase.Localize("FinalAssaultDayTitle");
        }
        else if(assault.DaysLeft == 1)
        {
            // Example: with 1 day left, the number 1 goes into the placeholder wrapped in color
            // tags that switch back to white after it.
            this.Deadline.text = string.Format(TextDatabase.Localize("AssaultDeadlineOneDay"), "<color=#AC2B2BFF>" + assault.DaysLeft + "<color=\"white\">");
        }
        else
        {
            this.Deadline.text = string.Format(TextDatabase.Localize("AssaultDeadline"), "<color=#AC2B2BFF>" + assault.DaysLeft + "<color=\"white\">");
        }

        // Day zero replaces whatever deadline text was set above.
        if(GameManager.State.Day == 0)
        {
            this.Deadline.text = "<color=#AC2B2BFF>" + TextDatabase.Localize("NektieAssault");
        }

        // Checklist slots are fixed: 0 is the special objective, 1 all intel, 2 all cops. Update
        // keeps the checks current.
        ChecklistItems[0].IsChecked = assault.SpecialObjectiveCompleted;
        ChecklistItems[0].Text = assault.SpecialObjectiveShort;

        ChecklistItems[1].IsChecked = assault.GotAllIntel;
        ChecklistItems[2].IsChecked = assault.AssignedAllCops;

        // Blueprint is instantiated once per assault id and reused while the id stays the same.
        if (Blueprint == null || blueprintAssaultId != assault.Id)
        {
            if (Blueprint != null)
            {
                Destroy(Blueprint.gameObject);
            }
            Blueprint = Instantiate<AssaultBlueprint>(AssaultDatabase.GetBlueprint(assault.Id));
            blueprintAssaultId = assault.Id;
            Blueprint.transform.SetParent(BlueprintRoot, false);
        }

        Blueprint.Initialize(assault);

        // After the shift ends, every current-shift employee not staying on call is sent back at
        // once.
        if (GameManager.State.ShiftFinished == true)
        {
            foreach (var employee in GameManager.State.Employees.CurrentShift)
            {
                if (employee.IsStayingOnCall == false)
                {
                    employee.GoBackInstantly();
                }
            }
        }

        if (GameManager.State.Day == 0)
        {
            DayZeroButtons.SetActive(true);
            NormalButtons.SetActive(false);

            GoButtonDayZero.Initialize(assault);

            // Until the first-assault tutorial is done, the checklist block and blueprint entries
            // start hidden; ShowTutorials reveals them step by step.
            if (GameSettings.Current.Tutorial.FirstAssault == false)
            {
                ChecklistItems[0].transform.parent.parent.gameObject.SetActive(false);
                Blueprint.HideEntries();
            }
        }
        else
        {
            // Outside day zero the screen's top offset is set to -50.
            this.RectTransform.offsetMax = new Vector2(this.RectTransform.offsetMax.x, -50);

            DayZeroButtons.SetActive(false);
            NormalButtons.SetActive(true);

            GoButtonNormal.Initialize(assault);

            // On the last day after the shift, closing means forfeiting, so the close button label
            // matches the confirmation in Close.
            if (GameManager.State.ShiftFinished == true && assault.DaysLeft == 0)
            {
                CloseButtonText.SetId("ForfeitAssasult");
            }
            else
            {
                CloseButtonText.SetId("Close");
            }
        }
    }

    public void ShowInventory()
    {
        // The inventory window gets an empty close callback, so nothing happens here when it
        // closes.
        AssaultInventoryWindow.Instance.Show(assault, () =>
        {

        });
    }

    public void Go()
    {
        if (GameManager.State.Day == 0)
        {
            // Day zero fades out and closes, which also runs the close callback through OnClose.
            ScreenFade.FadeOut();

            base.Close();
        }
        else
        {
            // Clearing the callback first keeps the close after the level load from running the
            // caller's close action.
            closeCallback = null;
            MusicManager.Instance.PauseMusic(2);
            GameManager.State.Tactics.InitializeAssault(assault);
            // The screen closes only once the level load calls back.
            GameLevelManager.LoadLevel(assault.Id, false, base.Close);
        }
    }

    protected override void OnOpen()
    {
        ScreenFade.FadeIn();

        // The order is tutorials, then wiretap results, then a blueprint refresh, and only then
        // does the screen take input.
        StartCoroutine(ShowTutorials(() =>
        {
            assault.FinishWiretaps(() =>
            {
                Blueprint.UpdateVisuals();
                isActive = true;
            });
        }));
    }

    public override void Close()
    {
        // On the last day after the shift, closing forfeits. On accept, the tie assault shows game
        // over without closing; any other assault fades out, then closes.
        if (GameManager.State.ShiftFinished == true && assault.DaysLeft == 0)
        {
            ConfirmationWindow.Instance.Show(TextDatabase.Localize("ForfeitAssasult"), TextDatabase.Localize("ForfeitMessage"), (accpet) =>
            {
                if (accpet == true)
                {
                    if(assault.Id == "TIEASSAULT")
                    {
                        GameOverWindow.Instance.Show(TextDatabase.Localize("GameOverTieNotReadyTitle"), TextDatabase.Localize("GameOverTieNotReadyDescription"));
                        return;
                    }
                    else
                    {
                        ScreenFade.FadeOut(() =>
                        {
                            base.Close();
                        });
                    }
                }
            });
        }
        else if (GameManager.State.ShiftFinished == true || GameManager.State.DayStarted == false)
        {
            ScreenFade.FadeOut(() =>
            {
                base.Close();
            });
        }
        else
        {
            base.Close();
        }
    }

    protected override void OnClose()
    {
        Action tmp = closeCallback;
        closeCallback = null;

        if (tmp != null)
        {
            tmp();
        }
    }

    protected override void Update()
    {
        // Checks refresh every frame while focused, so changes made in child windows show on
        // return.
        if (HasFocus)
        {
            ChecklistItems[0].IsChecked = assault.SpecialObjectiveCompleted;
            ChecklistItems[1].IsChecked = assault.GotAllIntel;
            ChecklistItems[2].IsChecked = assault.AssignedAllCops;
        }
    }

    IEnumerator ShowTutorials(Action callback)
    {
        // The first-assault tutorial runs on day zero until it is marked done; on later days a
        // single assault tutorial runs once. Each flag is saved before the callback runs, so the
        // tutorial does not repeat on later openings.
        if (GameManager.State.Day == 0 && GameSettings.Current.Tutorial.FirstAssault == false)
        {
            // Mouse input is blocked while animations play and allowed again when a message waits
            // for the player.
            InputManager.MouseInputAllowed = false;

            TutorialAnimator.SetTrigger("StartTutorial");

            yield return null;

            TutorialMessageWindow.Instance.Show(true, true);
            ChecklistItems[0].transform.parent.parent.gameObject.SetActive(true);

            TutorialMessageWindow.Instance.FocusObject(ChecklistItems[0].transform.parent.parent.gameObject);

            InputManager.MouseInputAllowed = true;

            TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("AssaultTutorial1"), TutorialArrows.None, new Vector2(0, -200), false, () =>
            {
                InputManager.MouseInputAllowed = false;

                TutorialMessageWindow.Instance.Close(() =>
                {
                    TutorialAnimator.SetTrigger("EndTutorial");

                    // Two 0.5-second steps: reveal the blueprint entries, then focus the first two
                    // entries for the second message. This needs at least two entries.
                    CoroutineScheduler.Invoke(() =>
                    {
                        Blueprint.ShowEntries();

                        CoroutineScheduler.Invoke(() =>
                        {
                            InputManager.MouseInputAllowed = true;

                            TutorialMessageWindow.Instance.Show(true, true);
                            TutorialMessageWindow.Instance.FocusObject(Blueprint.Entries[0].gameObject);
                            TutorialMessageWindow.Instance.FocusObject(Blueprint.Entries[1].gameObject);
                            TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("AssaultTutorial2"), TutorialArrows.BottomRightDiagonal, new Vector2(345, 30), false, () =>
                            {
                                GameSettings.Current.Tutorial.FirstAssault = true;
                                GameSettings.Current.Save();
                                TutorialMessageWindow.Instance.Close(callback);
                            }, TutorialArrows.Bottom);
                        }, 0.5f);

                    }, 0.5f);
                });
            });
            
        }
        else if (GameManager.State.Day != 0 && GameSettings.Current.Tutorial.AssaultTutorial == false)
        {
            TutorialMessageWindow.Instance.Show(true);
            TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("AssaultRealTutorial"), TutorialArrows.None, new Vector2(0,0), false, () =>
            {
                GameSettings.Current.Tutorial.AssaultTutorial = true;
                GameSettings.Current.Save();
                CameraBlurController.IsBlurEnabled = true;
                TutorialMessageWindow.Instance.Close(callback);
            });
        }
        else
        {
            // With no tutorial due, the callback runs right away, on the coroutine's first step.
            callback();
        }
    }

    [ContextMenu("Test")]
    void Test()
    {
        // Editor test that builds a new assault from the first database item, adds it to the state
        // and shows it.
        var a = AssaultDatabase.Instance.Items[0];

        var assault = new Assault(a.Id);
        GameManager.State.Assaults.Items.Add(assault);

        this.Show(assault, null);
    }
}
