/*
 * Loads location images and snow overlays. A location image's asset name is its id plus DAY or
 * NIGHT, and two specific locations also append a variation number.
 */
using System;
using UnityEngine;

public class LocationDatabase : BaseDatabase<LocationDatabase, LocationData>
{
	[SerializeField]
	private Sprite[] SnowOverlays;

	private static LocationDatabase instance;

	private new const string AssetName = "LocationDatabase";

	private new const string MenuName = "This is the Police/Data/Location Database...";

	public static Sprite GetRandomSnowOverlay()
	{
		// The int overload of Random.Range excludes its upper bound, so any index from 0 to
		// Length-1 can be picked; an empty array gives index 0 and throws.
		int overlayIndex = UnityEngine.Random.Range(0, Instance.SnowOverlays.Length);
		return Instance.SnowOverlays[overlayIndex];
	}

	public static Sprite GetLocationImage(string id, bool isDay, int variation = 1)
	{
		string assetID = id + (isDay ? "DAY" : "NIGHT");
		// For example, LOCATION0010 by day with variation 2 loads LOCATION0010DAY2; other ids
		// ignore variation.
		if (id == "LOCATION0010" || id == "LOCATION0043")
		{
			assetID += variation;
		}
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Locations, assetID);
	}

	public static LocationDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = DataAssetManager.LoadOrCreateDataAsset<LocationDatabase>(AssetName);
			}
			return instance;
		}
	}
}
