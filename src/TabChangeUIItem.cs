/*
 * List row showing a signed tab change and its reason. Positive amounts get an explicit plus: 3
 * shows "+3", while 0 and -2 print as is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TabChangeUIItem : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI TabsAmount;

	[SerializeField]
	private TextMeshProUGUI Description;

	public void Initialize(int tabs, string description)
	{
		if (tabs > 0)
		{
			TabsAmount.text = "+" + tabs;
		}
		else
		{
			TabsAmount.text = tabs.ToString();
		}

		Description.text = description;
	}
}
