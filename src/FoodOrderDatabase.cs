/*
 * Holds food-order records and static helpers that fetch an item's image and its localized name,
 * description, ingredients and preference text. The helpers take a 1-based index, so index 1 reads
 * Items[0]. Each text key is the item Id plus a suffix.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
public class FoodOrderDatabase : BaseDatabase<FoodOrderDatabase, FoodOrderData>
{
	const string AssetName = "FoodOrderDatabase";
	const string MenuName = "This is the Police/Data/Food-Order Database...";
	static FoodOrderDatabase instance;

	public static Sprite GetItemImage(int index)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.FoodOrders, Instance.Items[index - 1].Id);
	}

	public static string GetItemName(int index)
	{
		return TextDatabase.Localize(Instance.Items[index - 1].Id + "_NAME", true);
	}

	public static string GetItemDescription(int index)
	{
		return TextDatabase.Localize(Instance.Items[index - 1].Id + "_DESC", true);
	}

	public static string GetItemIngredients(int index)
	{
		return TextDatabase.Localize(Instance.Items[index - 1].Id + "_ING", true);
	}

	public static string GetPreferenceText(int index, bool wants)
	{
		return TextDatabase.Localize(Instance.Items[index - 1].Id + (wants ? "_POS" : "_NEG"), true);
	}

	public static FoodOrderDatabase Instance
	{
		get
		{
			if (instance == null)
				instance = DataAssetManager.LoadOrCreateDataAsset<FoodOrderDatabase>(AssetName);
			return instance;
		}
	}
}

[Serializable]
public class FoodOrderData : BaseData
{
	public int Index;
	public FoodCategories Category;
	public int Price;

	protected override void LoadFromJson(JsonData data)
	{
		// Index is parsed from the Id after its first four characters, so an Id whose tail is "12"
		// yields 12. A shorter Id makes Substring throw, and a non-numeric tail makes int.Parse
		// throw.
		Index = int.Parse(this.Id.Substring(4));
		data.TryGetEnum("category", out Category);
		data.TryGetValue("price", out Price);
	}
}

public static class FoodCategoryExtensions
{
	public static string GetName(this FoodCategories category)
	{
		return TextDatabase.Localize(category.ToString(), true);
	}
}
