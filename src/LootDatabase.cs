/*
 * Maps loot ids to images, localized names and tactics item images, and picks a random loot id.
 * After loading, it warns about loot rows that have no matching asset. A loot image's name is the
 * id itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootDatabase : BaseDatabase<LootDatabase, LootData>
{
	private static LootDatabase instance;

	private new const string AssetName = "LootDatabase";

	private new const string MenuName = "This is the Police/Data/Loot Database...";

	public static string GetImagePath(string id)
	{
		return id;
	}

	public static Sprite GetImage(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Loots, GetImagePath(id));
	}

	public static string GetName(string id)
	{
		// Localizes the id plus _NAME, passing true through to TextDatabase.Localize.
		return TextDatabase.Localize(id + "_NAME", true);
	}

	public static Sprite GetItemImage(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Loots, "TACTICSITEM_" + id);
	}

	/// <summary>
	/// Copies every Id into a new list and picks one through ListExtensions.GetRandomItem.
	/// </summary>
	public static string GetRandomId()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < Instance.Items.Length; i++)
		{
			list.Add(Instance.Items[i].Id);
		}
		return ListExtensions.GetRandomItem(list);
	}

	public static LootDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = DataAssetManager.LoadOrCreateDataAsset<LootDatabase>(AssetName);
			}
			return instance;
		}
	}

	/// <summary>
	/// Only logs a warning for each missing asset; the row stays in the database.
	/// </summary>
	protected override void DoPostProcess()
	{
		for (int i = 0; i < base.Items.Length; i++)
		{
			LootData data = base.Items[i];
			if (!GameAssetBundleManager.HasAsset(AssetCategory.Loots, data.Id))
			{
				Debug.LogWarning("There is no loot file with the name: " + data.Id);
			}
		}
	}
}
