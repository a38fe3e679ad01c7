/*
 * Looks up gangs and their sprites, and links investigations to gangs. A gang's boss is suspect 1
 * of the investigation named in BossInvestigationId, so the boss portrait and name id come from
 * InvestigationDatabase. Investigation-to-gang lookups check GangMemberDatabase first and the boss
 * investigations second.
 */
using UnityEngine;

public class GangDatabase : BaseDatabase<GangDatabase, GangData>
{
	private static GangDatabase instance;

	private new const string AssetName = "GangDatabase";

	private new const string MenuName = "This is the Police/Data/Gang Database...";

	/// <summary>
	/// Sprite names are the gang id plus a suffix; for example, id G1 loads G1_Logo from the Gangs
	/// category.
	/// </summary>
	public static Sprite GetGangLogo(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Gangs, id + "_Logo");
	}

	public static Sprite GetGangEliminatedMessage(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Gangs, id + "_Eliminated");
	}

	public static Sprite GetGangMoneyMessage(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Gangs, id + "_Money");
	}

	public static Sprite GetBossPortrait(string id)
	{
		// A gang without a boss investigation gets no portrait instead of a lookup with a null id.
		string bossInvestigationId = Instance[id].BossInvestigationId;
		if (bossInvestigationId == null)
		{
			return null;
		}
		return InvestigationDatabase.GetSuspectPortrait(bossInvestigationId, 1);
	}

	public static string GetBossNameId(string gangId)
	{
		string bossInvestigationId = Instance[gangId].BossInvestigationId;
		if (bossInvestigationId == null)
		{
			return string.Empty;
		}
		return InvestigationDatabase.GetSuspectNameId(bossInvestigationId, 1);
	}

	/// <summary>
	/// Linear scan that returns the first gang whose boss investigation matches, or null.
	/// </summary>
	public GangData GetGangByBossInvestigation(string investigationId)
	{
		for (int i = 0; i < base.Items.Length; i++)
		{
			GangData data = base.Items[i];
			if (data.BossInvestigationId == investigationId)
			{
				return data;
			}
		}
		return null;
	}

	public bool IsBossGangInvestigation(string investigationId)
	{
		return !(GetGangByBossInvestigation(investigationId) == null);
	}

	/// <summary>
	/// For a regular member, returns that member's index and gang. A boss investigation returns
	/// index 5 together with the gang's Id. Anything else returns 0 and a null gangId.
	/// InvestigationDatabase.DoPostProcess relies on this to fill each investigation's GangId.
	/// </summary>
	public int GetGangMemberIndexByInvestigation(string investigationId, out string gangId)
	{
		GangMemberData memberByInvestigationId = GangMemberDatabase.Instance.GetMemberByInvestigationId(investigationId);
		if (memberByInvestigationId != null)
		{
			gangId = memberByInvestigationId.GangId;
			return memberByInvestigationId.MemberIndex;
		}
		GangData gangByBossInvestigation = GetGangByBossInvestigation(investigationId);
		if (gangByBossInvestigation != null)
		{
			gangId = gangByBossInvestigation.Id;
			return 5;
		}
		gangId = null;
		return 0;
	}

	/// <summary>
	/// Loaded or created once by AssetName and cached in the static field.
	/// </summary>
	public static GangDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = DataAssetManager.LoadOrCreateDataAsset<GangDatabase>(AssetName);
			}
			return instance;
		}
	}
}
