/*
 * Fills a read-only item card from a TacticsItems value with its icon, name, description and owned
 * count. The count is shown only when above zero, and unowned items get a gray border and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemCard : MonoBehaviour
{
	[SerializeField]
	private Image Icon;

	[SerializeField]
	private TMPro.TextMeshProUGUI Title;

	[SerializeField]
	private TMPro.TextMeshProUGUI Description;

	[SerializeField]
	private TMPro.TextMeshProUGUI Count;

	[SerializeField]
	private GameObject CountRoot;

	[SerializeField]
	private Image Border;

	public void Initialize(TacticsItems item)
	{
		Icon.sprite = item.GetIcon();
		Title.text = item.GetName();
		Description.text = item.GetDescription();
		int itemCount = GameManager.State.Inventory.GetItemCount(item);
		// At zero the count text is left unchanged because its root is hidden.
		CountRoot.gameObject.SetActive(itemCount > 0);
		if (itemCount > 0)
		{
			Count.text = itemCount.ToString();
		}
		Border.color = ((itemCount > 0) ? Color.white : Color.gray);
		Icon.color = ((itemCount > 0) ? Color.white : Color.gray);
	}
}
