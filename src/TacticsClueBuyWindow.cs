/*
 * Shows one informant's offer and lets the player accept it. ShowTactics or ShowAssault fills the
 * portrait, name and texts from the matching database, and SetBargain sets the price and whether
 * it can be paid. On close, the stored callback receives whether Buy was used. The window only
 * reports the choice and takes no loot or money itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TacticsClueBuyWindow : BaseWindowSingleton<TacticsClueBuyWindow>
{
    [SerializeField] private Image Portrait = null;
	[SerializeField] private TextMeshProUGUI Name = null;
	[SerializeField] private TextMeshProUGUI Surname = null;
	[SerializeField] private UITextLocalizer Description = null;
    [SerializeField] private UITextLocalizer Message = null;
	[SerializeField] private Button BuyButton = null;
    [SerializeField] private TextMeshProUGUI BuyButtonText = null;
    [SerializeField] private Image Background = null;
    [SerializeField] private Image LootImage = null;

    private Action<bool> callback = null;
	private bool bought = false;

    public void ShowTactics(TacticsData data, int informantIndex, Action<bool> callback)
    {
        Portrait.sprite = TacticsDatabase.GetInformantPortrait(data.Id, informantIndex);
        SetName(TacticsDatabase.GetInformantNameId(data.Id, informantIndex));
        Description.SetId(TacticsDatabase.GetInformantDescriptionId(data.Id, informantIndex));
        Message.SetId(TacticsDatabase.GetInformantPropositionId(data.Id, informantIndex));

        // informantIndex is 1-based, so informant 1 reads element 0 of the bargain arrays.
        var specificLootBargainId = data.LootBargains[informantIndex - 1];
        var money = data.MoneyBargains[informantIndex - 1];

        SetBargain(specificLootBargainId, money);

        this.callback = callback;
        bought = false;

        Open();
    }

    public void ShowAssault(AssaultEntryData data, int informantIndex, Action<bool> callback)
	{
        Portrait.sprite = AssaultEntryDatabase.GetInformantPortrait(data.Id, informantIndex);
        SetName(AssaultEntryDatabase.GetInformantNameId(data.Id, informantIndex));
        Description.SetId(AssaultEntryDatabase.GetInformantDescriptionId(data.Id, informantIndex));
        Message.SetId(AssaultEntryDatabase.GetInformantPropositionId(data.Id, informantIndex));

        // Assault informants keep both bargains in one entry per informant, indexed the same
        // 1-based way.
        var specificLootBargainId = data.Informants[informantIndex - 1].LootBargain;
        var money = data.Informants[informantIndex - 1].MoneyBargain;

        SetBargain(specificLootBargainId, money);

        this.callback = callback;
        bought = false;

        Open();
    }

    private void SetName(string fullNameId)
    {
        var completeName = TextDatabase.Localize(fullNameId, true);
        char[] seperator = TextDatabase.GetNameSeperator();
        // Splits at the first separator only: the text before it is the name and everything after
        // it is the surname.
        var splitName = completeName.Split(seperator, 2);

        Name.text = splitName[0];
        Surname.text = splitName[1];
    }

    private void SetBargain(string lootId, int money)
	{
		// A loot bargain takes precedence over money. If the loot id is empty and money is zero or
		// less, the button, text and images keep whatever an earlier call set.
		if (!string.IsNullOrEmpty(lootId))
		{
			bool hasItem = GameManager.State.Loot.Contains(lootId);
			// A loot trade needs the item in the player's loot.
			BuyButton.interactable = hasItem;

			string itemName = TextDatabase.Localize(lootId + "_NAME", true);
			BuyButtonText.text = hasItem ? TextDatabase.Localize("Trade", true) + " (" + itemName + ")" : string.Format(TextDatabase.Localize("DontHaveNeededLoot", true), itemName);
			Background.enabled = false;
			LootImage.enabled = true;
			LootImage.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.Loots, lootId);
		}
		else if (money > 0)
		{
			var playerMoney = GameManager.State.Jack.Money;
			// Owning exactly the price is enough: with 500 owned, a 500 price is allowed.
			var hasMoney = playerMoney >= money;
			BuyButton.interactable = hasMoney;
			BuyButtonText.text = hasMoney ? (TextDatabase.Localize("Trade", true) + " (" + GameUtilities.FormatMoney(money) + ")") : string.Format(TextDatabase.Localize("DontHaveNeededMoney", true), (int)money);
			Background.enabled = false;
			LootImage.enabled = true;
			LootImage.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.Messages, "IllegalMoney");
		}
	}

    public void Buy()
    {
        // Set before Close so OnClose reports true; closing any other way reports the false that
        // Show set.
        bought = true;
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();

        var c = callback;
        // Cleared before invoking so the callback runs once per opening.
        callback = null;

        if (c != null)
            c(bought);
    }
}
