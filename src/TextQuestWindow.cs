/*
 * Runs a text quest as a pairing step: the player picks an option on the current panel and, unless
 * it is a sniper option, an officer card, then confirms. Confirm passes the pair to
 * optionSelectCallback, which returns the next quest or null. A next quest is loaded into the
 * other of the two panels and animated in; null closes the window, and OnClose runs closeCallback.
 * selectedOptionButton and selectedCopCard hold the pending pair, which the selection handlers,
 * GoBack, Confirm and OnClose change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextQuestWindow : BaseWindowSingleton<TextQuestWindow>
{
	[SerializeField]
	private Transform CardsRoot;

	[SerializeField]
	private UIGroupNavigation CardsNavigation;

	[SerializeField]
	private SimpleFocusGroup CardsFocusGroup;

	[SerializeField]
	private UnitInfoCard CardTemplate;

	[SerializeField]
	private TextQuestOptionsPanel OptionsPanel1;

	[SerializeField]
	private TextQuestOptionsPanel OptionsPanel2;

	[SerializeField]
	private Animator PanelAnimator;

	/// <summary>
	/// A card pool reused across quests; it only grows, and surplus cards are hidden.
	/// </summary>
	private List<UnitInfoCard> cards = new List<UnitInfoCard>();

	private Func<Employee, TextQuestOption, TextQuest> optionSelectCallback;

	private Action closeCallback;

	private TextQuestOptionButton selectedOptionButton;

	private UnitInfoCard selectedCopCard;

	/// <summary>
	/// The input device from the previous frame, which Update compares against to refresh the cards
	/// when the device changes.
	/// </summary>
	private InputDevices prevDevice;

	private TextQuestOptionsPanel currentPanel;

	/// <summary>
	/// Set when any officer of the current quest is loyal; CanAssignCopToOption blocks disloyal
	/// officers only while this is true.
	/// </summary>
	private bool atLeastOneCopIsLoyal;

	public void Show(TextQuest quest, Func<Employee, TextQuestOption, TextQuest> optionSelectCallback, Action closeCallback)
	{
		this.optionSelectCallback = optionSelectCallback;
		this.closeCallback = closeCallback;
		base.Open();
		// Every sequence starts on the first panel, so ShowNextQuest alternates from a known side.
		currentPanel = OptionsPanel1;
		Initailize(quest);
	}

	protected override void OnOpen()
	{
		ShowTutorial();
	}

	public void Confirm()
	{
		// Does nothing until an option is chosen and, for non-sniper options, an officer too; with
		// a sniper option and no card chosen, cop is passed as null.
		if (!(selectedOptionButton == null) && (selectedOptionButton.Option.IsSniper || !(selectedCopCard == null)))
		{
			SetUnitCardsFocus(isActive: false);
			TextQuestOption option = ((selectedOptionButton != null) ? selectedOptionButton.Option : null);
			Employee cop = ((selectedCopCard != null) ? selectedCopCard.Employee : null);
			// Both selections are cleared before the callback, so the next quest starts with
			// nothing chosen.
			selectedCopCard = null;
			selectedOptionButton = null;
			TextQuest textQuest = optionSelectCallback(cop, option);
			if (textQuest != null)
			{
				ShowNextQuest(textQuest);
				return;
			}
			// A null result ends the sequence: the callback is dropped and the window closes,
			// which runs OnClose.
			optionSelectCallback = null;
			base.Close();
			base.Animator.SetBool("Next", value: true);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (InputManager.GetButtonDown(InputActions.Cancel))
		{
			GoBack();
		}
		// Whether cards can be used depends on mouse-and-keyboard input, so they are refreshed
		// when the device changes.
		if (InputManager.CurrentDevice != prevDevice)
		{
			UpdateUnitCards();
		}
		prevDevice = InputManager.CurrentDevice;
	}

	private void ShowNextQuest(TextQuest quest)
	{
		// Switches panels, for example from the first to the second, so the "Next" trigger can
		// animate the new quest in on the other panel.
		if (currentPanel == OptionsPanel1)
		{
			currentPanel = OptionsPanel2;
		}
		else
		{
			currentPanel = OptionsPanel1;
		}
		Initailize(quest);
		PanelAnimator.SetTrigger("Next");
	}

	private void Initailize(TextQuest quest)
	{
		currentPanel.Initailize(quest, OnOptionSelected);
		atLeastOneCopIsLoyal = false;
		foreach (UnitInfoCard card in cards)
		{
			card.gameObject.SetActive(value: false);
		}
		for (int i = 0; i < quest.Cops.Count; i++)
		{
			// Example: a quest with 3 officers and 5 pooled cards reuses cards 0 to 2 and leaves
			// cards 3 and 4 hidden; with 6 officers, one new card is created.
			if (cards.Count <= i)
			{
				UnitInfoCard unitInfoCard = UnityEngine.Object.Instantiate(CardTemplate);
				unitInfoCard.transform.SetParent(CardsRoot, worldPositionStays: false);
				unitInfoCard.transform.localScale = Vector3.one;
				cards.Add(unitInfoCard);
			}
			Employee employee = quest.Cops[i];
			UnitInfoCard unitInfoCard2 = cards[i];
			unitInfoCard2.gameObject.SetActive(value: true);
			unitInfoCard2.Initialize(employee, null, OnCopSelected);
			// Dead officers stay visible but cannot be picked, and the non-sniper refresh in
			// UpdateUnitCards skips their cards.
			unitInfoCard2.Interactable = !employee.IsDead;
			if (employee.Stats.IsLoyal)
			{
				// The flag is reset for each quest, so it reflects only this quest's officers.
				atLeastOneCopIsLoyal = true;
			}
		}
		UpdateUnitCards();
	}

	/// <summary>
	/// Runs on every Cancel press, even when nothing is chosen. It clears both selections, resets
	/// the options through EnableOptionsForCop(null) and ActivateOptions, and takes focus off the
	/// cards.
	/// </summary>
	private void GoBack()
	{
		if (selectedOptionButton != null)
		{
			selectedOptionButton.SetCop(null);
			selectedOptionButton.IsChosen = false;
			selectedOptionButton = null;
		}
		if (selectedCopCard != null)
		{
			selectedCopCard.CardIsSelected = false;
			selectedCopCard = null;
		}
		currentPanel.EnableOptionsForCop(null);
		currentPanel.ActivateOptions();
		SetUnitCardsFocus(isActive: false);
		currentPanel.ToggleConfirmationButton(isActive: false);
	}

	private void OnOptionSelected(TextQuestOptionButton optionButton)
	{
		// Sniper options need no officer, so confirmation is enabled at once, and UpdateUnitCards
		// makes every visible card non-interactable.
		if (optionButton.Option.IsSniper)
		{
			if (selectedOptionButton != optionButton)
			{
				if (selectedOptionButton != null)
				{
					selectedOptionButton.SetCop(null);
					selectedOptionButton.IsChosen = false;
				}
				selectedOptionButton = optionButton;
				selectedOptionButton.IsChosen = true;
			}
			SetUnitCardsFocus(isActive: false);
			currentPanel.ToggleConfirmationButton(isActive: true);
			return;
		}
		// When the selected officer fails the loyalty rule for this option, the current choice
		// stays as it is.
		if (selectedCopCard != null && !CanAssignCopToOption(selectedCopCard, optionButton))
		{
			return;
		}
		// Choosing the already chosen option again only moves focus to the cards.
		if (selectedOptionButton == optionButton)
		{
			currentPanel.DeactivateOptions();
			SetUnitCardsFocus(isActive: true);
			return;
		}
		if (selectedOptionButton != null)
		{
			selectedOptionButton.SetCop(null);
			selectedOptionButton.IsChosen = false;
		}
		selectedOptionButton = optionButton;
		selectedOptionButton.IsChosen = true;
		// When an officer is already picked, the pair is complete and can be confirmed.
		if (selectedCopCard != null)
		{
			selectedOptionButton.SetCop(selectedCopCard.Employee);
			currentPanel.ToggleConfirmationButton(isActive: true);
		}
		else
		{
			selectedOptionButton.SetCop(null);
			currentPanel.ToggleConfirmationButton(isActive: false);
		}
		currentPanel.DeactivateOptions();
		SetUnitCardsFocus(isActive: true);
	}

	/// <summary>
	/// Toggles the clicked card: a new card replaces the old one, and clicking the selected card
	/// again clears it and calls EnableOptionsForCop(null). After a pick, the options are filtered
	/// for that officer, and a chosen option that is no longer interactable is dropped.
	/// </summary>
	private void OnCopSelected(UnitInfoCard card)
	{
		if (CanAssignCopToOption(card, selectedOptionButton))
		{
			if (selectedCopCard != null)
			{
				selectedCopCard.CardIsSelected = false;
			}
			if (selectedCopCard != card)
			{
				selectedCopCard = card;
				selectedCopCard.CardIsSelected = true;
			}
			else
			{
				selectedCopCard = null;
				if (selectedOptionButton != null)
				{
					selectedOptionButton.SetCop(null);
					currentPanel.ToggleConfirmationButton(isActive: false);
				}
				currentPanel.EnableOptionsForCop(null);
				return;
			}
			currentPanel.EnableOptionsForCop(selectedCopCard.Employee);
			if (selectedOptionButton != null)
			{
				if (!selectedOptionButton.Interactable)
				{
					selectedOptionButton.IsChosen = false;
					selectedOptionButton.SetCop(null);
					selectedOptionButton = null;
					currentPanel.ToggleConfirmationButton(isActive: false);
				}
				else
				{
					selectedOptionButton.SetCop(selectedCopCard.Employee);
					currentPanel.ToggleConfirmationButton(isActive: true);
				}
			}
		}
	}

	private bool CanAssignCopToOption(UnitInfoCard card, TextQuestOptionButton optionButton)
	{
		// Shows the disloyalty message and refuses when the officer is not loyal, some officer of
		// this quest is loyal, an option is given and its success chance is below 80: a chance of
		// 75 is refused and 80 is allowed. With no option the check passes.
		if (!card.Employee.Stats.IsLoyal && atLeastOneCopIsLoyal && optionButton != null && optionButton.Option.GetSuccessChance(card.Employee) < 80f)
		{
			BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(card.Employee, TextDatabase.Localize("DisloyalTextQuestMessage"), true, null);
			return false;
		}
		return true;
	}

	protected override void OnClose()
	{
		currentPanel.ClearButtons();
		selectedOptionButton = null;
		selectedCopCard = null;
		// The callback is cleared before it runs, so it fires at most once per Show.
		Action action = closeCallback;
		closeCallback = null;
		if (action != null)
		{
			action();
		}
	}

	private void ShowTutorial()
	{
		// Runs only while the saved tutorial flag is unset. The second message, which focuses the
		// cards, is chained from the first, and the flag is saved in the second message's
		// callback.
		if (!GameSettings.Current.Tutorial.TextQuestTutorial)
		{
			BaseWindowSingleton<TutorialMessageWindow>.Instance.Show();
			BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(currentPanel.gameObject);
			BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("TextQuestTutorial1"), TutorialArrows.None, new Vector2(0f, -200f), keepPosition: false, delegate
			{
				BaseWindowSingleton<TutorialMessageWindow>.Instance.FadeOutFocusObject();
				BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(CardsRoot.gameObject);
				BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("TextQuestTutorial2"), TutorialArrows.None, new Vector2(0f, 200f), keepPosition: false, delegate
				{
					GameSettings.Current.Tutorial.TextQuestTutorial = true;
					GameSettings.Current.Save();
					BaseWindowSingleton<TutorialMessageWindow>.Instance.Close();
				});
			});
		}
	}

	private void SetUnitCardsFocus(bool isActive)
	{
		CardsFocusGroup.IsActive = isActive;
		UpdateUnitCards();
		if (isActive)
		{
			CardsNavigation.SetDirty();
		}
	}

	private void UpdateUnitCards()
	{
		// Cards can be used only while their focus group has focus or mouse and keyboard is the
		// current device.
		bool flag = CardsFocusGroup.HasFocus || InputManager.CurrentDevice == InputDevices.MouseAndKeyboard;
		TextQuestOption textQuestOption = ((selectedOptionButton != null) ? selectedOptionButton.Option : null);
		if (textQuestOption != null && textQuestOption.IsSniper)
		{
			{
				foreach (UnitInfoCard card in cards)
				{
					if (card.gameObject.activeSelf)
					{
						card.Interactable = false;
					}
				}
				return;
			}
		}
		foreach (UnitInfoCard card2 in cards)
		{
			if (card2.gameObject.activeSelf && !card2.Employee.IsDead)
			{
				// Each visible living card can be used if no option is chosen or the option
				// accepts that officer, and only while flag holds.
				card2.Interactable = (textQuestOption == null || textQuestOption.CanCopChoose(card2.Employee)) && flag;
			}
		}
	}
}
