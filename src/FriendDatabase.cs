/*
 * Holds friend records, each with a service, location, price, cop limit and duration, plus shared
 * service logos and call images. The text helpers localize keys formed from a friend Id and a
 * suffix. The sprite helpers load from the Friends asset category. The singleton is loaded or
 * created on first access to Instance.
 */
using System;
using UnityEngine;
using UnityEngine.Video;
using LitJson;

[Serializable]
public class FriendDatabase : BaseDatabase<FriendDatabase, FriendData>
{
	public Sprite[] ServiceLogos;
	public Sprite[] ServiceCallImages;

	const string AssetName = "FriendDatabase";
	const string MenuName = "This is the Police/Data/Friend Database...";
	static FriendDatabase instance;

	#region Public methods

	public string GetName(string id)
	{
		return TextDatabase.Localize(id + "_NAME", true);
	}

	public string GetServiceName(string id)
	{
		return TextDatabase.Localize(id + "_SERVICE", true);
	}

	public string GetServiceDescription(string id)
	{
		return TextDatabase.Localize(id + "_DESC", true);
	}

	public string GetDispatchDescription(string id)
	{
		return TextDatabase.Localize(id + "_DISPATCH", true);
	}

	public static Sprite GetPortrait(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Friends, id + "_PORTRAIT");
	}

	public static Sprite GetServiceImage(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Friends, id);
	}

	public static Sprite GetServiceLogo(FriendServices service)
	{
		// Logos are picked by position. Alcoholism uses slot 0, Energy uses slot 1, and every
		// other service uses slot 2, so ServiceLogos needs at least three entries.
		if (service == FriendServices.Alcoholism)
			return Instance.ServiceLogos[0];
		else if (service == FriendServices.Energy)
			return Instance.ServiceLogos[1];
		return Instance.ServiceLogos[2];
	}

	public static Sprite GetCallImage(FriendServices service)
	{
		// Applies the same slot mapping as GetServiceLogo to ServiceCallImages.
		if (service == FriendServices.Alcoholism)
			return Instance.ServiceCallImages[0];
		else if (service == FriendServices.Energy)
			return Instance.ServiceCallImages[1];
		return Instance.ServiceCallImages[2];
	}

	#endregion

	public static FriendDatabase Instance
	{
		get
		{
			if (instance == null)
				instance = DataAssetManager.LoadOrCreateDataAsset<FriendDatabase>(AssetName);
			return instance;
		}
	}
}

[Serializable]
public class FriendData : BaseData
{
	public FriendServices Service;
	public string LocationId;
	public int Price;
	public int MaxCops;
	public int Duration;

	protected override void LoadFromJson(JsonData data)
	{
		data.TryGetEnum("service", out Service);
		// The location is read through BaseData's cleaned-up Id helper rather than a plain value
		// read.
		BaseData.TryGetCleanedUpId(data, "location", out LocationId);
		data.TryGetValue("price", out Price);
		data.TryGetValue("cops", out MaxCops);
		data.TryGetValue("duration", out Duration);
	}
}
