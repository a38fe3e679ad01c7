/*
 * Finds gang members by gang and index or by investigation, and resolves their sprites and name
 * ids. A member id is the gang id, an underscore and the index, and most sprite names add a suffix
 * to that id. Portraits and names come from suspect 1 of the member's investigation in
 * InvestigationDatabase; the result is null or empty when there is no member or no investigation.
 */
using UnityEngine;

public class GangMemberDatabase : BaseDatabase<GangMemberDatabase, GangMemberData>
{
	private static GangMemberDatabase instance;

	private new const string AssetName = "GangMemberDatabase";

	private new const string MenuName = "This is the Police/Data/Gang Member Database...";

	/// <summary>
	/// For example, gang G1 and member 3 give G1_3, which must equal the row's Id for the indexer
	/// lookups to find it.
	/// </summary>
	public static string GetMemberId(string gangId, int memberIndex)
	{
		return gangId + "_" + memberIndex;
	}

	public GangMemberData GetMemberData(string gangId, int memberIndex)
	{
		return this[GetMemberId(gangId, memberIndex)];
	}

	/// <summary>
	/// Same first-match linear scan as GetMemberByInvestigationId.
	/// </summary>
	public GangMemberData GetInvestigationGangMember(string investigationId)
	{
		for (int i = 0; i < base.Items.Length; i++)
		{
			GangMemberData data = base.Items[i];
			if (data.InvestigationId == investigationId)
			{
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// A fake member's dossier is a side-quest sprite named after gangId, while every real member
	/// shares one Dossier sprite from Gangs.
	/// </summary>
	public static Sprite GetDossierImage(string gangId, bool isFakeGangMember)
	{
		if (isFakeGangMember)
		{
			return GameAssetBundleManager.Load<Sprite>(AssetCategory.SideQuests, gangId + "_DOSSIER");
		}
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Gangs, "Dossier");
	}

	public static Sprite GetMemberPortrait(string gangId, int memberIndex)
	{
		GangMemberData gangMemberData = Instance[GetMemberId(gangId, memberIndex)];
		// The check covers both a null lookup result and a member without an investigation.
		if (gangMemberData == null || gangMemberData.InvestigationId == null)
		{
			return null;
		}
		return InvestigationDatabase.GetSuspectPortrait(gangMemberData.InvestigationId, 1);
	}

	public static Sprite GetMemberPortraitTortured(string gangId, int memberIndex)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Gangs, GetMemberId(gangId, memberIndex) + "_TORTURE");
	}

	public static Sprite GetMemberPortraitTorturedWillUp(string gangId, int memberIndex)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Gangs, GetMemberId(gangId, memberIndex) + "_WILL");
	}

	public static Sprite GetInterrogationBackground(string gangId, int memberIndex, bool lightsOn)
	{
		// lightsOn picks the _ON or _OFF suffix, for example G1_3_ON.
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Gangs, GetMemberId(gangId, memberIndex) + (lightsOn ? "_ON" : "_OFF"));
	}

	public static string GetMemberNameId(string gangId, int memberIndex)
	{
		GangMemberData gangMemberData = Instance[GetMemberId(gangId, memberIndex)];
		if (gangMemberData == null || gangMemberData.InvestigationId == null)
		{
			// Returns an empty string, not null, when there is nothing to name.
			return string.Empty;
		}
		return InvestigationDatabase.GetSuspectNameId(gangMemberData.InvestigationId, 1);
	}

	public GangMemberData GetMemberByInvestigationId(string id)
	{
		for (int i = 0; i < base.Items.Length; i++)
		{
			GangMemberData gangMemberData = base.Items[i];
			if (gangMemberData.InvestigationId == id)
			{
				return gangMemberData;
			}
		}
		return null;
	}

	public static GangMemberDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = DataAssetManager.LoadOrCreateDataAsset<GangMemberDatabase>(AssetName);
			}
			return instance;
		}
	}
}
