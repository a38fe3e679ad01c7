/*
 * Opens a notice window with localized title, message and button text, formatting the suspect's
 * full name into the message; the text is set after Open.
 */
using TMPro;
using UnityEngine;

public class InvestigationWrongLocationWindow : BaseWindowSingleton<InvestigationWrongLocationWindow>
{
  [SerializeField]
  private TextMeshProUGUI Title;
  [SerializeField]
  private TextMeshProUGUI Message;
  [SerializeField]
  private TextMeshProUGUI CloseButtonText;

  public void Show(SuspectInvestigation suspect)
  {
    this.Open();
    this.Title.text = TextDatabase.Localize("ArrestWrongPlaceTitle");
    this.Message.text = string.Format(TextDatabase.Localize("ArrestWrongPlaceMessage"), (object) suspect.FullName);
    this.CloseButtonText.text = TextDatabase.Localize("Ok");
  }
}
