/*
 * A drop target that holds one resource card of its own type. Dropping a matching card seats it in
 * the slot. If a card is already there, that card is swapped into the dropped card's starting slot
 * when one is found, or else sent back to the list. PutCard and ClearCard both notify the dispatch
 * window.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OldResourceSlot : MonoBehaviour, IDropHandler
{
    [SerializeField]
    public OldResourceTypes ResourceType;

    public OldResourceCard Card { get; private set; }

    public void PutCard(OldResourceCard card)
    {
        Card = card;
        card.transform.SetParent(this.transform, false);
        card.transform.localPosition = Vector3.zero;
        card.transform.SetAsLastSibling();
        card.IsOnCardSlot = true;

        OldDispatchWindow.Instance.OnCardsChaged();
    }

    public OldResourceCard ClearCard()
    {
        OldResourceCard card = Card;
        // Reparenting to the root takes the card out of the slot; the caller decides where it goes
        // next.
        card.transform.SetParent(this.transform.root);
        Card = null;

        OldDispatchWindow.Instance.OnCardsChaged();

        return card;
    }

    void IDropHandler.OnDrop(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Middle || eventData.button == PointerEventData.InputButton.Right)
        {
            return;
        }

        // Assumes the dragged object carries a card component.
        OldResourceCard currentCard = eventData.pointerDrag.GetComponent<OldResourceCard>();

        if (currentCard.ResourceType != this.ResourceType)
        {
            return;
        }

        if (Card != null)
        {
            bool isPutted = false;

            if(currentCard.StartingParent != null)
            {
                // The displaced card goes to the slot found under the dragged card's starting
                // parent, which completes the swap.
                OldResourceSlot slot = currentCard.StartingParent.GetComponentInChildren<OldResourceSlot>();
                if(slot != null)
                {
                    slot.PutCard(this.ClearCard());
                    isPutted = true;
                }
            }

            if (!isPutted)
            {
                this.ClearCard().PutBackToList();
            }
        }

        this.PutCard(currentCard);
    }

    private void Update()
    {
        if(Card != null)
        {
            // A card dragged out of the slot changes parent, so the slot forgets it here without
            // calling ClearCard or notifying the dispatch window.
            if(Card.transform.parent != transform)
            {
                Card = null;
            }
            else
            {
                // While seated, the card's width is held at 120 every frame.
                Card.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 120);
            }
        }
    }
}
