/*
 * Asks in two steps whether to indict the suspect whose sequence was completed. The first Indict
 * press shows a confirmation question and relabels the buttons Yes and No; the second press closes
 * with pressCharges true. Close before confirming closes with false, while Close after confirming
 * only backs out to the first step. OnClose hands the result to the stored callback and clears it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SequenceCompletedPopup : BaseWindowSingleton<SequenceCompletedPopup>
{
  [Space(20f)]
  [SerializeField]
  private TextMeshProUGUI Title;
  [SerializeField]
  private Image Portrait;
  [SerializeField]
  private TextMeshProUGUI Name;
  [SerializeField]
  private TextMeshProUGUI Surname;
  [SerializeField]
  private TextMeshProUGUI Description;
  [SerializeField]
  private TextMeshProUGUI Question;
  [SerializeField]
  private GameObject QuestionContainer;
  [SerializeField]
  private TextMeshProUGUI CloseButtonText;
  [SerializeField]
  private TextMeshProUGUI IndictButtonText;
  private bool confirmationShown;
  private Action<bool> callback;
  private bool pressCharges;

  public void Show(SuspectInvestigation investigation, Action<bool> callback)
  {
    this.Portrait.sprite = investigation.Portrait;
    this.Name.text = investigation.FirstName;
    this.Surname.text = investigation.Surname;
    this.Description.text = investigation.Description;
    this.callback = callback;
    // Reset on every Show so a previous confirmation or answer does not carry over.
    this.confirmationShown = false;
    this.pressCharges = false;
    this.IndictButtonText.text = TextDatabase.Localize("Indict");
    this.CloseButtonText.text = TextDatabase.Localize("Close");
    this.Open();
  }

  public void Indict()
  {
    if (this.confirmationShown)
    {
      this.pressCharges = true;
      // base.Close is used here because this class's own Close override would only back out of the
      // confirmation.
      base.Close();
    }
    else
    {
      this.confirmationShown = true;
      this.QuestionContainer.GetComponent<Animator>().SetTrigger("Show");
      this.IndictButtonText.text = TextDatabase.Localize("Yes");
      this.CloseButtonText.text = TextDatabase.Localize("No");
    }
  }

  public override void Close()
  {
    if (!this.confirmationShown)
    {
      this.QuestionContainer.GetComponent<Animator>().SetTrigger("Hide");
      base.Close();
    }
    else
    {
      this.confirmationShown = false;
      this.QuestionContainer.GetComponent<Animator>().SetTrigger("Hide");
      this.IndictButtonText.text = TextDatabase.Localize("Indict");
      this.CloseButtonText.text = TextDatabase.Localize("Close");
    }
  }

  protected override void OnClose()
  {
    this.QuestionContainer.GetComponent<Animator>().SetTrigger("Hide");
    // The callback is cleared before invoking, so it receives the answer once per Show.
    Action<bool> callback = this.callback;
    this.callback = (Action<bool>) null;
    callback(this.pressCharges);
  }
}
