/*
 * Holds one gang row read from the sheet's boss_investigation and reward columns, keyed by the Id
 * of its base data.
 */
using System;
using UnityEngine;

[Serializable]
public class GangData : BaseData
{
	public string BossInvestigationId;

	public int MoneyReward;

	protected override void LoadFromJson(LitJson.JsonData data)
	{
		data.TryGetValue("boss_investigation", out BossInvestigationId);
		data.TryGetValue("reward", out MoneyReward);
	}
}
