/*
 * Runs the end-of-day shop as one coroutine. Show opens the window and builds a card for each
 * hiring candidate plus up to three random tactics items. It then plays Jack's turn and an
 * automated Carter turn in the order set by jacksTurnFirst. Jack's turn ends when Close sets
 * hitNext, and Show then closes the window through base.Close. Every card gets UpdateUI as its
 * purchase callback, which refreshes all cards for the current side's balance, rewrites the tab
 * counter and removes the spent tabs from that side's cup on DayEndTabsScreen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DayEndShopWindow : BaseWindowSingleton<DayEndShopWindow>
{
	[SerializeField]
	private UnitShopCard CopPrefab;

	[SerializeField]
	private Transform CopsRoot;

	[SerializeField]
	private ItemShopCard ItemPrefab;

	[SerializeField]
	private Transform ItemsRoot;

	[SerializeField]
	private TMPro.TextMeshProUGUI Tabs;

	[SerializeField]
	private UIGroupNavigation Navigation;

	[SerializeField]
	private ShopPlayerControls PlayerControls;

	/// <summary>
	/// Filled by AddCop in candidate order. CartersTurnCoroutine sorts a copy, so HireCopForCarter
	/// still highlights cards in this original order.
	/// </summary>
	private List<UnitShopCard> copCards = new List<UnitShopCard>();

	private List<ItemShopCard> itemCards = new List<ItemShopCard>();

	/// <summary>
	/// Set only by Close and awaited by Show to end Jack's turn.
	/// </summary>
	private bool hitNext;

	/// <summary>
	/// Decides whose balance SetTabs displays, which balance the cards check, and which cup
	/// DayEndTabsScreen.RemoveTabs debits.
	/// </summary>
	private bool jacksTurn;

	public IEnumerator Show(bool jacksTurnFirst)
	{
		base.Open();
		Initialize();
		// When Jack goes first, Carter gets a turn only on competition days. When Carter goes
		// first, both turns always run.
		if (jacksTurnFirst)
		{
			yield return SetTurn(true);
			yield return new WaitUntil(() => hitNext);
			if (GameManager.State.IsCompetitionDays)
			{
				yield return SetTurn(false);
				yield return CartersTurnCoroutine();
			}
		}
		else
		{
			yield return SetTurn(false);
			yield return CartersTurnCoroutine();
			yield return SetTurn(true);
			yield return new WaitUntil(() => hitNext);
		}
		// The Close override only sets hitNext, so the base version must be called to actually
		// close the window.
		base.Close();
		// The cursor fade below waits for the close to finish and happens only outside competition
		// days.
		yield return new WaitUntil(() => CompletelyClosed);
		if (!GameManager.State.IsCompetitionDays)
		{
			CustomCursor.FadeIn();
		}
	}

	public void OpenSquadWindow()
	{
		BaseWindowSingleton<SquadWindow>.Instance.Open();
	}

	public void OpenItemsWindow()
	{
		BaseWindowSingleton<ItemsWindow>.Instance.Open();
	}

	/// <summary>
	/// Overridden so that closing the window ends Jack's turn instead of hiding it.
	/// </summary>
	public override void Close()
	{
		hitNext = true;
	}

	/// <summary>
	/// Open and close sounds are deliberately silent for this window.
	/// </summary>
	protected override void PlayOpenSound()
	{
	}

	protected override void PlayCloseSound()
	{
	}

	/// <summary>
	/// Switches to the given side by showing or hiding the player controls and refreshing the cards
	/// with nothing spent. Outside competition days it only fades the cursor in and returns. On
	/// competition days it waits half a second and shows the turn banner, keeping the cursor hidden
	/// for Carter and bringing it back after Jack's banner.
	/// </summary>
	private IEnumerator SetTurn(bool jacksTurn)
	{
		this.jacksTurn = jacksTurn;
		if (jacksTurn)
		{
			PlayerControls.Show();
		}
		else
		{
			PlayerControls.Hide();
		}
		// Passing 0 refreshes the cards and counter without taking any tabs from a cup.
		UpdateUI(0);
		if (!GameManager.State.IsCompetitionDays)
		{
			CustomCursor.FadeIn();
			yield break;
		}
		if (!jacksTurn)
		{
			CustomCursor.FadeOut();
		}
		yield return new WaitForSeconds(0.5f);
		yield return BaseWindowSingleton<CompetitionTurnBanner>.Instance.Show(jacksTurn);
		if (jacksTurn)
		{
			CustomCursor.FadeIn();
		}
	}

	/// <summary>
	/// Makes Carter's purchases: cops in descending CompareCops score, then items from the highest
	/// price down. Each card is bought only if it is still interactable and affordable from
	/// CarterRemainingTabs at the moment it is reached, so a cheaper later card can still be bought
	/// after a pricier one is skipped. Example: with 10 tabs and items priced 8, 5 and 3, the 8 is
	/// bought, leaving 2, so the 5 and the 3 are both skipped.
	/// </summary>
	private IEnumerator CartersTurnCoroutine()
	{
		CustomCursor.FadeOut();
		yield return new WaitForSeconds(1f);
		List<UnitShopCard> sortedCopCards = new List<UnitShopCard>(copCards);
		// CompareCops returns score2 - score1, so the highest score sorts first.
		sortedCopCards.Sort((UnitShopCard c1, UnitShopCard c2) => CompareCops(c1.Cop, c2.Cop));
		while (sortedCopCards.Count > 0)
		{
			UnitShopCard copCard = ListExtensions.PopItemAt(sortedCopCards, 0);
			// Affordability is checked against the current balance, which earlier purchases in
			// this loop may already have lowered.
			if (copCard.Interactable && copCard.Cop.TabsPrice <= GameManager.State.Jack.CarterRemainingTabs)
			{
				yield return HireCopForCarter(copCard);
			}
		}
		List<ItemShopCard> soretedItemCards = new List<ItemShopCard>(itemCards);
		// c2 - c1 orders the items by price, highest first.
		soretedItemCards.Sort((ItemShopCard c1, ItemShopCard c2) => c2.ItemPrice - c1.ItemPrice);
		while (soretedItemCards.Count > 0)
		{
			ItemShopCard itemCard = ListExtensions.PopItemAt(soretedItemCards, 0);
			if (itemCard.Interactable && itemCard.ItemPrice <= GameManager.State.Jack.CarterRemainingTabs)
			{
				yield return BuyItemForCarter(itemCard);
			}
		}
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Stages Carter's cop choice for show. It highlights each interactable cop card in half-second
	/// steps and clears the last highlight. It then hires the chosen card, which need not be the
	/// last one highlighted, and keeps the cursor visible until the purchase message closes.
	/// </summary>
	private IEnumerator HireCopForCarter(UnitShopCard copCard)
	{
		yield return new WaitForSeconds(0.5f);
		UnitShopCard lastSelectedCard = null;
		for (int i = 0; i < copCards.Count; i++)
		{
			UnitShopCard card = copCards[i];
			if (card.Interactable)
			{
				card.Select();
				lastSelectedCard = card;
				yield return new WaitForSeconds(0.5f);
			}
		}
		if (lastSelectedCard != null)
		{
			lastSelectedCard.Deselect();
		}
		yield return new WaitForSeconds(0.5f);
		copCard.HireForCarter();
		yield return new WaitForSeconds(1.5f);
		CustomCursor.FadeIn();
		BaseWindowSingleton<CarterBuyMessage>.Instance.ShowCop(copCard.Cop);
		yield return new WaitWhile(() => BaseWindowSingleton<CarterBuyMessage>.Instance.IsOpen);
		CustomCursor.FadeOut();
	}

	/// <summary>
	/// Same staging as HireCopForCarter for item cards. BuyForCarter debits CarterRemainingTabs and
	/// reports the price through the UpdateUI callback.
	/// </summary>
	private IEnumerator BuyItemForCarter(ItemShopCard itemCard)
	{
		yield return new WaitForSeconds(0.5f);
		ItemShopCard lastSelectedCard = null;
		for (int i = 0; i < itemCards.Count; i++)
		{
			ItemShopCard card = itemCards[i];
			if (card.Interactable)
			{
				card.Select();
				lastSelectedCard = card;
				yield return new WaitForSeconds(0.5f);
			}
		}
		if (lastSelectedCard != null)
		{
			lastSelectedCard.Deselect();
		}
		yield return new WaitForSeconds(0.5f);
		itemCard.BuyForCarter();
		yield return new WaitForSeconds(1.5f);
		CustomCursor.FadeIn();
		BaseWindowSingleton<CarterBuyMessage>.Instance.ShowItem(itemCard.Item);
		yield return new WaitWhile(() => BaseWindowSingleton<CarterBuyMessage>.Instance.IsOpen);
		CustomCursor.FadeOut();
	}

	private bool CarterCanBuySomething()
	{
		for (int i = 0; i < copCards.Count; i++)
		{
			if (copCards[i].Cop.TabsPrice <= GameManager.State.Jack.CarterRemainingTabs)
			{
				return true;
			}
		}
		for (int j = 0; j < itemCards.Count; j++)
		{
			if (itemCards[j].ItemPrice <= GameManager.State.Jack.CarterRemainingTabs)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Scores each cop as Professionalism, plus CharacteristicsSum times the LevelUpProfessionalism
	/// parameter, plus 25 per carried item. Example with a parameter of 10: professionalism 40, sum
	/// 3 and one item gives 40 + 30 + 25 = 95.
	/// </summary>
	private int CompareCops(Employee e1, Employee e2)
	{
		int score1 = e1.Stats.Professionalism;
		score1 += e1.Stats.CharacteristicsSum * GameParametersDatabase.Instance.LevelUpProfessionalism;
		score1 += e1.Items.Count * 25;
		int score2 = e2.Stats.Professionalism;
		score2 += e2.Stats.CharacteristicsSum * GameParametersDatabase.Instance.LevelUpProfessionalism;
		score2 += e2.Items.Count * 25;
		return score2 - score1;
	}

	/// <summary>
	/// Adds one cop card per current candidate, then makes three random item draws.
	/// </summary>
	private void Initialize()
	{
		foreach (Employee candidate in GameManager.State.Employees.Candidates.Candidates)
		{
			AddCop(candidate);
		}
		List<TacticsItems> unavailableInShiftShop = GameManager.State.Inventory.UnavailableInShiftShop;
		for (int i = 0; i < 3; i++)
		{
			// Random.Range with int bounds excludes the maximum, so values 1 to 6 are drawn.
			// Unavailable draws are dropped and repeats are not filtered, so the shop shows zero
			// to three item cards, possibly the same item twice.
			TacticsItems tacticsItems = (TacticsItems)UnityEngine.Random.Range(1, 7);
			// A null exclusion list means no item is excluded.
			if (unavailableInShiftShop == null || !unavailableInShiftShop.Contains(tacticsItems))
			{
				AddItem(tacticsItems);
			}
		}
	}

	private void SetTabs()
	{
		if (jacksTurn)
		{
			Tabs.text = GameManager.State.Jack.Tabs.ToString();
		}
		else
		{
			Tabs.text = GameManager.State.Jack.CarterRemainingTabs.ToString();
		}
	}

	/// <summary>
	/// Serves as both the cards' purchase callback and the refresh after a turn switch. It
	/// re-evaluates every card's Interactable for the current side, marks the navigation dirty and
	/// updates the counter. Only when tabsSpent is positive does it remove that many tabs from the
	/// current side's cup.
	/// </summary>
	private void UpdateUI(int tabsSpent)
	{
		foreach (ItemShopCard itemCard in itemCards)
		{
			itemCard.UpdateUI(jacksTurn);
		}
		foreach (UnitShopCard copCard in copCards)
		{
			copCard.UpdateUI(jacksTurn);
		}
		Navigation.SetDirty(1);
		SetTabs();
		if (tabsSpent > 0)
		{
			DayEndTabsScreen.RemoveTabs(jacksTurn, tabsSpent);
		}
	}

	/// <summary>
	/// SetParent with worldPositionStays false keeps the prefab's local layout under CopsRoot;
	/// AddItem does the same under ItemsRoot.
	/// </summary>
	private void AddCop(Employee cop)
	{
		UnitShopCard unitShopCard = UnityEngine.Object.Instantiate(CopPrefab);
		unitShopCard.transform.SetParent(CopsRoot, false);
		unitShopCard.Initialize(cop, UpdateUI);
		copCards.Add(unitShopCard);
	}

	private void AddItem(TacticsItems item)
	{
		ItemShopCard itemShopCard = UnityEngine.Object.Instantiate(ItemPrefab);
		itemShopCard.transform.SetParent(ItemsRoot, false);
		itemShopCard.Initialize(item, UpdateUI);
		itemCards.Add(itemShopCard);
	}
}
