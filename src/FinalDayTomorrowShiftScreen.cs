/*
 * Window for choosing which cops work the final day. Opening it shows an overlay card list
 * filtered to living, unfired, uninjured, loyal employees. AddResource drops a card into the first
 * empty slot that accepts it, while RemoveResource and RemoveLastCard return cards to the list.
 * Each slot change rebuilds resources from the enabled, filled slots and sets whether Proceed can
 * be pressed. Proceed runs only once, because endingDay then blocks all further edits: it marks
 * the chosen employees as ordered to work, fades the music, plays a story scene and then loads the
 * DayStart level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FinalDayTomorrowShiftScreen : BaseWindowSingleton<FinalDayTomorrowShiftScreen>
{
	[SerializeField]
	private Button ProceedButton;

	[SerializeField]
	protected ResourceSlot[] Slots;

	[SerializeField]
	private GameObject RemoveHint;

	private List<Employee> resources = new List<Employee>();

	private int copsCount;

	private bool endingDay;

	public void Show()
	{
		Open();
		ProceedButton.interactable = false;
		resources.Clear();
		endingDay = false;
		copsCount = 0;
	}

	protected override void OnOpen()
	{
		OverlayCardList.Instance.Open();
		OverlayCardList.Instance.ActivateList();
		OverlayCardList.Instance.FilterCards(delegate(Resource r)
		{
			Employee employee = r as Employee;
			// copsCount rises with each accepted employee, and acceptance stops at 16 until Show
			// resets it.
			bool accepted = employee != null && !employee.IsDead && !employee.IsFired && !employee.Injured && employee.Stats.IsLoyal && copsCount < 16;
			if (accepted)
			{
				copsCount++;
			}
			return accepted;
		}, delegate
		{
			return true;
		});
	}

	protected override void PlayOpenSound()
	{
		MusicManager.Instance.Play("FinalDayCopSelection (No Good Theme Master 2)");
	}

	public bool AddResource(ResourceCard card)
	{
		if (endingDay)
		{
			return false;
		}
		for (int i = 0; i < Slots.Length; i++)
		{
			ResourceSlot resourceSlot = Slots[i];
			// A slot takes the card only if it accepts it and holds no card yet.
			if (resourceSlot.CanAccept(card) && !(resourceSlot.Card != null))
			{
				resourceSlot.PutCard(card);
				card.Deselect();
				EnableRemoveHint();
				return true;
			}
		}
		return false;
	}

	public void RemoveResource(ResourceCard card)
	{
		if (!endingDay)
		{
			for (int i = 0; i < Slots.Length; i++)
			{
				if (Slots[i].Card == card)
				{
					OverlayCardList.Instance.PutBack(Slots[i].ClearCard());
					break;
				}
			}
			EnableRemoveHint();
		}
	}

	public void RemoveLastCard()
	{
		if (!endingDay)
		{
			// Scans backwards, so the filled slot with the highest index is emptied first.
			for (int i = Slots.Length - 1; i >= 0; i--)
			{
				if (Slots[i].Card != null)
				{
					RemoveResource(Slots[i].Card);
					break;
				}
			}
		}
	}

	public void Proceed()
	{
		if (!endingDay)
		{
			endingDay = true;
			MusicManager.Instance.StopMusic(2f);
			foreach (Employee resource in resources)
			{
				resource.IsOrderedToWork = true;
			}
			StorySceneObjectPlayer.Show("S36", delegate
			{
				GameLevelManager.LoadLevel("DayStart", true);
			});
		}
	}

	private void EnableRemoveHint()
	{
		if (RemoveHint != null)
		{
			// The hint is visible only while at least one resource is chosen.
			RemoveHint.SetActive(resources.Count > 0);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		for (int i = 0; i < Slots.Length; i++)
		{
			Slots[i].OnCardChanged += OnCardsChangedInternal;
		}
	}

	private void OnCardsChangedInternal()
	{
		if (!endingDay)
		{
			ExtractResources();
			bool interactable = false;
			// Proceed is enabled by any filled slot, while ExtractResources above also requires
			// the slot to be enabled.
			for (int i = 0; i < Slots.Length; i++)
			{
				if (Slots[i].Card != null)
				{
					interactable = true;
				}
			}
			ProceedButton.interactable = interactable;
		}
	}

	private void ExtractResources()
	{
		resources.Clear();
		for (int i = 0; i < Slots.Length; i++)
		{
			if (Slots[i].IsSlotEnabled && Slots[i].Card != null)
			{
				resources.Add(Slots[i].Card.Resource as Employee);
			}
		}
	}
}
