/*
 * Shows the outcome report for a crime. Show stores the crime and starts InitializeCrime, a timed
 * coroutine. It fills in the title and colors and adds a card for each employee who arrived. It
 * then reveals the suspect, civilian and cop result tiles and the card list, with pauses between
 * steps. CrimeReportUIItem draws one result tile with its label, color and sound. Closing runs a
 * chain of follow-up windows (loot, cop preference messages, level-ups and a final message), and
 * the crime state is cleared after the last one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public class CrimeReportUIItem : MonoBehaviour
{
    [SerializeField]
    Image Image;

    [SerializeField]
    Image LabelBackground;

    [SerializeField]
    UITextLocalizer Text;

    /// <summary>
    /// The label id is the result's enum name, with 2 added for the multiple-units variant. The
    /// label color depends on whether the result counts as good, and the sound played has the same
    /// name as the enum value.
    /// </summary>
    public void Set(CrimeResults result, bool wide = true, bool multipleUnits = false)
    {
        var textId = result.ToString();
        if (multipleUnits)
        {
            textId += "2";
        }

        Text.SetId(textId);
        LabelBackground.color = result.IsGoodResult() ? CrimeDatabase.Instance.GoodResultColor : CrimeDatabase.Instance.BadResultColor;
        Image.sprite = result.GetImage(wide);

        SoundEffectManager.PlaySound(result.ToString());
    }

    public void SetFalseAlarm()
    {
        Text.SetId("FalseAlarm");
        LabelBackground.color = CrimeDatabase.Instance.GoodResultColor;
        Image.sprite = CrimeDatabase.Instance.FalseAlarm;
    }
}

public class CrimeReportWindow : BaseWindowSingleton<CrimeReportWindow>
{
    [SerializeField]
    TextMeshProUGUI Title;

    [SerializeField]
    TextMeshProUGUI ResultText;

    [SerializeField, Space(20)]
    Animator ImageListAnimator;

    [SerializeField]
    CrimeReportUIItem SuspectImage1;

    [SerializeField]
    CrimeReportUIItem SuspectImage2;

    [SerializeField]
    CrimeReportUIItem CivilianImage;

    [SerializeField]
    CrimeReportUIItem CopImage;

    [SerializeField, Space(20)]
    Transform CopListRoot;

    [SerializeField]
    EmployeeCardReport EmployeeCardTemplate;

    [SerializeField]
    TextMeshProUGUI CloseButtonText;

    [SerializeField]
    List<Image> ColoredElements;

    CrimeResult result;

    [NonSerialized]
    Assignment assignment;

    [NonSerialized]
    Crime crime;

    List<GameObject> cards = new List<GameObject>();
    List<EmployeeCardReport> reportCards = new List<EmployeeCardReport>();

    public void Show(Crime crime)
    {
        this.crime = crime;
        this.assignment = crime;
        this.result = crime.Result;

        Open();

        StartCoroutine(InitializeCrime());
    }

    /// <summary>
    /// Set while cards are added, when any employee's professionalism rose or fell. Reset by
    /// ClearAll and read when the change animation plays.
    /// </summary>
    bool changeUp = false;
    bool changeDown = false;

    public void ShowCopPreferences(Action callback)
    {
        var copsWithFeministSkills = new List<Employee>();
        foreach (var resource in this.assignment.AllocatedResources)
        {
            var cop = resource as Employee;
            if (cop == null || cop.IsDead)
            {
                continue;
            }

            // When the crime did not succeed, collects the living employees with CharacterPreset
            // 3. They are passed to the message window, and each one is told to Stay.
            if (cop.CharacterPreset == 3 && !CrimeResultsExtensions.IsSuccess(result.Result))
            {
                copsWithFeministSkills.Add(resource as Employee);
            }
        }

        EmployeeMessageWindow.Instance.Show(copsWithFeministSkills, null, true, callback);

        foreach (var cop in copsWithFeministSkills)
        {
            cop.Stay();
        }
    }

    public override void Close()
    {
        Animator.SetBool(AnimationHashes.Next, true);
        base.Close();
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Each step opens the next from its completion callback, so the windows appear one after
        // another. Result, crime and assignment are cleared only at the very end, because the
        // earlier steps still read them.
        ShowLoot(result.FoundLoot, 0, () =>
        {
            ShowCopPreferences(() =>
            {
                CopLevelUpWindow.Instance.Show(crime.Cops, () =>
                {
                    EmployeeMessageWindow.Instance.ShowFeministMessage(() =>
                    {
                        GameManager.State.InYourFaceMissions.CheckSpecialConditions();
                        result = null;
                        crime = null;
                        this.assignment = null;
                    });
                });
            });
        });
    }

    IEnumerator InitializeCrime()
    {
        SetBasicInfo();
        SetCloseButton();
        AdjustColors();

        if (!crime.IsFalseAlarm)
        {
            AddResourceCards();
        }

        if (crime.Cops.Count > 0 && !crime.IsFalseAlarm)
        {
            Animator.SetBool("IsListActive", true);
        }

        yield return new WaitForSeconds(0.5f);

        // A false alarm shows a single tile, reveals the close button half a second later and
        // stops there. No cards or cop tiles appear.
        if (crime.IsFalseAlarm)
        {
            SoundEffectManager.PlaySound("FalseAlarm");
            SuspectImage1.SetFalseAlarm();
            ImageListAnimator.SetTrigger(AnimationHashes.SuspectAlone);

            yield return new WaitForSeconds(0.5f);

            Animator.SetTrigger(AnimationHashes.ShowCloseButton);

            yield break;
        }

        // When a civilian can die, the suspect uses the second tile, next to the civilian tile,
        // with the narrow image. A suspect alone uses the first tile with the wide image.
        var suspectImage = crime.CivilianCanDie ? SuspectImage2 : SuspectImage1;

        // When several flags are set, arrested wins over dead, and dead over escaped.
        if (result.Result.Has(CrimeResults.SuspectArrested))
        {
            suspectImage.Set(CrimeResults.SuspectArrested, !crime.CivilianCanDie);
        }
        else if (result.Result.Has(CrimeResults.SuspectDead))
        {
            suspectImage.Set(CrimeResults.SuspectDead, !crime.CivilianCanDie);
        }
        else
        {
            suspectImage.Set(CrimeResults.SuspectEscaped, !crime.CivilianCanDie);
        }

        if (crime.CivilianCanDie)
        {
            if (result.Result.Has(CrimeResults.CiviliansDead))
            {
                CivilianImage.Set(CrimeResults.CiviliansDead);
            }
            else
            {
                CivilianImage.Set(CrimeResults.CiviliansLive);
            }

            ImageListAnimator.SetTrigger(AnimationHashes.SuspectAndCivilian);
        }
        else
        {
            ImageListAnimator.SetTrigger(AnimationHashes.SuspectAlone);
        }

        yield return new WaitForSeconds(0.5f);

        // With cops present, the cop tile appears only for deaths or injuries, and deaths win over
        // injuries. Then the list is shown, and an extra second is allowed for the animation if
        // any professionalism changed. For example, injured cops give waits of 0.5, 0.5, 0.5 and 1
        // second before the list.
        if (crime.Cops.Count > 0)
        {
            yield return new WaitForSeconds(0.5f);

            if (result.Result.Has(CrimeResults.CopsDead) || result.Result.Has(CrimeResults.CopsInjured))
            {
                if (result.Result.Has(CrimeResults.CopsDead))
                {
                    CopImage.Set(CrimeResults.CopsDead);
                }
                else
                {
                    CopImage.Set(CrimeResults.CopsInjured);
                }

                ImageListAnimator.SetTrigger(AnimationHashes.Cop);

                yield return new WaitForSeconds(1);
            }

            Animator.SetTrigger(AnimationHashes.ShowList);

            yield return new WaitForSeconds(0.5f);

            if (PlayProfessionalismAnimation())
            {
                yield return new WaitForSeconds(1f);
            }
        }
        else
        {
            // Without cops, the close button is revealed right after the suspect and civilian
            // tiles, about one second after opening.
            Animator.SetTrigger(AnimationHashes.ShowCloseButton);
        }
    }

    void SetCloseButton()
    {
        // The button reads Next when loot follows, or when a living cop who has not been fired has
        // level-up points, because those windows open after closing. Otherwise it reads Close.
        // This runs after SetBasicInfo, so its choice replaces the Next set there.
        var showNext = false;
        foreach (var cop in crime.Cops)
        {
            if (!cop.IsDead && !cop.IsFired && cop.Stats.LevelUpPoints > 0)
            {
                showNext = true;
                break;
            }
        }

        if (result.FoundLoot.Count > 0 || showNext)
        {
            CloseButtonText.text = TextDatabase.Localize("Next");
        }
        else
        {
            CloseButtonText.text = TextDatabase.Localize("Close");
        }
    }

    /// <summary>
    /// Shows the loot entries one at a time: each window's close callback calls this again with the
    /// next index. An empty list goes straight to the callback.
    /// </summary>
    void ShowLoot(List<string> loots, int index, Action callback)
    {
        if (index < loots.Count)
        {
            GenericMessageWindow.Instance.ShowReceivedLoot(loots[index], null, null, null, () =>
              {
                  ShowLoot(loots, index + 1, callback);
              }, false);
        }
        else if (callback != null)
        {
            callback();
        }
    }

    void SetBasicInfo()
    {
        ClearAll();

        Title.text = assignment.Title + ": " + assignment.Location.Name;
        // A combined title longer than 30 characters falls back to the title alone. A 20-character
        // title with a 10-character location gives 32 characters and is shortened.
        if (Title.text.Length > 30)
        {
            Title.text = assignment.Title;
        }
        if (result != null && !string.IsNullOrEmpty(result.ReportText))
        {
            ResultText.gameObject.SetActive(true);
            ResultText.text = result.ReportText;
        }

        CloseButtonText.text = TextDatabase.Localize("Next");
    }

    void AdjustColors()
    {
        if (result == null || crime == null)
            return;

        foreach (var image in ColoredElements)
        {
            Color color;

            // && binds tighter than ||, so a false alarm is always good. Otherwise the crime must
            // have succeeded and the team must have arrived.
            if (result.Result.IsSuccess() && crime.SuccessfullyArrived || crime.IsFalseAlarm)
            {
                color = CrimeDatabase.Instance.GoodResultColor;
            }
            else
            {
                color = CrimeDatabase.Instance.BadResultColor;
            }

            // Alpha is set to 1 whatever alpha the database color has.
            image.color = new Color(color.r, color.g, color.b, 1);
        }
    }

    void ClearAll()
    {
        // Cards from a previous report are destroyed so the window can be reused.
        foreach (var card in cards)
        {
            Destroy(card);
        }

        cards.Clear();
        reportCards.Clear();

        ResultText.gameObject.SetActive(false);

        changeUp = changeDown = false;
    }

    void AddResourceCards()
    {
        // No cards are added when the team never arrived.
        if (!assignment.SuccessfullyArrived)
        {
            return;
        }

        foreach (var resource in assignment.AllocatedResources)
        {
            if (resource is Employee)
            {
                AddCopCard(resource as Employee);
            }
        }
    }

    void AddCopCard(Employee cop)
    {
        var card = Instantiate(EmployeeCardTemplate, CopListRoot, false);
        card.Initialize(cop);
        cards.Add(card.gameObject);

        ProfessionalismChange change;
        // Only cops with a recorded professionalism change get the change display and are added to
        // reportCards for the animation.
        if (result != null && result.ProfessionalismChanges.TryGetValue(cop.Id, out change))
        {
            card.InitializeProfessionalism(change.Original, change.Change);

            if (change.Change > 0)
                changeUp = true;

            if (change.Change < 0)
                changeDown = true;

            reportCards.Add(card);
        }
    }

    bool PlayProfessionalismAnimation()
    {
        foreach (var card in reportCards)
        {
            card.PlayProfessionalismAnimation();
        }

        // When changes go both ways, the rise sound and the light vibration are used. The return
        // value tells InitializeCrime whether to wait for the animation.
        if (changeUp)
        {
            SoundEffectManager.PlaySound("UIProfessionalityUp");
            VibrationManager.PlayVibration(VibrationTypes.LightNotice, false);
        }
        else if (changeDown)
        {
            SoundEffectManager.PlaySound("UIProfessionalityDown");
            VibrationManager.PlayVibration(VibrationTypes.HardNotice, false);
        }

        return changeUp || changeDown;
    }
}
