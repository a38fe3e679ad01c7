/*
 * Runs the morning screen where cops are assigned to each workable investigation before the day
 * starts. Panels sit side by side under ListRoot and investigationIndex marks the one in view. A
 * coroutine slides the list between panels, and movingList blocks input while it runs. A card
 * accepted from the overlay list is hidden, detached and kept in cards, keyed by its resource,
 * until AddCopToCopList puts it back. StartTheDay closes the screen, asking for confirmation if a
 * workable investigation has no cops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationMorningScreen : BaseCopSelectionWindowSingleton<InvestigationMorningScreen>
{
	[SerializeField] private InvestigationMorningComponent InvestigationTemplate;
	[SerializeField] private Transform ListRoot;
	[SerializeField] private Image PreviousCaseInputIcon;
	[SerializeField] private Button PreviousCaseButton;
	[SerializeField] private Image NextCaseInputIcon;
	[SerializeField] private Button NextCaseButton;
	[SerializeField] private GameObject InputElements;
	[SerializeField] private float InvestigationWidth = 1500;

	[System.NonSerialized] private List<InvestigationMorningComponent> investigationUIs = new List<InvestigationMorningComponent>();
	private Dictionary<Resource, ResourceCard> cards = new Dictionary<Resource, ResourceCard>();
	private int investigationIndex;
	private bool movingList;
	private bool startingDay;

	private const float Duration = 0.25f;

	public void Show()
	{
		var investigationsCount = GameManager.State.Investigations.NumWorkingCases;
		// With no workable cases the screen is never opened.
		if (investigationsCount == 0)
			return;
		Open();

		var active = true;
		foreach (var item in GameManager.State.Investigations.Items)
		{
			if (!item.CanBeWorkedOn)
				continue;

			var card = Instantiate(InvestigationTemplate);
			card.transform.SetParent(ListRoot, false);
			card.Initialize(item);
			investigationUIs.Add(card);
			// Only the first panel takes input; the others are activated as the list slides to
			// them.
			card.IsActive = active;
			active = false;
		}

		ListRoot.transform.localPosition = GetListPosition(0);
		UpdateButtons();
		if (investigationsCount == 1)
		{
			InputElements.SetActive(false);
		}
	}

	protected override void OnOpen()
	{
		// The card list opens only after the tutorial message is dismissed, or at once if the
		// tutorial has already been seen.
		ShowTutorial(() =>
		{
			OverlayCardList.Instance.Open(true);
			FilterCardList();
		});
	}

	private void ShowTutorial(Action callback)
	{
		if (GameSettings.Current.Tutorial.InvestigationMorningTutorial)
		{
			callback();
			return;
		}

		TutorialMessageWindow.Instance.Show(darkenScreen: true);
		TutorialMessageWindow.Instance.ShowIcon(TutorialIcons.Investigation);
		TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("InvestigationMorningTutorial"), TutorialArrows.None, new Vector2(0, -150), false, () =>
		{
			GameSettings.Current.Tutorial.InvestigationMorningTutorial = true;
			GameSettings.Current.Save();
			TutorialMessageWindow.Instance.Close(callback);
		});
	}

	public void SelectPrevious()
	{
		if (movingList || investigationIndex == 0)
			return;

		movingList = true;
		StartCoroutine(MoveListCoroutine(investigationIndex - 1));
	}

	public void SelectNext()
	{
		if (movingList || investigationIndex == investigationUIs.Count - 1)
			return;

		movingList = true;
		StartCoroutine(MoveListCoroutine(investigationIndex + 1));
	}

	public void RemoveCop()
	{
		if (movingList)
			return;
		investigationUIs[investigationIndex].RemoveCop();
	}

	public override bool AddResource(ResourceCard card)
	{
		if (movingList)
			return false;

		var item = investigationUIs[investigationIndex];
		// AddCop returns false when every card on the panel is filled, and the overlay card then
		// stays where it is.
		if (item.AddCop(card.Resource as Employee))
		{
			card.gameObject.SetActive(false);
			card.transform.SetParent(null, false);
			// Stored so that AddCopToCopList can hand this same card back when the cop is removed.
			cards[card.Resource] = card;

			FilterCardList();
			return true;
		}

		return false;
	}

	public void ChangeAction()
	{
		if (movingList)
			return;
		investigationUIs[investigationIndex].ChangeAction();
	}

	public void OpenInvestigation()
	{
		if (movingList)
			return;
		OverlayCardList.Instance.Close();
		InvestigationScreen.Instance.Show(investigationUIs[investigationIndex].Investigation, null, () =>
		{
			// Once the investigation screen closes, the panel is removed if its case can no longer
			// be worked on.
			UpdateInvestigationItem(investigationIndex);
			if (GameManager.State.Investigations.NumWorkingCases > 0)
			{
				OverlayCardList.Instance.Open(true);
				FilterCardList();
			}
		}, false);
	}

	public void StartTheDay()
	{
		if (startingDay)
			return;

		startingDay = true;
		// Stays true only if every workable investigation has at least one work item.
		var investigationCopCount = true;
		foreach (var item in GameManager.State.Investigations.Items)
		{
			if(item.CanBeWorkedOn && item.Cops.WorkItems.Count == 0)
			{
				investigationCopCount = false;
				break;
			}
		}

		if(investigationCopCount)
		{
			Close();
			return;
		}

		ConfirmationWindow.Instance.Show(TextDatabase.Localize("InvestigationNoCopAssignedTitle"), TextDatabase.Localize("InvestigationNoCopAssignedMessage"), (accept) =>
		{
			if (accept)
				Close();
			else
			{
				// Cancelling clears startingDay so that StartTheDay can be tried again.
				startingDay = false;
				OverlayCardList.Instance.FixSelection();
			}
		});
	}

	public void AddCopToCopList(Employee cop)
	{
		// The cop must have been added through AddResource; the dictionary indexer throws
		// otherwise.
		var card = cards[cop];
		cards.Remove(cop);
		OverlayCardList.Instance.PutBack(card, true);
		FilterCardList();
	}

	private void FilterCardList()
	{
		// Keeps only employees, and the second predicate is false for employees reserved for an
		// assault.
		OverlayCardList.Instance.FilterCards((Resource r) => { return r is Employee; }, (Resource r) => { return !(r as Employee).IsReservedForAssult;  });
	}

	private void UpdateInvestigationItem(int investigationItemIndex)
	{
		var item = investigationUIs[investigationItemIndex];
		if (!item.Investigation.CanBeWorkedOn)
		{
			item.FreeAllCops();

			investigationUIs.Remove(item);
			Destroy(item.gameObject);
			var count = GameManager.State.Investigations.NumWorkingCases;
			if (count > 0)
			{
				// After a removal the view jumps back to the first remaining panel, and the case
				// inputs are hidden if only one is left.
				investigationUIs[0].IsActive = true;
				investigationIndex = 0;
				ListRoot.transform.localPosition = GetListPosition(0);
				UpdateButtons();
				if (count == 1)
				{
					InputElements.SetActive(false);
				}
			}
			else
			{
				Close();
			}
		}
	}

	private void UpdateButtons()
	{
		// At either end of the list the matching icon is drawn at half alpha and its button is
		// disabled.
		PreviousCaseInputIcon.color = investigationIndex > 0 ? Color.white : new Color(1, 1, 1, .5f);
		PreviousCaseButton.interactable = investigationIndex > 0;
		NextCaseInputIcon.color = investigationIndex < investigationUIs.Count - 1 ? Color.white : new Color(1, 1, 1, .5f);
		NextCaseButton.interactable = investigationIndex < investigationUIs.Count - 1;
	}

	private IEnumerator MoveListCoroutine(int newIndex)
	{
		var startPos = ListRoot.transform.localPosition;
		var endPos = GetListPosition(newIndex);
		var time = 0f;
		// Unscaled time keeps the slide running whatever the time scale; the active panel switches
		// only after the slide ends.
		while (time < Duration)
		{
			yield return null;
			time += Time.unscaledDeltaTime;
			ListRoot.transform.localPosition = Vector3.Slerp(startPos, endPos, Mathf.Clamp01(time / Duration));
		}

		ListRoot.transform.localPosition = endPos;
		investigationUIs[investigationIndex].IsActive = false;
		investigationIndex = newIndex;
		investigationUIs[investigationIndex].IsActive = true;
		movingList = false;
		UpdateButtons();
	}

	private Vector3 GetListPosition(int index)
	{
		// Centres panel index in view: with a width of 1500, index 0 gives x = -750 and index 2
		// gives x = -3750, while y is kept.
		return new Vector3(-InvestigationWidth * (0.5f + index), ListRoot.transform.localPosition.y, 0);
	}
}
