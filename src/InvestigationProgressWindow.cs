/*
 * Lists a card for each cop work item of an investigation. Closing the window destroys the cards,
 * and when the close came from OpenInvestigation it shows the investigation screen.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationProgressWindow : BaseWindowSingleton<InvestigationProgressWindow>
{
	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private RectTransform ResourcesListRoot;
	[SerializeField] private InvestigationCopCard CopCardTemplate;

	private Investigation investigation;
	private bool openInvestigation;
	private List<InvestigationCopCard> cards = new List<InvestigationCopCard>();

	public void Show(Investigation investigation)
	{
		this.investigation = investigation;
		// Reset on each Show so that closing any other way does not open the investigation.
		openInvestigation = false;
		Open();
		foreach(var cop in investigation.Cops.WorkItems)
		{
			AddCopCard(cop);
		}
	}

	public void AddCopCard(InvestigationWorkItem cop)
	{
		var card = Instantiate(CopCardTemplate);
		card.transform.SetParent(ResourcesListRoot, false);
		card.Initialize(cop);
		cards.Add(card);
	}

	public void OpenInvestigation()
	{
		openInvestigation = true;
		Close();
	}

	protected override void OnClose()
	{
		foreach (var card in cards)
			Destroy(card.gameObject);
		// Clearing the list after destroying the cards keeps the next Show from destroying stale
		// references.
		cards.Clear();
		if(openInvestigation)
			InvestigationScreen.Instance.Show(investigation, null, null, false);
	}
}
