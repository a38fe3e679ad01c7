/*
 * Maps each tactics item to its range, action, icon, image, localized name and description, and
 * base price. Each switch throws for an item it has no case for. TaserCartridge has no range case,
 * so GetMaxRange throws for it.
 */
using System;
using UnityEngine;

public static class TacticsItemsExtensions
{
	public static int GetMaxRange(this TacticsItems item)
	{
		switch (item)
		{
		case TacticsItems.Baton:
		case TacticsItems.Shocker:
		case TacticsItems.PepperSpray:
			// These three items share range 0, while Taser reaches 7 and StunGrenade reaches 5.
			return 0;
		case TacticsItems.Taser:
			return 7;
		case TacticsItems.StunGrenade:
			return 5;
		default:
			throw new Exception("Invalid item: " + item);
		}
	}

	public static TacticsActions GetAction(this TacticsItems item)
	{
		switch (item)
		{
		case TacticsItems.Baton:
			return TacticsActions.Baton;
		case TacticsItems.Shocker:
			return TacticsActions.Shocker;
		case TacticsItems.PepperSpray:
			return TacticsActions.PepperSpray;
		case TacticsItems.Taser:
			return TacticsActions.Taser;
		case TacticsItems.TaserCartridge:
			return TacticsActions.TaserCartridge;
		case TacticsItems.StunGrenade:
			return TacticsActions.StunGrenade;
		default:
			throw new Exception("Invalid item: " + item);
		}
	}

	public static Sprite GetIcon(this TacticsItems item)
	{
		// Goes through GetAction, so it throws for the same values that GetAction throws for.
		return TacticsDatabase.GetActionIcon(item.GetAction());
	}

	public static Sprite GetBigImage(this TacticsItems item)
	{
		// The image key is the enum member's name, so renaming a member changes the key that is
		// looked up.
		return LootDatabase.GetItemImage(item.ToString());
	}

	public static string GetName(this TacticsItems item)
	{
		// The key is the enum name plus a suffix; for example, Taser gives Taser_ItemName.
		return TextDatabase.Localize(item + "_ItemName", true);
	}

	public static string GetDescription(this TacticsItems item)
	{
		return TextDatabase.Localize(item + "_ItemDescription", true);
	}

	public static int GetBasePrice(this TacticsItems item)
	{
		// Prices are read from the parameters singleton on every call and are not cached here.
		switch (item)
		{
		case TacticsItems.Baton:
			return GameParametersDatabase.Instance.BatonPrice;
		case TacticsItems.Shocker:
			return GameParametersDatabase.Instance.ShockerPrice;
		case TacticsItems.PepperSpray:
			return GameParametersDatabase.Instance.PepperSprayPrice;
		case TacticsItems.Taser:
			return GameParametersDatabase.Instance.TaserPrice;
		case TacticsItems.TaserCartridge:
			return GameParametersDatabase.Instance.TaserCartridgePrice;
		case TacticsItems.StunGrenade:
			return GameParametersDatabase.Instance.StunGrenadePrice;
		default:
			throw new Exception("Invalid item: " + item);
		}
	}
}
