/*
 * Holds one gang member's sheet row: its gang, member index, investigation, gender and torture
 * stats. LoadFromJson builds a TortureData for each of the nine GangTortureTypes values, reading
 * HP and WP from columns named after the type. Each one is stored at the index equal to the type's
 * number, so GetTortureData can index directly.
 */
using System;
using UnityEngine;

[Serializable]
public class GangMemberData : BaseData
{
	[Serializable]
	public class TortureData
	{
		public GangTortureTypes Type;

		public int HP;

		public int WP;

		/// <summary>
		/// Column names use the enum name, so a type named X reads X_hp and X_wp.
		/// </summary>
		public void LoadFromJason(LitJson.JsonData data, GangTortureTypes type)
		{
			Type = type;
			data.TryGetValue(type + "_hp", out HP);
			data.TryGetValue(type + "_wp", out WP);
		}
	}

	public string GangId;

	public int MemberIndex;

	public string InvestigationId;

	public GenderTypes Gender;

	/// <summary>
	/// Entries are null until LoadFromJson runs.
	/// </summary>
	public GangMemberData.TortureData[] Tortures = new GangMemberData.TortureData[9];

	/// <summary>
	/// Throws IndexOutOfRangeException for a type value outside 0..8.
	/// </summary>
	public GangMemberData.TortureData GetTortureData(GangTortureTypes type)
	{
		return Tortures[(int)type];
	}

	protected override void LoadFromJson(LitJson.JsonData data)
	{
		data.TryGetValue("gang", out GangId);
		data.TryGetValue("member", out MemberIndex);
		data.TryGetValue("investigation", out InvestigationId);

		for (int i = 0; i < 9; i++)
		{
			GangTortureTypes type = (GangTortureTypes)i;
			GangMemberData.TortureData tortureData = new GangMemberData.TortureData();
			tortureData.LoadFromJason(data, type);
			Tortures[i] = tortureData;
		}
		TryParseEnum<GenderTypes>(data, "gender", out Gender);
	}
}
