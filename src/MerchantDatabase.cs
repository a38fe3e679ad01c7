/*
 * Serves merchant shop data: each MerchantData row, parsed from JSON, ties an item or loot to one
 * of three merchants, with stock, buy and sell prices and per-event multipliers. Merchants are
 * numbered 1 to 3. Each number maps to a fixed side-quest id, and that id supplies the merchant's
 * localized name through SideQuestDatabase. Sprites and event messages are loaded by building
 * asset and text keys from the number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class MerchantDatabase : BaseDatabase<MerchantDatabase, MerchantData>
{
    const string AssetName = "MerchantDatabase";
    const string MenuName = "This is the Police/Data/Merchant Database...";
    // private ===============================
    static MerchantDatabase instance;

    // public ================================
    public static MerchantDatabase Instance
    {
        get
        {
            // Loaded on first access and cached in the static field, so later reads reuse the same
            // asset.
            if (instance == null) instance = DataAssetManager.LoadOrCreateDataAsset<MerchantDatabase>(AssetName);
            return instance;
        }
    }

    public static Sprite GetPortrait(int index)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.Loots, "Merchant" + index);
    }

    public static Sprite GetButtonPortrait(int index)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.Loots, "Merchant" + index + "Button");
    }

    public static Sprite GetButtonBackground(int index)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.Loots, "MerchantButtonBackground" + index);
    }

    public static string GetName(int index)
    {
        string sideQuestId = GetSideQuestId(index);
        return SideQuestDatabase.GetSenderName(sideQuestId);
    }

    public static string GetSideQuestId(int index)
    {
        // Only 1, 2 and 3 are valid. Any other index throws, and so does GetName for that index.
        switch (index)
        {
            case 1: return "PSIDE0003";
            case 2: return "PSIDE0011";
            case 3: return "PSIDE0012";
            default: throw new Exception("Invalid merchant index: " + index);
        }
    }

    public static int GetMerchantBySideQuest(string sideQuestId)
    {
        // Scans exactly the valid range, so GetSideQuestId cannot throw here. For example,
        // "PSIDE0011" gives 2, and an id that matches no merchant gives 0.
        for (int i = 1; i <= 3; i++)
        {
            if (GetSideQuestId(i) == sideQuestId)
            {
                return i;
            }
        }

        return 0;
    }

    public static string GetEventMessage(int merchantIndex, int eventIndex)
    {
        return TextDatabase.Localize("MERCHANT" + merchantIndex + "_MESSAGE" + eventIndex, true);
    }

    public List<MerchantData> GetMerchantItems(int index)
    {
        List<MerchantData> datas = new List<MerchantData>();

        for (int i = 0; i < Items.Length; i++)
        {
            // Rows keep their database order, and an index with no rows yields an empty list.
            if (Items[i].MerchantIndex == index)
            {
                datas.Add(Items[i]);
            }
        }

        return datas;
    }
}


[Serializable]
public class MerchantData : BaseData
{
    public int MerchantIndex;
    public TacticsItems Item;
    public string LootId;
    public int Supply;
    public int BuyPrice;
    public int SellPrice;
    public List<float> EventMultipliers = new List<float>();

    protected override void LoadFromJson(LitJson.JsonData data)
    {
        data.TryGetValue("merchant", out MerchantIndex);
        data.TryGetEnum("item", out Item);
        data.TryGetValue("loot", out LootId);
        data.TryGetValue("supply", out Supply);
        data.TryGetValue("buy", out BuyPrice);
        data.TryGetValue("sell", out SellPrice);

        // Appends four multipliers on each load, one per event key: a value of 150 for event2
        // becomes 1.5f, and a missing key becomes 1.
        for (int i = 1; i <= 4; i++)
        {
            int percentage = 100;
            if (data.TryGetValue("event" + i, out percentage))
            {
                EventMultipliers.Add(percentage / 100.0f);
            }
            else
            {
                EventMultipliers.Add(1);
            }
        }
    }
}
