/*
 * Offers the cops a taser kit of one taser and six cartridges. At stage 0 the offer is shown along
 * with a flag telling whether LOOT_FUEL is held. Refusing records the day, and a second offer
 * follows two days later. Either acceptance adds the items to the inventory one by one and then
 * removes LOOT_FUEL.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

//======================================================
//  Os policiais tÃªm armas nÃ£o letais 
//======================================================
public class InYourFaceMission12 : InYourFaceBase
{
    /// <summary>
    /// Saved at stage 0 so that Refuse can invoke it with true.
    /// </summary>
    Action<bool> callback;
	List<TacticsItems> items;

	public InYourFaceMission12 ()
	{
        items = new List<TacticsItems>
		{
			TacticsItems.Taser,
			TacticsItems.TaserCartridge,
			TacticsItems.TaserCartridge,
			TacticsItems.TaserCartridge,
			TacticsItems.TaserCartridge,
			TacticsItems.TaserCartridge,
			TacticsItems.TaserCartridge
		};
	}

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count == 0)
        {
            this.callback = callback;
            Sender = TextDatabase.Localize(Id + "_MESSENGER");
            Message = TextDatabase.Localize(Id + "_TEXT1");
            ShowConfirmationWindow(1, () => 
                {
                    ReceiveItem(items, 0, () =>{
                        GameManager.State.Loot.Remove("LOOT_FUEL");
                    });
                    IsDone = true;
                }, GameManager.State.Loot.Contains("LOOT_FUEL")
            );
        }
        else if (Choices.Count == 1 && GameManager.State.Day == DayAccepted+2)
        {
            Sender = TextDatabase.Localize(Id + "_MESSENGER");
            Message = TextDatabase.Localize(Id + "_TEXT2");
            ShowConfirmationWindow(1, () => 
                {
                    ReceiveItem(items, 0, () => {
                        GameManager.State.Loot.Remove("LOOT_FUEL");
                    });
                    IsDone = true;
                }, true
            );
        }
    }

    void ReceiveItem (List<TacticsItems> itemToReceive, int index, Action callback = null)
	{
		// Recurses through the window callbacks, so each item's window opens after the previous
		// one closes. With seven items, indices 0 to 6 are shown and then the final callback runs
		// once.
		if (index < itemToReceive.Count)
			ReceiveItem (itemToReceive [index], () => 
			{
				ReceiveItem (itemToReceive, ++index, callback);
			});
		else if (callback != null)
			callback();
	}

	void ReceiveItem(TacticsItems item, Action callback = null)
	{
		GameManager.State.Inventory.Items.Add(item);

		Message = string.Format (TextDatabase.Localize ("LootRecievedMessage"),
			"<b>" + item.GetName() + "</b>");

		GenericMessageWindow.Instance.Show(Title, Sender, Message, 
			AssetCategory.Loots, "TACTICSITEM_" + item.ToString(), null, 
			MessageItemTypes.None,
			callback);
	}

    public override void Refuse()
    {
        if(Choices.Count == 0)
        {
            // A refusal at stage 0 stores today as DayAccepted, the base for the two-day wait.
            DayAccepted = GameManager.State.Day;
            if(callback != null)
                callback(true);
        }

        if(Choices.Count == 1)
            IsDone = true;//Recusou acabou a missÃ£o

        base.Refuse();
    }


}
