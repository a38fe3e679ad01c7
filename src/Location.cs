/*
 * Wraps a location record with a random image variation from 1 to 3, chosen once at construction.
 * Name and Image are looked up on each access, and the image switches between day and night with
 * the game state.
 */
using System;
using UnityEngine;

public class Location
{
	/// <summary>
	/// Looks up the record by id in LocationDatabase. The int Random.Range excludes 4, so the
	/// variation is 1, 2 or 3.
	/// </summary>
	public Location(string id)
	{
		this.data = LocationDatabase.Instance[id];
		this.variation = UnityEngine.Random.Range(1, 4);
	}

	public Location(LocationData data)
	{
		this.data = data;
		this.variation = UnityEngine.Random.Range(1, 4);
	}

	public string Id
	{
		get
		{
			return this.data.Id;
		}
	}

	public string Name
	{
		get
		{
			return TextDatabase.Localize(this.data.Id + "_NAME", true);
		}
	}

	public Vector3 Position
	{
		get
		{
			return new Vector3(this.data.X, this.data.Y, 0f);
		}
	}

	public Sprite Image
	{
		get
		{
			return LocationDatabase.GetLocationImage(this.Id, GameManager.State.IsDay, this.variation);
		}
	}

	private Sprite dayImage;

	private Sprite nightImage;

	private int variation;

	private LocationData data;
}
