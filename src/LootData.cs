/*
 * Loot rows carry nothing beyond their base data, and reading a row adds no fields.
 */
using System;
using UnityEngine;

[Serializable]
public class LootData : BaseData
{
	protected override void LoadFromJson(LitJson.JsonData data)
	{
	}
}
