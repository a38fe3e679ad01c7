/*
 * Runs a three-choice event, but only while the IYF10Accepted flag in the game state is set. A
 * random available cop is the sender, and the player's pick decides the result. Choice 1 hands out
 * two loot items one window at a time and then shows a follow-up note. Choice 2 raises the
 * happiness of the sender and of one other available cop, and choice 3 changes nothing. Every pick
 * accepts and closes the event and reports true to the map callback.
 */
using System;
using System.Collections.Generic;

public class InYourFaceMission30 : InYourFaceBase
{
	/// <summary>
	/// Loot ids that ReceiveLoot hands out in list order.
	/// </summary>
	private List<string> lootToReceive;

	public InYourFaceMission30()
	{
		List<string> loots = new List<string>();
		loots.Add("LOOT_CIGARETTES");
		loots.Add("LOOT_TUNA");
		lootToReceive = loots;
	}

	public override void OnMapUpdate(Action<bool> callback = null)
	{
		if (!GameManager.State.InYourFaceMissions.IYF10Accepted)
		{
			return;
		}
		Employee randomItem = base.GetAvailableCops().GetRandomItem();
		if (randomItem == null)
		{
			callback(obj: false);
			return;
		}
		if (base.Choices.Count == 0)
		{
			base.Sender = randomItem.FullName;
			Message = TextDatabase.Localize(base.Id + "_TEXT1");
			string genericText = TextDatabase.Localize(base.Id + "_Choice1Text");
			string genericText2 = TextDatabase.Localize(base.Id + "_Choice2Text");
			string genericText3 = TextDatabase.Localize(base.Id + "_Choice3Text");
			BaseWindowSingleton<GenericWithChoicesWindow>.Instance.Show(base.Title, base.Sender, Message, AssetCategory.InYourFace, InYourFaceDatabase.GetImagePath(base.Id, 1), genericText, genericText2, genericText3, delegate(GenericWindowChoices choice)
			{
				if (choice == GenericWindowChoices.Choice1)
				{
					// Accept below runs before this chain finishes, because each loot window waits
					// for the player to close it.
					ReceiveLoot(lootToReceive, 0, delegate
					{
						Message = TextDatabase.Localize(base.Id + "_YES1");
						ShowWindow(null, Message, 2);
					});
				}
				else if (choice == GenericWindowChoices.Choice2)
				{
					randomItem.Stats.ChangeHappiness(3);
					// Excludes the sender by Id so the second bonus lands on a different cop; if
					// no other cop is free, only the sender gains.
					Employee randomItem2 = base.GetAvailableCops().FindAll((Employee c) => c.Id != randomItem.Id).GetRandomItem();
					if (randomItem2 != null)
					{
						randomItem2.Stats.ChangeHappiness(3);
					}
				}
				Accept();
				callback(obj: true);
			});
		}
	}

	/// <summary>
	/// Walks the list recursively: the item at index goes into the player's loot only when its
	/// window closes, and then the next index follows. With two items, indexes 0 and 1 are shown,
	/// and index 2 ends the chain and calls callback.
	/// </summary>
	private void ReceiveLoot(List<string> loots, int index, Action callback)
	{
		if (index < loots.Count)
		{
			string message = string.Format(TextDatabase.Localize("LootRecievedMessage"), "<b>" + LootDatabase.GetName(loots[index]) + "</b>");
			BaseWindowSingleton<GenericMessageWindow>.Instance.ShowReceivedLoot(loots[index], null, null, message, delegate
			{
				GameManager.State.Loot.Add(loots[index]);
				ReceiveLoot(loots, index + 1, callback);
			}, false);
		}
		else if (callback != null)
		{
			callback();
		}
	}

	public override void Accept()
	{
		base.Accept();
		IsDone = true;
	}
}
