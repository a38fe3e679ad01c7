/*
 * Fills one row of the investigation list with the investigation's title and image. It creates an
 * employee card for each non-null cop work item and places that card in the slot with the same
 * index. OpenInvestigation passes the investigation back to the owning window.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationListItem : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private Image Image;
	[SerializeField] private EmployeeCard EmployeeCardTemplate;
	[SerializeField] private List<InvestigationListCopSlot> CardSlots;

	private Investigation investigation;
	private InvestigationListWindow window;

	public void Initialize(Investigation investigation, InvestigationListWindow window)
	{
		this.investigation = investigation;
		this.window = window;
		Title.text = investigation.Title;
		Image.sprite = investigation.Image;
		var items = investigation.Cops.WorkItems;
		if (items != null)
		{
			// The slot index follows the work-item index, so a null entry leaves its slot empty,
			// and CardSlots needs at least as many entries as WorkItems.
			for (var i = 0; i < items.Count; ++i)
			{
				var item = items[i];
				if (item == null)
					continue;
				AddEmployee(i, item);
			}
		}
	}

	public void OpenInvestigation()
	{
		window.OpenInvestigaion(investigation);
	}

	private void AddEmployee(int slot, InvestigationWorkItem workItem)
	{
		var card = Instantiate(EmployeeCardTemplate);
		card.Initialize(workItem.Cop);
		CardSlots[slot].AddCard(card, workItem.ActionIcon);
	}
}
