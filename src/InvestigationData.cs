/*
 * Extends call data with an investigation's type code, its gang and a list of suspects read from
 * numbered sheet columns. Suspect 1 is the guilty one. GangId is not read from the sheet;
 * InvestigationDatabase fills it during post-processing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InvestigationData : CallData
{
	[Serializable]
	public class InvestigationSuspectData
	{
		public int Index;

		public string DayLocationId;

		public string NightLocationId;

		public int ArrestScore;

		/// <summary>
		/// Only the suspect at index 1 counts as guilty, so the sheet must list the culprit first.
		/// </summary>
		public bool IsGuilty => Index == 1;

		public void LoadFromJson(LitJson.JsonData data, int index)
		{
			Index = index;
			data.TryGetValue("suspect" + index + "_day_location", out DayLocationId);
			data.TryGetValue("suspect" + index + "_night_location", out NightLocationId);
			data.TryGetValue("suspect" + index + "_arrest", out ArrestScore);
		}
	}

	public string CodeId;

	public string GangId;

	public List<InvestigationData.InvestigationSuspectData> Suspects = new List<InvestigationData.InvestigationSuspectData>();

	protected override void LoadFromJson(LitJson.JsonData data)
	{
		// Base call fields are read first, then the type column becomes CodeId.
		base.LoadFromJson(data);
		data.TryGetValue("type", out CodeId);
		data.TryGetValue("num_suspects", out int suspectCount);
		// Suspects are numbered from 1 to num_suspects, so 3 reads the suspect1_ to suspect3_
		// columns and 0 adds none. The list is appended to, not cleared.
		for (int i = 1; i <= suspectCount; i++)
		{
			InvestigationData.InvestigationSuspectData investigationSuspectData = new InvestigationData.InvestigationSuspectData();
			investigationSuspectData.LoadFromJson(data, i);
			Suspects.Add(investigationSuspectData);
		}
	}
}
