/*
 * A list item that shows a day number, forwards clicks to the callback given in Initialize, and
 * drives an Animator bool from its selection flag.
 */
using System;
using TMPro;
using UnityEngine;

public class CalendarDayButton : ListUIItem
{
  [SerializeField]
  private TextMeshProUGUI Text;
  [SerializeField]
  private Animator Animator;
  private bool isSelected;
  private Action clickCallback;
  private static int IsSelectedHash = Animator.StringToHash("IsSelected");

  public bool IsChosen
  {
    get => this.isSelected;
    set
    {
      // Skips the Animator call when the value is unchanged; OnEnable resets the flag without
      // touching the Animator.
      if (this.isSelected == value)
        return;
      this.isSelected = value;
      this.Animator.SetBool(CalendarDayButton.IsSelectedHash, value);
    }
  }

  public void Initialize(int day, System.Action clickCallback)
  {
    this.clickCallback = clickCallback;
    this.Text.text = day.ToString();
  }

  protected override void OnClick()
  {
    System.Action clickCallback = this.clickCallback;
    if (clickCallback == null)
      return;
    clickCallback();
  }

  private void OnEnable() => this.isSelected = false;
}
