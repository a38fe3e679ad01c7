/*
 * Holds day-off reason records read from JSON. Each record keeps a severity and looks up its
 * localized message by its Id. Access goes through a singleton asset that is loaded or created on
 * first use.
 */
using System;
using UnityEngine;
using UnityEngine.Video;
using LitJson;

public class DayOffReasonDatabase : BaseDatabase<DayOffReasonDatabase, DayOffReasonData>
{
	const string AssetName = "DayOffReasonDatabase";
	const string MenuName = "This is the Police/Data/Day-Off Reason Database...";
	static DayOffReasonDatabase instance;

	public static DayOffReasonDatabase Instance
	{
		get
		{
			if (instance == null)
				instance = DataAssetManager.LoadOrCreateDataAsset<DayOffReasonDatabase>(AssetName);
			return instance;
		}
	}
}

[Serializable]
public class DayOffReasonData : BaseData
{
	public DayOffReasonSeverity Severity;

	protected override void LoadFromJson(JsonData data)
	{
		data.TryGetEnum("severity", out Severity);
	}

	public string GetMessage()
	{
		// The message key is the record Id plus "_TEXT", so an Id of X reads the X_TEXT entry.
		return TextDatabase.Localize(this.Id + "_TEXT", true);
	}
}
