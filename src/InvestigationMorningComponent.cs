/*
 * Shows one investigation panel on the morning screen with a row of cop cards. Cards fill strictly
 * in order: lastCardIndex is the last filled card, with -1 meaning none. AddCop fills the next
 * card and hides the previous card's controls, and RemoveCop empties the last card and returns its
 * cop to the screen's list, so only the most recent assignment can be edited. IsActive toggles
 * raycast blocking, so only the panel in view takes input.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationMorningComponent : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private TextMeshProUGUI Description;
	[SerializeField] private Image MainImage;
	[SerializeField] private InvestigationAssignedCopCard CopCardTemplate;
	[SerializeField] private Transform ListRoot;
	[SerializeField] private CanvasGroup Group;
	[System.NonSerialized] private List<InvestigationAssignedCopCard> cards = new List<InvestigationAssignedCopCard>();

	public Investigation Investigation { get; private set; }
	private int lastCardIndex = -1;
	public bool IsActive
	{
		get { return Group.blocksRaycasts; }
		set { Group.blocksRaycasts = value; }
	}

	public void Initialize(Investigation investigation)
	{
		this.Investigation = investigation;
		Title.text = investigation.Title;
		Description.text = investigation.Description;
		MainImage.sprite = investigation.Image;

		for (var i = 0; i < investigation.Suspects.Count; ++i)
		{
			var suspect = investigation.Suspects[i];
			if (suspect.Indicted)
				continue;

			AddCard();
		}

		// One empty card is made per non-indicted suspect, plus one spare when that gives fewer
		// than three; one suspect gives two cards, three suspects give three.
		if (cards.Count < 3)
		{
			AddCard();
		}
	}

	public void AddCard()
	{
		var card = Instantiate(CopCardTemplate);
		card.transform.SetParent(ListRoot, false);
		card.MakeEmpty();
		cards.Add(card);
	}

	public bool AddCop(Employee cop)
	{
		// Refuses when every card is filled.
		if (lastCardIndex == cards.Count - 1)
			return false;

		if (lastCardIndex >= 0)
		{
			cards[lastCardIndex].HideControls();
		}

		lastCardIndex++;
		Investigation.Cops.AddCop(cop);
		cards[lastCardIndex].InitializeCop(Investigation, cop, this);
		return true;
	}

	public void ChangeAction()
	{
		if (lastCardIndex == -1)
			return;

		cards[lastCardIndex].SelectNext();
	}

	public void RemoveCop()
	{
		if (lastCardIndex == -1)
			return;

		// The cop is read before MakeEmpty clears the card, so it can be handed back to the cop
		// list.
		var cop = cards[lastCardIndex].Cop;
		Investigation.Cops.RemoveCop(cards[lastCardIndex].Cop);
		cards[lastCardIndex].MakeEmpty();
		lastCardIndex--;
		if (lastCardIndex >= 0)
		{
			cards[lastCardIndex].ShowControls();
		}

		InvestigationMorningScreen.Instance.AddCopToCopList(cop);
	}

	public void FreeAllCops()
	{
		// Each pass empties the last card and returns its cop, until no card is filled.
		while (lastCardIndex >= 0)
		{
			RemoveCop();
		}
	}

	public void OpenInvestigation()
	{
		InvestigationMorningScreen.Instance.OpenInvestigation();
	}
}
