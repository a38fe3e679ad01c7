/*
 * Fills the single-instance message window for one of two purchase confirmations, an item or a
 * hired officer, by enabling only the matching panel and setting the localized message before
 * opening it. Each method sets every field it shows, so either one can follow the other.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CarterBuyMessage : BaseWindowSingleton<CarterBuyMessage>
{
	[SerializeField]
	private UnitInfoCard UnitInfo;

	[SerializeField]
	private GameObject ItemInfoRoot;

	[SerializeField]
	private Image ItemIcon;

	[SerializeField]
	private TextMeshProUGUI ItemTitle;

	[SerializeField]
	private TextMeshProUGUI ItemDescription;

	[SerializeField]
	private TextMeshProUGUI Message;

	public void ShowItem(TacticsItems item)
	{
		UnitInfo.gameObject.SetActive(value: false);
		ItemInfoRoot.SetActive(value: true);
		ItemIcon.sprite = item.GetIcon();
		ItemTitle.text = item.GetName();
		ItemDescription.text = item.GetDescription();
		Message.text = TextDatabase.Localize("CarterItemBuyMessage");
		Open();
	}

	public void ShowCop(Employee cop)
	{
		ItemInfoRoot.SetActive(value: false);
		UnitInfo.gameObject.SetActive(value: true);
		UnitInfo.Initialize(cop, null);
		Message.text = TextDatabase.Localize("CarterHireMessage");
		Open();
	}
}
