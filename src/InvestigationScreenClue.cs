/*
 * A clue card on the investigation board. Initialize stores the investigation and clue index, then
 * fills the name, description and paper colors from the investigation's clue data. Highlight and
 * Dehighlight simulate pointer enter and exit on its Button, and ZoomIn opens
 * InvestigationClueWindow for the same index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvestigationScreenClue : MonoBehaviour
{
  [SerializeField]
  private Button Button;
  [SerializeField]
  private UITextLocalizer Name;
  [SerializeField]
  private UITextLocalizer Description;
  [SerializeField]
  private Image BottomPaper;
  [SerializeField]
  private Image TopPaper;
  [System.NonSerialized]
  private Investigation investigation;
  private int clueIndex;
  private PointerEventData pointerData;

  public void Initialize(Investigation investigation, int clueIndex)
  {
    this.investigation = investigation;
    this.clueIndex = clueIndex;
    this.Name.SetId(investigation.Clues.GetWitnessNameId(clueIndex));
    this.Description.SetId(investigation.Clues.GetWitnessDescriptionId(clueIndex));
    this.TopPaper.color = investigation.Clues.GetClueColor(clueIndex);
    // The bottom sheet is the clue color multiplied by 0.9 grey, a slightly darker shade of the
    // top; white (1,1,1) becomes (0.9,0.9,0.9), with alpha kept.
    this.BottomPaper.color = new Color(0.9f, 0.9f, 0.9f, 1f) * investigation.Clues.GetClueColor(clueIndex);
  }

  public void Highlight()
  {
    if (this.pointerData == null)
      this.pointerData = new PointerEventData(EventSystem.current);
    this.Button.OnPointerEnter(this.pointerData);
  }

  public void Dehighlight()
  {
    if (this.pointerData == null)
      this.pointerData = new PointerEventData(EventSystem.current);
    this.Button.OnPointerExit(this.pointerData);
  }

  public void ZoomIn()
  {
    BaseWindowSingleton<InvestigationClueWindow>.Instance.Show(this.investigation, this.clueIndex);
  }
}
