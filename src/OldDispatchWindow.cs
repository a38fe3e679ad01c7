/*
 * Holds a singleton window where resource cards are placed into typed slots before they are
 * dispatched. AddResource fills the first free slot of the card's type. OnCardsChaged enables the
 * send button only when no slot is empty. Send sets Sent and closes the window. On close, OnClose
 * marks each slotted card as Sent if the window was sent, then returns every slotted card to
 * OldMapCardList. OldMapManager polls Sent every frame to start the route.
 */
using UnityEngine;
using UnityEngine.UI;

public class OldDispatchWindow : BaseWindow
{
    public static OldDispatchWindow Instance
    {
        get;
        private set;
    }

    [SerializeField]
    private Button SendButton;

    public bool Sent
    {
        get;
        private set;
    }

    [SerializeField]
    private OldResourceSlot[] Slots;

    [SerializeField]
    private AudioClip OpenSound;

    [SerializeField]
    private AudioClip CloseSound;

    public override void Open()
    {
        // Cleared before base.Open, so a reopened window starts unsent; the button stays disabled
        // until OnCardsChaged finds every slot filled.
        Sent = false;
        base.Open();
        SendButton.interactable = false;
    }

    public override void Close()
    {
        base.Close();
        
    }

    protected override void OnClose()
    {
        if (Sent)
        {
            // Runs before PutBackAllCards, while the slots still hold their cards.
            foreach (var slot in Slots)
            {
                slot.Card.Sent = true;
            }
        }

        PutBackAllCards();
    }

    protected override void PlayOpenSound()
    {
        SoundEffectManager.PlaySound(OpenSound, true, true);
    }

    protected override void PlayCloseSound()
    {
        SoundEffectManager.PlaySound(CloseSound, true, true);
    }

    public void Send()
    {
        Sent = true;
        Close();
    }

    public void OnCardsChaged()
    {
        // Starts true and turns false at the first empty slot, so with zero slots the button is
        // enabled.
        bool sendButtonActive = true;

        for (int i = 0; i < Slots.Length; i++)
        {
            if (Slots[i].Card == null)
            {
                sendButtonActive = false;
                break;
            }
        }

        SendButton.interactable = sendButtonActive;
    }

    public bool AddResource(OldResourceCard card)
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            var slot = Slots[i];
            // Skips slots of another type and slots already filled: with two slots of one type, a
            // second card of that type takes the second slot and a third card returns false.
            if (slot.ResourceType != card.ResourceType || slot.Card != null)
                continue;

            slot.PutCard(card);
            card.Deselect();
            return true;

        }
        return false;
    }

    public void RemoveResource(OldResourceCard card)
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            // Matches by reference; a card that is in no slot is ignored.
            if (Slots[i].Card == card)
            {
                OldMapCardList.Instance.PutBack(Slots[i].ClearCard(), true);
                return;
            }
        }
    }

    public void PutBackAllCards()
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            if (Slots[i].Card != null)
            {
                OldMapCardList.Instance.PutBack(Slots[i].ClearCard(), true);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Instance stays null until this Awake runs, and nothing here clears it.
        Instance = this;
    }
}
