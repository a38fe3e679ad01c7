using System;
using UnityEngine;

[Serializable]
public class LocationData : BaseData
{
	public float X;

	public float Y;

	protected override void LoadFromJson(LitJson.JsonData data)
	{
		// A fractional value is read as a double, a whole one as a long; a missing value throws.
		X = data["positionx"].IsDouble ? (float)(double)data["positionx"] : (long)data["positionx"];
		Y = data["positiony"].IsDouble ? (float)(double)data["positiony"] : (long)data["positiony"];
	}
}
