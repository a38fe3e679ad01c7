/*
 * An abstract list of ResourceCards parented under List, which subclasses fill through AddCopCard
 * and AddSniperCard. A card put back with animation is hidden and queued. SortCards orders the
 * cards, employees first, and arms canAddAnimatedCards, so the next Update while the list is
 * visible reactivates the queued cards and plays their Enter animation. Tooltips are enabled only
 * once the list is fully open, after half a second when a gamepad is in use. The navigation group
 * is marked dirty whenever cards change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class CardList : SimpleFocusGroup
{
	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	protected Transform List;

	[SerializeField]
	private UIGroupNavigation navigationGroup;

	[SerializeField]
	protected ResourceCard EmployeeCardTemplate;

	[SerializeField]
	protected ResourceCard SniperCardTemplate;

	[SerializeField]
	protected Animator Animator;

	private bool isVisible;

	public bool IsFullyOpen { get; private set; }

	[NonSerialized]
	private List<ResourceCard> animatedCards = new List<ResourceCard>();

	[SerializeField]
	private float RightPadding = 270f;

	private static int IsVisibleHash = Animator.StringToHash("IsVisible");

	protected List<ResourceCard> cards = new List<ResourceCard>();

	private bool tooltipsEnabled;

	private bool canAddAnimatedCards;

	private float timeSinceFullyOpen;

	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
		set
		{
			if (value != isVisible)
			{
				isVisible = value;
				// Hiding the list resets the fully-open timer and turns tooltips off, so they wait
				// again after the next open.
				Animator.SetBool(IsVisibleHash, value);
				if (!isVisible)
				{
					IsFullyOpen = false;
					timeSinceFullyOpen = 0f;
					TooltipsEnabled = false;
				}
			}
		}
	}

	protected bool TooltipsEnabled
	{
		get
		{
			return tooltipsEnabled;
		}
		set
		{
			if (tooltipsEnabled != value)
			{
				tooltipsEnabled = value;
				// Every current card takes the new tooltip state. Cards added later copy
				// tooltipsEnabled themselves.
				for (int i = 0; i < cards.Count; i++)
				{
					cards[i].TooltipEnabled = value;
				}
			}
		}
	}

	public void RemoveCard(ResourceCard card)
	{
		cards.Remove(card);
		SetDirty();
	}

	public void PutBack(ResourceCard card, bool withAnimation = true)
	{
		cards.Add(card);
		card.OnAddedToList();
		card.TooltipEnabled = tooltipsEnabled;
		// An animated card stays inactive until Update finds canAddAnimatedCards set by the
		// SortCards call below.
		if (withAnimation)
		{
			card.gameObject.SetActive(false);
			animatedCards.Add(card);
		}
		card.transform.SetParent(List, false);
		SortCards();
	}

	/// <summary>
	/// This parameter hides the field of the same name. PutBack passes nothing, so sibling indices
	/// are then set directly. With a list, only cards in it that are out of place are moved, and
	/// other out-of-place cards keep their current index.
	/// </summary>
	public void SortCards(List<ResourceCard> animatedCards = null)
	{
		cards.Sort(CardComparer);
		for (int i = 0; i < cards.Count; i++)
		{
			// Cards already at their sorted sibling index are skipped.
			if (!(cards[i].transform.GetSiblingIndex() != i))
			{
				continue;
			}
			if (animatedCards != null)
			{
				if (animatedCards.Contains(cards[i]))
				{
					InsertTheCardWithAnimation(cards[i], i);
				}
			}
			else
			{
				cards[i].transform.SetSiblingIndex(i);
			}
		}
		canAddAnimatedCards = true;
	}

	public void ActivateList()
	{
		IsActive = true;
	}

	public void SetDirty()
	{
		navigationGroup.SetDirty();
	}

	public void FixSelection()
	{
		navigationGroup.FixSelection();
	}

	public virtual void OnOpenFinished()
	{
		IsFullyOpen = true;
		SetDirty();
	}

	public virtual void OnCloseFinished()
	{
	}

	private void InsertTheCardWithAnimation(ResourceCard card, int index)
	{
		// The sibling index changes only after the exit animation finishes, so the card visibly
		// leaves before reappearing in its new slot.
		card.Exit(delegate
		{
			card.transform.SetSiblingIndex(index);
			card.Enter();
		});
	}

	private void Awake()
	{
		if (navigationGroup == null)
		{
			navigationGroup = GetComponentInChildren<UIGroupNavigation>();
		}
		if (RectTransform == null)
		{
			RectTransform = GetComponent<RectTransform>();
		}
	}

	protected virtual void Update()
	{
		if (GameManager.GameInitialized && IsVisible)
		{
			UpdateTooltips();
			// Queued cards wait until SortCards has run at least once since the last batch.
			if (!canAddAnimatedCards)
			{
				return;
			}
			canAddAnimatedCards = false;
			if (animatedCards.Count != 0)
			{
				for (int i = 0; i < animatedCards.Count; i++)
				{
					ResourceCard resourceCard = animatedCards[i];
					resourceCard.gameObject.SetActive(true);
					resourceCard.OnAddedToList();
					resourceCard.Enter();
				}
				// SetDirty is called by name after 0.2 seconds, giving the Enter animations time
				// to start before navigation is rebuilt.
				Invoke("SetDirty", 0.2f);
				animatedCards.Clear();
			}
		}
	}

	protected virtual void UpdateTooltips()
	{
		if (IsFullyOpen)
		{
			timeSinceFullyOpen += Time.deltaTime;
			// Without a gamepad, tooltips turn on at the first fully-open frame. With one, they
			// turn on after more than 0.5 seconds.
			if (timeSinceFullyOpen > 0.5f || !InputManager.UsingGamepad)
			{
				TooltipsEnabled = true;
			}
		}
	}

	protected ResourceCard AddCopCard(Employee item)
	{
		ResourceCard resourceCard = UnityEngine.Object.Instantiate(EmployeeCardTemplate, List, false);
		resourceCard.InitializeEmployee(item);
		resourceCard.TooltipEnabled = tooltipsEnabled;
		cards.Add(resourceCard);
		SetDirty();
		return resourceCard;
	}

	protected ResourceCard AddSniperCard()
	{
		ResourceCard resourceCard = UnityEngine.Object.Instantiate(SniperCardTemplate, List, false);
		resourceCard.InitializeSniper();
		cards.Add(resourceCard);
		SetDirty();
		return resourceCard;
	}

	protected void UpdateCardSizes()
	{
		StartCoroutine(UpdateCardSizesInternal());
	}

	private IEnumerator UpdateCardSizesInternal()
	{
		// A zero width waits a single frame, once, for layout to run. It is not re-checked
		// afterwards.
		if (RectTransform.rect.width == 0f)
		{
			yield return null;
		}
		float availableWidth = RectTransform.rect.width - RightPadding;
		List<ResourceCard> activeCars = cards.FindAll((ResourceCard c) => c.gameObject.activeSelf);
		int count = activeCars.Count;
		float cardsWidth = 144f * (float)count;
		// Each card needs 144 units. For example, a width of 1000 leaves 730 after padding, and 5
		// cards need 720, so the scale is 730/720 ≈ 1.014, below the upper cap.
		float size = Mathf.Clamp(availableWidth / cardsWidth, 0f, 1.07462692f);
		for (int i = 0; i < count; i++)
		{
			ResourceCard resourceCard = activeCars[i];
			resourceCard.SetListElementSize(size);
		}
	}

	protected int CardComparer(ResourceCard a, ResourceCard b)
	{
		Resource resource = a.Resource;
		Resource resource2 = b.Resource;
		// Employees sort before non-employees. Employees are ordered in reverse of
		// Employee.CompareTo, and non-employees all compare equal.
		if (resource is Employee && resource2 is Employee)
		{
			return (resource2 as Employee).CompareTo(resource as Employee);
		}
		if (resource is Employee && !(resource2 is Employee))
		{
			return -1;
		}
		if (!(resource is Employee) && resource2 is Employee)
		{
			return 1;
		}
		return 0;
	}

	protected int EmployeeComparer(Employee a, Employee b)
	{
		return b.CompareTo(a);
	}
}
