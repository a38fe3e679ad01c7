/*
 * Serves event rows by day and loads their images, which are named by the event id and an image
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

public class InYourFaceDatabase : BaseDatabase<InYourFaceDatabase, InYourFaceData>
{
	private static InYourFaceDatabase instance;

	private new const string AssetName = "InYourFaceDatabase";

	private new const string MenuName = "This is the Police/Data/InYourFace Database...";

	/// <summary>
	/// For example, id E1 and index 2 give E1_2.
	/// </summary>
	public static string GetImagePath(string id, int index)
	{
		return id + "_" + index;
	}

	public static Sprite GetImage(string id, int index)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.InYourFace, GetImagePath(id, index));
	}

	/// <summary>
	/// Returns a new list in database order on each call, and an empty list when no event matches
	/// the day.
	/// </summary>
	public List<InYourFaceData> GetMissionsOfTheDay(int day)
	{
		List<InYourFaceData> result = new List<InYourFaceData>();
		for (int i = 0; i < base.Items.Length; i++)
		{
			InYourFaceData data = base.Items[i];
			if (data.Day == day)
			{
				result.Add(data);
			}
		}
		return result;
	}

	public static InYourFaceDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = DataAssetManager.LoadOrCreateDataAsset<InYourFaceDatabase>(AssetName);
			}
			return instance;
		}
	}
}
