/*
 * Assigns cops to the three slots of an assault entry through the shared overlay card list. Show
 * stores the entry, editability and close callback before Open so that OnOpen can read them;
 * read-only mode shifts the window down and skips filtering and tutorials. A dropped card fills
 * the first suitable slot, is hidden and is kept in addedCards so removal can return the same
 * card. Closing clears the overlay's assault icons, then runs the callback once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

public class AssaultAssignmentWindow : BaseCopSelectionWindowSingleton<AssaultAssignmentWindow>
{
	public void Show(AssaultEntry assaultEntry, bool editable, Action closeCallback)
	{
		this.assaultEntry = assaultEntry;
		this.closeCallback = closeCallback;
		this.editable = editable;
		base.Open();
		this.RectTransform.anchoredPosition = ((!editable) ? new Vector2(0f, -100f) : Vector2.zero);
		// Slot items are numbered from 1, matching the 1-based slot numbers used by AssignCop and
		// RemoveCopFromSlot.
		for (int i = 0; i < 3; i++)
		{
			this.Items[i].Initialize(assaultEntry, i + 1);
		}
		this.UpdateItemsFocus();
		this.Title.text = assaultEntry.Title;
	}

	protected override void OnOpen()
	{
		if (this.editable)
		{
			base.OnOpen();
			this.FilterCardList();
			OverlayCardList.Instance.UpdateAssaultIcons(this.assaultEntry, true);
			this.ShowTutorials();
		}
	}

	public override bool AddResource(ResourceCard card)
	{
		if (!this.editable)
		{
			return false;
		}
		// Takes the first slot whose intel is unlocked, that has no cop yet and for which the cop
		// qualifies; a non-employee card is never assigned and yields false.
		for (int i = 0; i < 3; i++)
		{
			if (this.assaultEntry.IntelUnlocked[i] && string.IsNullOrEmpty(this.assaultEntry.CopsAssigned[i]))
			{
				Employee employee = card.Resource as Employee;
				if (employee == null)
				{
					continue;
				}
				if (this.assaultEntry.CopQualified(employee, i + 1, true))
				{
					this.assaultEntry.AssignCop(i + 1, employee);
					// The card is hidden and detached from the list so that PutCopCardBack can
					// later return it.
					card.gameObject.SetActive(false);
					card.transform.SetParent(null, false);
					this.Items[i].UpdateCop();
					this.FilterCardList();
					this.UpdateItemsFocus();
					this.ShowAssignmentTutorial();
					this.addedCards.Add(card);
					OverlayCardList.Instance.UpdateAssaultIcons(this.assaultEntry, true);
					return true;
				}
			}
		}
		return false;
	}

	public void RemoveCopFromSlot(int slotIndex)
	{
		if (!this.editable)
		{
			return;
		}
		string item = this.assaultEntry.CopsAssigned[slotIndex - 1];
		if (string.IsNullOrEmpty(item))
		{
			return;
		}
		this.PutCopCardBack(slotIndex, item);
		this.FilterCardList();
		// The refocus is delayed 0.1 seconds and called by name through Invoke, so renaming
		// UpdateItemsFocus would silently stop it.
		base.Invoke("UpdateItemsFocus", 0.1f);
	}

	public void UpdateItemsFocus()
	{
		for (int i = 0; i < this.Items.Length; i++)
		{
			this.Items[i].IsActive = false;
		}
		if (!this.editable)
		{
			return;
		}
		// Only the last filled slot, scanning from the end, is marked active; with no cops, or
		// when not editable, every item stays inactive.
		for (int j = this.Items.Length - 1; j >= 0; j--)
		{
			string item = this.assaultEntry.CopsAssigned[j];
			if (!string.IsNullOrEmpty(item))
			{
				this.Items[j].IsActive = true;
				break;
			}
		}
	}

	private void PutCopCardBack(int slotIndex, string copId)
	{
		if (!this.editable)
		{
			return;
		}
		this.assaultEntry.CopsAssigned[slotIndex - 1] = string.Empty;
		this.Items[slotIndex - 1].UpdateCop();
		Employee employee = GameManager.State.Employees[copId];
		// A card added in this session is returned as the same object; otherwise the overlay
		// re-enables the cop's existing card.
		for (int i = 0; i < this.addedCards.Count; i++)
		{
			ResourceCard resourceCard = this.addedCards[i];
			if (resourceCard.Resource == employee)
			{
				OverlayCardList.Instance.PutBack(resourceCard, true);
				OverlayCardList.Instance.UpdateAssaultIcons(this.assaultEntry, true);
				this.addedCards.Remove(resourceCard);
				return;
			}
		}
		OverlayCardList.Instance.ReEnableCard(employee);
		OverlayCardList.Instance.UpdateAssaultIcons(this.assaultEntry, true);
	}

	private void FilterCardList()
	{
		// The first predicate admits employees not on a mission and not already on this assault;
		// the second requires them to qualify for some slot, have no investigation action and be
		// loyal.
		OverlayCardList.Instance.FilterCards((Resource r) => r is Employee && !(r as Employee).IsOnAMission && !this.assaultEntry.Assault.IsCopAssigned(r as Employee), (Resource r) => r is Employee && this.assaultEntry.CopQualifiedForAny(r as Employee) && (r as Employee).InvestigationAction == InvestigationActions.None && (r as Employee).Stats.IsLoyal);
	}

	public override void Close()
	{
		OverlayCardList.Instance.UpdateAssaultIcons(this.assaultEntry, false);
		base.Close();
	}

	protected override void OnClose()
	{
		if (this.editable)
		{
			base.OnClose();
		}
		Action action = this.closeCallback;
		// The callback is cleared before it runs, so a nested close sees null and cannot invoke it
		// again.
		this.closeCallback = null;
		if (action != null)
		{
			action();
		}
	}

	private void ShowTutorials()
	{
		// Shown only on day zero; the flag is saved only when the message is dismissed.
		if (GameManager.State.Day == 0 && !GameSettings.Current.Tutorial.DayZeroAssault)
		{
			BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true, false, null);
			BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("AssaultTutorial3", true), TutorialArrows.None, default(Vector2), false, delegate
			{
				GameSettings.Current.Tutorial.DayZeroAssault = true;
				GameSettings.Current.Save(null);
				BaseWindowSingleton<TutorialMessageWindow>.Instance.Close();
			}, TutorialArrows.None, null);
		}
	}

	private void ShowAssignmentTutorial()
	{
		// Shown after an assignment on any day except zero; the card list stays disabled until the
		// message is dismissed.
		if (GameManager.State.Day != 0 && !GameSettings.Current.Tutorial.AssaultCopAssignmentTutorial)
		{
			OverlayCardList.Instance.IsActive = false;
			BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true, false, null);
			BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowIcon(TutorialIcons.Assault);
			BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("AssaultCopAssignmentTutorial", true), TutorialArrows.None, new Vector2(0f, -150f), false, delegate
			{
				OverlayCardList.Instance.IsActive = true;
				GameSettings.Current.Tutorial.AssaultCopAssignmentTutorial = true;
				GameSettings.Current.Save(null);
				BaseWindowSingleton<TutorialMessageWindow>.Instance.Close();
			}, TutorialArrows.None, null);
		}
	}

	[SerializeField]
	private AssaultSlotItem[] Items;

	[SerializeField]
	private TextMeshProUGUI Title;

	private Action closeCallback;

	private List<ResourceCard> addedCards = new List<ResourceCard>();

	private AssaultEntry assaultEntry;

	private bool editable;
}
