/*
 * Holds the map's route points and routes in an asset that is loaded or created once, on first
 * Instance access.
 */
using UnityEngine;

public class MapDatabase : ScriptableObject
{
	private static MapDatabase instance;

	private const string AssetName = "MapDatabase";

	private const string MenuName = "This is the Police/Data/Map Database...";

	public Vector2[] RoutePoints;

	public RouteData[] Routes;

	public void AddPoint(Vector2 point)
	{
	}

	public void RemovePoint(Vector2 point)
	{
	}

	public static MapDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = DataAssetManager.LoadOrCreateDataAsset<MapDatabase>(AssetName);
			}
			return instance;
		}
	}
}
