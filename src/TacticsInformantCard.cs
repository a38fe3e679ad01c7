/*
 * Card for one informant on the clue screen. Initialize fills it from the tactics database and
 * stores the callbacks that receive the card on highlight and click.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TacticsInformantCard : UIListItem
{
	[SerializeField] private Image Portrait = null;
	[SerializeField] private UITextLocalizer Name = null;
	[SerializeField] private UITextLocalizer Description = null;
	[SerializeField] private UITextLocalizer Text = null;
	[SerializeField] private Image Checkbox = null;

    private Action<TacticsInformantCard> onSelectCallback;
    private Action<TacticsInformantCard> onClickCallback;

    public int Index { get; private set; }

    public void Initialize(string tacticsId, int informantIndex, bool bought, Action<TacticsInformantCard> onSelect, Action<TacticsInformantCard> onClick)
    {
        onSelectCallback = onSelect;
        onClickCallback = onClick;

        // 1-based informant index, read by callers through the card passed to the callbacks.
        Index = informantIndex;

		gameObject.SetActive(true);

		Portrait.sprite = TacticsDatabase.GetInformantPortrait(tacticsId, informantIndex);
		Name.SetId(TacticsDatabase.GetInformantNameId(tacticsId, informantIndex));
		Description.SetId(TacticsDatabase.GetInformantDescriptionId(tacticsId, informantIndex));
		Text.SetId(TacticsDatabase.GetInformantPreludeId(tacticsId, informantIndex));
        // The checkbox shows only for bought informants and is tinted with the informant's color.
        Checkbox.enabled = bought;
        Checkbox.color = TacticsDatabase.GetInformantColor(tacticsId, informantIndex);
    }


    /// <summary>
    /// Shows the checkbox when the informant is bought, hides it otherwise.
    /// </summary>
    public void SetBought(bool value)
    {
        Checkbox.enabled = value;
    }

    protected override void OnClick()
    {
        // The callbacks are not null-checked, so Initialize must run before the card can be
        // clicked or highlighted.
        onClickCallback(this);
    }

	protected override void OnHighlight()
	{
        onSelectCallback(this);
	}
}
