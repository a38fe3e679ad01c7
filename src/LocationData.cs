using System;
using UnityEngine;

[Serializable]
public class LocationData : BaseData
{
	public float X;

	public float Y;

	protected override void LoadFromJson(LitJson.JsonData data)
	{
		// The columns must be integers; the cast from long throws for a missing or non-integer
		// value.
		X = (long)data["positionx"];
		Y = (long)data["positiony"];
	}
}
