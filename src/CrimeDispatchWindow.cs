/*
 * Dispatch window for a crime or day-zero assignment. The summed professionalism of the assigned
 * employees goes to the gauge, and sending is allowed only once it reaches the assignment's
 * required value. OnInitialize sets the required value and the colors, and OnCardsChanged
 * recomputes the sum. ShouldBeSent blocks a team whose employees are all disloyal. On day 0,
 * opening the window also runs a one-time tutorial step.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CrimeDispatchWindow : DispatchWindowSingletone<CrimeDispatchWindow>
{
    [SerializeField]
    TextMeshProUGUI TitleText;

    [SerializeField]
    AssignmentGauge Gauge;

    [SerializeField]
    List<Image> ColoredElements;

    public Animator TutorialAnimation;

    int currentPoints;
    Crime crime;

    protected override bool CanSend
    {
        get
        {
            return currentPoints >= professionalism;
        }
    }

    int professionalism;

    protected override void OnCardsChanged()
    {
        currentPoints = 0;
        for (int i = 0; i < Resources.Count; i++)
        {
            var resource = Resources[i];
            if (resource is Employee)
            {
                currentPoints += (resource as Employee).Stats.Professionalism;
            }
        }

        Gauge.SetCurrentPoints(currentPoints);
    }

    protected override void OnInitialize(Assignment assignment)
    {
        crime = assignment as Crime;
        if (crime != null)
        {
            professionalism = crime.Professionalism;
        }
        else
        {
            // Any assignment that is not a Crime is read as a DayZeroAssignment.
            professionalism = (assignment as DayZeroAssignment).Professionalism;
        }

        Gauge.Initialize(professionalism, assignment);

        TitleText.color = assignment.TextColor;


        foreach (var image in ColoredElements)
        {
            image.color = assignment.Color;
        }
    }

    protected override void OnOpen()
    {
        ShowTutorial();
    }

    int employeesCount;
    void ShowTutorial()
    {
        // Runs only on day 0, and only until the tutorial flag has been saved as seen.
        if (GameSettings.Current.Tutorial.CIPTutorial || GameManager.State.Day != 0)
        {
            return;
        }

        TutorialAnimation.gameObject.SetActive(true);

        TutorialMessageWindow.Instance.Show(false, false, null);
        TutorialMessageWindow.Instance.FocusObject(TutorialAnimation.gameObject, false, null);
        // Dismissing the message marks the tutorial as done and saves the settings. The pin
        // animation plays only after the tutorial window has finished closing.
        TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("CIPPinTutorial2"), TutorialArrows.None, new Vector2(0, -100), false, () =>
        {
            GameSettings.Current.Tutorial.CIPTutorial = true;
            GameSettings.Current.Save(null);
            TutorialMessageWindow.Instance.Close(() =>
            {
                TutorialAnimation.SetTrigger(AnimationHashes.Play);
            });
        });
    }

    protected override bool ShouldBeSent()
    {
        var disloyal = true;
        Employee lastOfficer = null;
        employeesCount = 0;
        foreach (var resource in Resources)
        {
            var cop = resource as Employee;
            if (cop == null)
            {
                continue;
            }

            employeesCount++;

            if (cop.Stats.IsLoyal)
            {
                disloyal = false;
                // One loyal cop ends the check. When the loop finishes without finding one,
                // employeesCount has counted every employee, and that count picks the one-cop
                // message or the general one.
                break;
            }

            // Of the disloyal employees, the one that compares greatest delivers the message.
            if (lastOfficer == null || cop.CompareTo(lastOfficer) > 0)
            {
                lastOfficer = cop;
            }
        }

        // With no employees at all, lastOfficer stays null and sending goes ahead.
        if (disloyal && lastOfficer != null)
        {
            var text = employeesCount == 1 ? TextDatabase.Localize("DisloyalCrimeMessageOneCop") : TextDatabase.Localize("DisloyalCrimeMessage");
            EmployeeMessageWindow.Instance.Show(lastOfficer, text, true, null);
            return false;
        }

        return true;
    }

    protected override void OnClose()
    {
        TutorialAnimation.gameObject.SetActive(false);
        base.OnClose();
    }
}
