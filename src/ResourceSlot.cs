/*
 * A drop target for resource cards. A dropped card is filtered through CanAccept and then
 * reparented under the slot. If the slot already holds a card, the old one goes back to the slot
 * the new card came from, or back to the card list. PutCard and ClearCard both raise OnCardChanged
 * and refresh the border, whose sprite shows the locked or normal state and whose alpha hides it
 * while a card is held. Update drops the reference once the card has been moved elsewhere.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ResourceSlot : MonoBehaviour, IDropHandler
{
    [SerializeField]
    private Image Border;
    [SerializeField]
    private Sprite LockBackground;

    [SerializeField]
    private ResourceTypes slotType;

    [SerializeField]
    public bool IsMandatory;

    /// <summary>
    /// Setting this through IsSlotEnabled also swaps the border sprite, and CanAccept rejects every
    /// card while it is false.
    /// </summary>
    [SerializeField]
    private bool slotEnabled = true;

    [SerializeField]
    private bool AcceptAllResources;
    [SerializeField]
    private bool AcceptOccupiedEmployee;
    [SerializeField]
    private bool AcceptOnTheRoadEmployee;
    [SerializeField]
    private bool AcceptInjuredEmployee;
    [SerializeField]
    private bool AcceptFiredEmployee = true;

    [SerializeField]
    private bool AcceptDisloyalEmployee = true;


    public ResourceTypes SlotType
    {
        get
        {
            return slotType;
        }
    }

    public bool IsSlotEnabled
    {
        get
        {
            return slotEnabled;
        }
        set
        {
            slotEnabled = value;
            UpdateVisuals();
        }
    }

    public ResourceCard Card { get; private set; }

    public event Action OnCardChanged;

    /// <summary>
    /// Moves the held card to the hierarchy root before returning it, so the caller can place it
    /// anywhere. Expects a card to be present.
    /// </summary>
    public ResourceCard ClearCard()
    {
        var result = Card;
        Card.transform.SetParent(transform.root);
        Card = null;

        if (OnCardChanged != null)
        {
            OnCardChanged();
        }

        UpdateVisuals();

        return result;
    }

    /// <summary>
    /// Checks run in order and any failing one rejects the card. The employee checks apply only
    /// when the resource is an Employee, and a dead employee is rejected whatever the Accept flags
    /// say.
    /// </summary>
    public bool CanAccept(ResourceCard card)
    {
        if (card == null) return false;
        if (!IsSlotEnabled) return false;
        if (!gameObject.activeSelf) return false;

        if (!card.IsInteractable) return false;

        if (!AcceptAllResources && SlotType != card.SlotType) return false;

        if (!AcceptOnTheRoadEmployee && card.Resource.IsOnAMission) return false;

        var employee = card.Resource as Employee;
        if (employee != null)
        {
            if (!AcceptInjuredEmployee && employee.Injured) return false;
            if (!AcceptDisloyalEmployee && !employee.Stats.IsLoyal) return false;
            if (employee.IsDead) return false;
            if (!AcceptOccupiedEmployee && employee.InvestigationAction != InvestigationActions.None) return false;
            if (!AcceptFiredEmployee && employee.IsFired) return false;
        }

        return true;
    }

    public void PutCard(ResourceCard card)
    {
        Card = card;
        Card.transform.SetParent(transform);
        Card.transform.localPosition = new Vector3();

        if (OnCardChanged != null)
        {
            OnCardChanged();
        }
        UpdateVisuals();
    }

    /// <summary>
    /// Right-button and middle-button drops are ignored, so only primary-button drags place cards.
    /// </summary>
    void IDropHandler.OnDrop(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right || eventData.button == PointerEventData.InputButton.Middle) return;

        var card = eventData.pointerDrag.GetComponent<ResourceCard>();

        if (!CanAccept(card)) return;

        // Swap: the current card goes to the first ResourceSlot under the dropped card's
        // StartingParent when there is one, otherwise back to the list. Only then is the new card
        // put here.
        if (Card != null)
        {
            bool returned = false;
            if (card.StartingParent != null)
            {
                var prevSlot = card.StartingParent.GetComponentInChildren<ResourceSlot>();
                if (prevSlot != null)
                {
                    prevSlot.PutCard(ClearCard());
                    returned = true;
                }
            }

            if (!returned)
            {
                ClearCard().PutBackToList();
            }
        }

        PutCard(card);
    }

    private void Reset()
    {
        Border = GetComponent<Image>();
    }

    /// <summary>
    /// Catches cards dragged away without ClearCard: when the card's parent is no longer this slot,
    /// the reference is cleared without raising OnCardChanged. While the card stays here, its width
    /// is forced to 134 every frame.
    /// </summary>
    private void Update()
    {
        if (Card != null)
        {
            if (Card.transform.parent != transform)
            {
                Card = null;
            }
            else
            {
                Card.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 134);
            }
        }
    }

    Sprite normalBackground;
    bool gotBorderColor;
    Color borderColor;
    /// <summary>
    /// The border's first sprite and color are captured on the first call, so later calls restore
    /// from them. Alpha is 0 while a card is held, which hides the border behind the card.
    /// </summary>
    private void UpdateVisuals()
    {
        if (normalBackground == null) normalBackground = Border.sprite;
        if (!gotBorderColor)
        {
            gotBorderColor = true;
            borderColor = Border.color;
        }
        Border.sprite = slotEnabled ? normalBackground : LockBackground;
        borderColor.a = Card == null ? 1f : 0;
        Border.color = borderColor;
    }
}
