/*
 * Shows the outcome of an investigation or an arrest. A coroutine sets the title, image and result
 * text, and adds a report card for each cop that has a professionalism change entry. It then waits
 * a second, plays the professionalism animation, waits another second and relabels the button from
 * Skip to Close. During the animation a Close press only sets shouldSkip, which shortens both
 * waits. In OnClose the cards are destroyed, and if any cops were listed, CopLevelUpWindow
 * receives them before the caller's callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationResultsWindow : BaseWindowSingleton<InvestigationResultsWindow>
{
  [SerializeField]
  private TextMeshProUGUI Title;
  [SerializeField]
  private Image InvestigationImage;
  [SerializeField]
  private Image ArrestImage;
  [SerializeField]
  private TextMeshProUGUI ResultTitle;
  [SerializeField]
  private TextMeshProUGUI ResultText;
  [SerializeField]
  private Transform CopListRoot;
  [SerializeField]
  private EmployeeCardReport EmployeeCardTemplate;
  [SerializeField]
  private TextMeshProUGUI CloseButtonText;
  /// <summary>
  /// Subset of the spawned cards whose change is nonzero; only these play the professionalism
  /// animation.
  /// </summary>
  private List<EmployeeCardReport> professionalismCards = new List<EmployeeCardReport>();
  private System.Action callback;
  private List<GameObject> cards = new List<GameObject>();
  private List<Employee> cops = new List<Employee>();
  /// <summary>
  /// Set by the first Close press while playingAnimation is true; makes WaitForSecondsOrSkip return
  /// within a frame.
  /// </summary>
  private bool shouldSkip;
  private bool playingAnimation;

  public void ShowArrest(InvestigationArrest arrest, System.Action callback)
  {
    this.Open();
    this.callback = callback;
    this.StartCoroutine(this.ShowArrestCoroutine(arrest));
  }

  public void ShowInvestigation(
    Investigation investigation,
    Dictionary<string, ProfessionalismChange> professionalismChanges,
    System.Action callback)
  {
    this.callback = callback;
    // When no assigned cop is alive and still employed, the window never opens and the callback
    // runs immediately.
    if (!this.HaveCops(investigation))
    {
      this.RaiseCloseCallback();
    }
    else
    {
      this.Open();
      this.StartCoroutine(this.ShowInvestigationCoroutine(investigation, professionalismChanges));
    }
  }

  private IEnumerator ShowArrestCoroutine(InvestigationArrest arrest)
  {
    this.Title.text = arrest.Title;
    this.CloseButtonText.text = TextDatabase.Localize("Skip");
    this.ResultText.text = TextDatabase.Localize("SuspectArrested");
    this.InvestigationImage.gameObject.SetActive(false);
    this.ArrestImage.gameObject.SetActive(true);
    this.ArrestImage.sprite = CrimeDatabase.Instance.SuspectArrestedWide;
    this.shouldSkip = false;
    this.playingAnimation = true;
    foreach (Employee cop in arrest.AllocatedResources)
    {
      if (arrest.ProfessionalismChanges.ContainsKey(cop.Id))
        this.AddCopCard(cop, arrest.ProfessionalismChanges[cop.Id]);
    }
    yield return (object) this.WaitForSecondsOrSkip(1f);
    this.PlayProfessionalismAnimation();
    yield return (object) this.WaitForSecondsOrSkip(1f);
    this.playingAnimation = false;
    this.CloseButtonText.text = TextDatabase.Localize("Close");
  }

  private IEnumerator ShowInvestigationCoroutine(
    Investigation investigation,
    Dictionary<string, ProfessionalismChange> professionalismChanges)
  {
    this.Title.text = investigation.Title;
    this.CloseButtonText.text = TextDatabase.Localize("Skip");
    this.ResultText.text = TextDatabase.Localize("InvestigationCompleted");
    this.InvestigationImage.gameObject.SetActive(true);
    this.ArrestImage.gameObject.SetActive(false);
    this.InvestigationImage.sprite = investigation.Image;
    this.shouldSkip = false;
    this.playingAnimation = true;
    // Only cops with an entry in professionalismChanges get a card, so a cop without one is
    // neither shown nor passed to CopLevelUpWindow.
    foreach (string allCopsId in investigation.Cops.AllCopsIds)
    {
      Employee cop = GameManager.State.Employees[allCopsId];
      if (professionalismChanges.ContainsKey(allCopsId))
        this.AddCopCard(cop, professionalismChanges[cop.Id]);
    }
    yield return (object) this.WaitForSecondsOrSkip(1f);
    this.PlayProfessionalismAnimation();
    yield return (object) this.WaitForSecondsOrSkip(1f);
    this.playingAnimation = false;
    this.CloseButtonText.text = TextDatabase.Localize("Close");
  }

  /// <summary>
  /// Counts timeToWait down by Time.deltaTime after each frame; with 1 second at 60 fps that is
  /// about 60 frames. shouldSkip is tested before each wait, so a skip ends the loop within one
  /// frame, or at once if it was already set.
  /// </summary>
  private IEnumerator WaitForSecondsOrSkip(float timeToWait)
  {
    while (!this.shouldSkip)
    {
      yield return (object) null;
      timeToWait -= Time.deltaTime;
      if ((double) timeToWait <= 0.0)
        break;
    }
  }

  private void AddCopCard(Employee cop, ProfessionalismChange change)
  {
    EmployeeCardReport employeeCardReport = UnityEngine.Object.Instantiate<EmployeeCardReport>(this.EmployeeCardTemplate, this.CopListRoot, false);
    employeeCardReport.Initialize(cop);
    // A zero change still gets a card and counts as a listed cop, but shows no professionalism
    // change.
    if (change.Change != 0)
    {
      employeeCardReport.InitializeProfessionalism(change.Original, change.Change);
      this.professionalismCards.Add(employeeCardReport);
    }
    this.cards.Add(((Component) employeeCardReport).gameObject);
    this.cops.Add(cop);
  }

  private void PlayProfessionalismAnimation()
  {
    foreach (EmployeeCardReport professionalismCard in this.professionalismCards)
      professionalismCard.PlayProfessionalismAnimation();
    SoundEffectManager.PlaySound("UIProfessionalityUp");
    VibrationManager.PlayVibration(VibrationTypes.LightNotice);
  }

  private bool HaveCops(Investigation investigation)
  {
    foreach (string allCopsId in investigation.Cops.AllCopsIds)
    {
      Employee employee = GameManager.State.Employees[allCopsId];
      if (!employee.IsDead && !employee.IsFired)
        return true;
    }
    return false;
  }

  public override void Close()
  {
    // While the animation plays, the first press only sets shouldSkip; any later press, or any
    // press after playingAnimation is cleared, closes the window.
    if (this.playingAnimation && !this.shouldSkip)
    {
      this.shouldSkip = true;
    }
    else
    {
      base.Close();
    }
  }

  protected override void OnClose()
  {
    this.professionalismCards.Clear();
    foreach (UnityEngine.Object card in this.cards)
      UnityEngine.Object.Destroy(card);
    this.cards.Clear();
    // With listed cops, the caller's callback waits until CopLevelUpWindow finishes, and the cops
    // list is cleared only after that.
    if (this.cops.Count > 0)
    {
      BaseWindowSingleton<CopLevelUpWindow>.Instance.Show(this.cops, (System.Action) (() =>
      {
        this.RaiseCloseCallback();
        this.cops.Clear();
      }));
    }
    else
      this.RaiseCloseCallback();
  }

  /// <summary>
  /// The field is cleared before invoking, so each stored callback runs at most once even if
  /// several close paths reach here.
  /// </summary>
  private void RaiseCloseCallback()
  {
    System.Action callback = this.callback;
    if (callback == null)
      return;
    this.callback = (System.Action) null;
    callback();
  }
}
