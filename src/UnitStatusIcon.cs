/*
 * Shows the icon object with a number as text; a null sprite keeps whatever sprite the Image
 * already had.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitStatusIcon : MonoBehaviour
{
	[SerializeField]
	private Image Icon;

	[SerializeField]
	private TextMeshProUGUI Number;

	public void Show(Sprite icon, int number)
	{
		base.gameObject.SetActive(value: true);
		if (icon != null)
		{
			Icon.sprite = icon;
		}
		Number.text = number.ToString();
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
	}
}
