/*
 * A draggable card for one resource, either an officer employee or the sniper, held in a CardList
 * or a ResourceSlot. Update refreshes the travel-timer overlays and the siren, and it finishes
 * drags whose release was missed. LateUpdate eases the layout width toward targetSize plus a
 * selection boost, then sizes a shadow overlay on shrunken cards that are not the last sibling.
 * The Animator is switched on only while a triggered animation plays; each "ended" callback
 * switches it off and resets Root. Dragging moves the card to the canvas root; OnEndDrag places it
 * in a list, a selection window, or back at StartingParent. OnClick sends the card to whichever
 * window is open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ResourceCard : ListUIItem, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Decides where Resource reads from. Officer reads the EmployeeCard's employee, Sniper reads
    /// the game state's sniper, and any other value makes Resource throw.
    /// </summary>
    [SerializeField] private ResourceTypes slotType;
    [SerializeField] Image TimerOvelay;
    [SerializeField] Image TimerOvelay2;
    [SerializeField] Animator Animator;
    [SerializeField] Button Button;
    [SerializeField] LayoutElement Layout;
    [SerializeField] CanvasGroup CanvasGroup;
    [SerializeField] RectTransform RectTransform;
    [SerializeField] Transform Root;
    [SerializeField] RectTransform RootRectTransform;

    [SerializeField] AudioClip EnterSound;
    [SerializeField] AudioClip ExitSound;
    [SerializeField] AudioClip PickSound;
    [SerializeField] AudioClip PutSound;

    [SerializeField] SirenAnimation Siren;

    [SerializeField] EmployeeCard EmployeeCard;
    [SerializeField] SniperCard SniperCard;
    [SerializeField] EmployeeCardTooltipActivator Tooltip;

    [SerializeField] RectTransform ShadowOverlay;
    [SerializeField] Image ShadowOverlayImage;

    [SerializeField] public bool DraggingDisabled = false;
    [SerializeField] public bool InfoDisabled = false;

    // Remember this variable so when a player reshuffles and a cop goes from
    // loyal to not loyal or vice versa, then play the loyal/not loyal animation.
    bool wasLoyal;
    /// <summary>
    /// Set once removal has been requested, so the repeated CheckForChanges calls ask MapCardList
    /// to remove the card only once.
    /// </summary>
    bool isRemoving = false;

    CardList cardList;

    /// <summary>
    /// Held by Exit until OnExitAnimationEnded runs it.
    /// </summary>
    Action exitCallback;
    /// <summary>
    /// Fraction from 0 to 1 of the enter animation, read by the previous sibling's shadow overlay.
    /// </summary>
    float enterTime;
    bool entering;
    /// <summary>
    /// The card directly after this one while it is entering, because Enter notifies its previous
    /// sibling.
    /// </summary>
    ResourceCard enteringNeibour;

    /// <summary>
    /// Last frame's timer value, so JumpIfReturend can detect the step from above zero to zero.
    /// </summary>
    float previousTraverlTimer;
    public const float cardWidth = 134.0f;
    public const float cardHeight = 202.0f;
    public const float cardSpacing = 10.0f; // <-- used for lerp, not card spacing itself
    public const float maxSize = 1.0746269f;
    const float shadowSize = 0.15f;
    /// <summary>
    /// Extra size added while selected. It eases toward maxSize - size, so size plus the boost
    /// approaches maxSize.
    /// </summary>
    private float selectionFactor;
    /// <summary>
    /// Layout width as it was before this frame's resize; OnEndDrag restores the RectTransform to
    /// it.
    /// </summary>
    private float actualWidth;

    private bool shadowOverlayEnabled = false;
    private bool dragging;

    private Camera canvasCamera;
    public float targetSize = 1f;
    /// <summary>
    /// Drops to 0 in OnAddedToList, so a card placed in a list grows back from nothing toward
    /// targetSize.
    /// </summary>
    float size = 1f;

    public ResourceTypes SlotType { get { return slotType; } }
    public Resource Resource
    {
        get
        {
            switch (slotType)
            {
                case ResourceTypes.Officer:
                    return EmployeeCard.Employee;
                case ResourceTypes.Sniper:
                    return GameManager.State.Sniper;
                default:
                    // A Resource read on a card whose slot type is neither Officer nor Sniper
                    // fails here. Update, CheckForChanges and CanBeDragged all read it.
                    throw new ApplicationException("Invalid resource slot type: " + slotType);
            }
        }
    }

    public bool TooltipEnabled
    {
        get { return Tooltip == null ? false : Tooltip.IsEnabled; }
        set
        {
            if (Tooltip != null)
                Tooltip.IsEnabled = value;
        }
    }


    public bool ShowTimerAndSiren { get; set; }
    public bool DontShowFullTimerIfWorkingOnACase { get; set; }
    public bool AllowDragDropEvenIfBusy { get; set; }

    private static int LoyaltyChangeHash = Animator.StringToHash("LoyaltyChange");

    public Transform StartingParent { get; private set; }


    public void InitializeEmployee(Employee employee)
    {
        EmployeeCard.Initialize(employee);
        wasLoyal = employee.Stats.IsLoyal;
    }

    public void InitializeSniper()
    {
        SniperCard.Initialize();
    }

    /// <summary>
    /// A loyalty flip since the last check fires the LoyaltyChange animation once and records the
    /// new state. The removal check at the end runs for both card kinds.
    /// </summary>
    public void CheckForChanges()
    {
        if (EmployeeCard != null)
        {
            EmployeeCard.CheckForChanges();
            if (EmployeeCard.Employee.Stats.IsLoyal != wasLoyal)
            {
                wasLoyal = EmployeeCard.Employee.Stats.IsLoyal;
                Animator.enabled = true;
                Animator.SetTrigger(LoyaltyChangeHash);
            }
        }
        if (SniperCard != null)
            SniperCard.CheckForChanges();
        
        if (Resource.ShouldBeRemoved && !isRemoving)
        {
            isRemoving = true;
            MapCardList.Instance.RemoveCopCard(Resource);
        }
    }

    public void UpdateAssaultIcons(AssaultEntry entry, bool setActive)
    {
        if (this.EmployeeCard != null)
            this.EmployeeCard.UpdateAssaultIcons(entry, setActive);
    }

    /// <summary>
    /// Resets size first, so the card grows in. cardList is found in Start or set by a drop onto
    /// another list.
    /// </summary>
    public void PutBackToList(bool withAnimation = true)
    {
        OnAddedToList();
        cardList.PutBack(this, withAnimation);
        SoundEffectManager.PlaySound(PutSound, true);
    }

    /// <summary>
    /// Values below 1 are clamped to the range 0 to 0.8, and values of 1 or more pass through. For
    /// example, 0.9 becomes 0.8, 0.5 stays 0.5, and 1.2 stays 1.2 but is capped later by maxSize in
    /// LateUpdate.
    /// </summary>
    public void SetListElementSize(float size)
    {
        targetSize = size;

        if (targetSize < 1f)
            targetSize = Mathf.Clamp(targetSize, 0f, 0.8f);
    }

    public void OnAddedToList()
    {
        size = 0f;
    }

    public void OnEnterAnimationEnded()
    {
        Animator.enabled = false;
        ResetCardPosition();
        entering = false;
        enterTime = 1f;
    }

    public void OnExitAnimationEnded()
    {
        Animator.enabled = false;
        // The field is cleared before the callback runs, so a callback that calls Exit again keeps
        // its new callback.
        var callback = exitCallback;
        exitCallback = null;
        if (callback != null)
            callback();
    }

    public void OnLoyaltyPortraitChange()
    {
        EmployeeCard.UpdatePortrait();
    }

    public void OnLoyaltyChangeAnimationEnded()
    {
        Animator.enabled = false;
        ResetCardPosition();
    }

    public void OnJumpAnimationEnded()
    {
        Animator.enabled = false;
        ResetCardPosition();
    }

    public void Exit(Action callback)
    {
        exitCallback = callback;
        Animator.enabled = true;
        Animator.SetTrigger(exitHash);
        SoundEffectManager.PlaySound(ExitSound, true);
    }

    /// <summary>
    /// Also tells the previous sibling that this card is entering, so that card's shadow can fade
    /// in step with this card's enter progress.
    /// </summary>
    public void Enter()
    {
        entering = true;
        enterTime = 0.0f;
        Animator.enabled = true;
        Animator.SetTrigger(enterHash);
        SoundEffectManager.PlaySound(EnterSound, true);

        ResourceCard otherCard = null;
        int siblingIndex = transform.GetSiblingIndex();
        if (siblingIndex > 0)
            otherCard = transform.parent.GetChild(siblingIndex - 1).GetComponent<ResourceCard>();
        if (otherCard != null)
            otherCard.OnNeighborEntering(this);
    }

    void OnNeighborEntering(ResourceCard resourceCard)
    {
        enteringNeibour = resourceCard;
    }

    static Quaternion draggingRotation = Quaternion.Euler(0f, 0f, -7f);
    static int exitHash = Animator.StringToHash("Exit");
    static int enterHash = Animator.StringToHash("Enter");
    static int zipTrigger = Animator.StringToHash("Zip");
    static int stopZipTrigger = Animator.StringToHash("ZipStop");
    static int JumpHash = Animator.StringToHash("Jump");

    public void StartZipMoving()
    {
        Animator.enabled = true;
        Animator.SetTrigger(zipTrigger);
    }

    public void StopZipMoving()
    {
        Animator.enabled = true;
        Animator.SetTrigger(stopZipTrigger);
    }

    public void OnZipAnimationEnded()
    {
        Animator.enabled = false;
        ResetCardPosition();
    }

    public void PlayEnterSound()
    {
        SoundEffectManager.PlaySound(EnterSound, true);
    }


    void Start()
    {
        cardList = transform.GetComponentInParent<CardList>();
    }

    /// <summary>
    /// Skipped until the game is initialised. Drop detection runs before the timer display.
    /// </summary>
    void Update()
    {
        if (!GameManager.GameInitialized || Resource == null)
            return;

        DropIfNotHolding();

        if (this.ShowTimerAndSiren)
        {
            float timerValue = Resource.TravelTimer;
            Employee emp = Resource as Employee;
            // Investigating or being reserved for an assault shows a full timer unless
            // DontShowFullTimerIfWorkingOnACase is set. A dead employee always shows an empty
            // timer.
            if (!this.DontShowFullTimerIfWorkingOnACase && emp != null)
            {
                if (emp.InvestigationAction != InvestigationActions.None || emp.IsReservedForAssult)
                    timerValue = 1.0f;
            }     
            if (emp != null && emp.IsDead)
                timerValue = 0.0f;

            TimerOvelay.fillAmount = timerValue;

            if (TimerOvelay2 != null)
            {
                var color = TimerOvelay2.color;
                // Alpha moves 2 units per second within the range 0 to 0.5, so the second overlay
                // fades fully in or out in 0.25 s and is disabled at alpha 0.
                if (timerValue > 0)
                    color.a += Time.deltaTime * 2.0f;
                else
                    color.a -= Time.deltaTime * 2.0f;
                color.a = Mathf.Clamp(color.a, 0.0f, 0.5f);
                TimerOvelay2.color = color;
                TimerOvelay2.enabled = color.a > 0;
                if (emp == null || !emp.IsDead)
                {
                    // Return jumps are checked only when the second overlay exists and the
                    // employee is not dead.
                    JumpIfReturend(timerValue);
                }
            }

            // The siren shows only while the travel timer is running, the resource is not going
            // back, and any employee is alive and not staying on call.
            bool isTraveling = Resource.TravelTimer > 0.0f && (emp == null || (!emp.IsDead && !emp.IsStayingOnCall)) && !Resource.IsGoingBack;
            Siren.IsVisible = isTraveling;
        }
    }

    private void JumpIfReturend(float travelTimer)
    {
        // Fires once, on the frame the timer falls from a positive value to exactly 0.
        if (previousTraverlTimer > 0.0f && travelTimer == 0.0f)
        {
            Animator.enabled = true;
            Animator.SetTrigger(JumpHash);
        }

        previousTraverlTimer = travelTimer;
    }

    void LateUpdate()
    {
        if (!GameManager.GameInitialized)
            return;


        if (entering)
        {
            var animInfo = Animator.GetCurrentAnimatorStateInfo(0);
            if (animInfo.IsTag("enter"))
                enterTime = animInfo.normalizedTime - Mathf.Floor(animInfo.normalizedTime);
        }

        // Eases by deltaTime × 10 each frame; at 60 fps that closes about a sixth of the remaining
        // gap.
        size = Mathf.Lerp(size, targetSize, Time.deltaTime * cardSpacing);
        if (IsSelected)
        {
            selectionFactor = Mathf.Lerp(selectionFactor, maxSize - size, Time.deltaTime * cardSpacing);
        }
        else
        {
            selectionFactor = Mathf.Lerp(selectionFactor, 0.0f, Time.deltaTime * cardSpacing);
        }
        selectionFactor = Mathf.Clamp(selectionFactor, 0f, maxSize);

        float resultingSize = Mathf.Clamp(size + selectionFactor, 0.0f, maxSize);

        actualWidth = Layout.minWidth;
        // While an animation plays, the current minWidth is scaled. Otherwise the width is
        // recomputed, for example 134 × 0.8 = 107.2.
        if (Animator.enabled)
            Layout.minWidth *= resultingSize;
        else
            Layout.minWidth = cardWidth * resultingSize;       

        // Passes the size normalised so that maxSize maps to 1.
        UpdateShadowOverlay(resultingSize / maxSize);
    }

    private void UpdateShadowOverlay(float size)
    {
        // The shadow is hidden while dragging, on the last sibling, and at full normalised size.
        var isLastChild = transform.parent == null || transform.GetSiblingIndex() == transform.parent.childCount - 1;
        if (dragging || isLastChild)
        {
            SetShadowOverlay(false);
        }
        else if (size < 1.0f)
        {
            if (enteringNeibour != null)
            {
                if (!enteringNeibour.entering)
                {
                    enteringNeibour = null;
                }
                else
                {
                    // While the next card enters, the shadow size moves from 1 toward the real
                    // size as enterTime goes from 0.25 to 1. At enterTime 0.625 the factor is 0.5,
                    // which gives the halfway point.
                    size = Mathf.Lerp(1.0f, size, Mathf.Clamp01(enteringNeibour.enterTime - 0.25f) * 1.3333f);
                }
            }

            SetShadowOverlay(true);

            // For size 0.6: clamp(0.45) × 134 - 1 = 59.3 for the left offset. Alpha is clamp01(0.4
            // × 4) = 1; at size 0.9 the alpha would be 0.4.
            float overlappingWidth = Mathf.Clamp((size - shadowSize), 0.0f, 0.85f);
            float pivotOffset = -1f;
            float anchoredPosition = pivotOffset + overlappingWidth * cardWidth;

            ShadowOverlay.offsetMin = new Vector2(anchoredPosition, -1f);
            ShadowOverlayImage.color = new Color(0.0f, 0.0f, 0.0f, Mathf.Clamp01((1.0f - size) * 4.0f));
        }
        else
        {
            SetShadowOverlay(false);
        }
    }

    private void SetShadowOverlay(bool enabled)
    {
        // Caches the state so SetActive is called only when the value changes.
        if (enabled == shadowOverlayEnabled)
            return;
        shadowOverlayEnabled = enabled;
        this.ShadowOverlay.gameObject.SetActive(enabled);
    }

    private void ResetCardPosition()
    {
        Root.localScale = Vector3.one;
        Root.localRotation = Quaternion.identity;
        // Half the card width (67) and half the card height, negated (-101).
        RootRectTransform.anchoredPosition = new Vector2(67.0f, -101.0f);
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // Right and middle buttons never start a drag. Without an event camera the drag is
        // abandoned before any state changes.
        if (!CanBeDragged() || eventData.button == PointerEventData.InputButton.Right || eventData.button == PointerEventData.InputButton.Middle)
            return;

        canvasCamera = eventData.enterEventCamera;
        if (canvasCamera == null)
            return;

        dragging = true;

        StartingParent = transform.parent;
        
        // Detaches the card from its slot or list first, then moves it to the canvas root.
        if (StartingParent != null)
        {
            ResourceSlot slot = StartingParent.GetComponent<ResourceSlot>();
            if (slot != null)
            {
                slot.ClearCard();
            }
            else
            {
                CardList cardsList = StartingParent.GetComponentInParent<CardList>();
                if (cardsList != null)
                    cardsList.RemoveCard(this);
            }
        }
        transform.SetParent(transform.root, false);

        // Lets the drop raycast hit whatever lies under the card instead of the card itself.
        CanvasGroup.blocksRaycasts = false;

        SoundEffectManager.PlaySound(PickSound, true);
    }

    private bool CanBeDragged()
    {
        // Order: disabled flag or non-interactable button, then the busy override, then missions,
        // then death. Only dead employees are blocked at the end.
        if (this.DraggingDisabled || !Button.IsInteractable())
            return false;

        if (this.AllowDragDropEvenIfBusy)
            return true;

        if (this.Resource.IsOnAMission)
            return false;

        var employee = Resource as Employee;
        return employee == null || !employee.IsDead;
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right || eventData.button == PointerEventData.InputButton.Middle)
            return;

        if (!dragging || canvasCamera == null)
            return;

        var pos = canvasCamera.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0;
        transform.position = pos;
        // Follows the mouse on the z = 0 plane and tilts the card by -7 degrees.
        transform.rotation = draggingRotation;
    }

    private void DropIfNotHolding()
    {
        if (!dragging)
            return;

        // Ends the drag when the left button is already up. The synthetic event has no raycast
        // hit, so the card goes back toward StartingParent.
        if (!Input.GetMouseButton(0))
        {
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            pointer.position = Input.mousePosition;
            ((IEndDragHandler)this).OnEndDrag(pointer);
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right || eventData.button == PointerEventData.InputButton.Middle)
            return;

        if (!dragging)
            return;

        dragging = false;
        CanvasGroup.blocksRaycasts = true;

        if (eventData.pointerCurrentRaycast.gameObject != null)
        {
            CardList cardsList = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<CardList>();
            if (cardsList != null)
            {
                // A drop onto a different list adopts that list. A drop onto the starting list
                // leaves the card at the root, so it is returned below.
                if (StartingParent != null && StartingParent.GetComponentInParent<CardList>() != cardsList)
                {
                    cardsList.PutBack(this, false);
                    this.cardList = cardsList;
                }
            }
            else if (BaseCopSelectionWindow.CurrentWindow != null)
            {
                if (eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<BaseCopSelectionWindow>() != null)
                {
                    int siblingIndex = transform.GetSiblingIndex();
                    Transform parent = transform.parent;
                    // The sibling index and parent are taken before AddResource moves the card, so
                    // selection can move to the next item.
                    if (BaseCopSelectionWindow.CurrentWindow.AddResource(this))
                    {
                        LayoutUtils.SelectNextObjectInParentAfterRemoval(parent, siblingIndex);
                        SoundEffectManager.PlaySound(PutSound, true);
                    }
                }
            }
        }

        // Still at the root means no target took the card. It goes back to an accepting slot, else
        // its starting list, else StartingParent.
        if (transform.parent == transform.root)
        {
            ResourceSlot slot = StartingParent.GetComponent<ResourceSlot>();
            if (slot != null && slot.CanAccept(this))
            {
                slot.PutCard(this);
            }
            else
            {
                CardList cardsList = StartingParent.GetComponentInParent<CardList>();
                if (cardsList != null)
                    cardsList.PutBack(this, true);
                else
                    transform.SetParent(StartingParent, false);
            }
            this.OnAddedToList();
        }

        transform.localRotation = Quaternion.identity;
        // Restores the width captured in LateUpdate, undoing any scaling from the drag frames.
        RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, actualWidth);

        if (cardList != null)
            cardList.SortCards();

        SoundEffectManager.PlaySound(PutSound, true);
    }

    /// <summary>
    /// Windows are checked in a fixed priority: the cop selection window, then a fully open
    /// dispatch, then the final-day shift screen, then the employee info window.
    /// </summary>
    protected override void OnClick()
    {
        CardList cardsList = transform.GetComponentInParent<CardList>();
        if (BaseCopSelectionWindow.CurrentWindow != null)
        {
            if (cardsList != null)
            {
                // Here the card leaves its list before AddResource. The dispatch branch instead
                // removes it only after AddResource succeeds.
                cardsList.RemoveCard(this);
                int siblingIndex = transform.GetSiblingIndex();
                Transform parent = transform.parent;
                if (BaseCopSelectionWindow.CurrentWindow.AddResource(this))
                {
                    LayoutUtils.SelectNextObjectInParentAfterRemoval(parent, siblingIndex);
                    SoundEffectManager.PlaySound(PutSound, true);
                }
            }
            else
            {
                // A card outside any list goes back into the overlay list.
                OverlayCardList.Instance.PutBack(this, true);
            }
        }
        else if (DispatchWindow.CurrentDispatch != null && DispatchWindow.CurrentDispatch.CompletelyOpen)
        {
            if (CanBeDragged())
            {
                if (cardsList != null)
                {
                    int siblingIndex = transform.GetSiblingIndex();
                    Transform parent = transform.parent;
                    if (DispatchWindow.CurrentDispatch.AddResource(this))
                    {
                        cardsList.RemoveCard(this);
                        LayoutUtils.SelectNextObjectInParentAfterRemoval(parent, siblingIndex);
                        SoundEffectManager.PlaySound(PutSound, true);
                    }
                }
                else
                {
                    // A card outside any list is withdrawn from the dispatch.
                    DispatchWindow.CurrentDispatch.RemoveResource(this);
                }
            }
        }
        else if (BaseWindowSingleton<FinalDayTomorrowShiftScreen>.AnyIsOpen)
        {
            if (cardsList != null)
            {
                cardsList.RemoveCard(this);
                int siblingIndex = transform.GetSiblingIndex();
                Transform parent = transform.parent;
                if (BaseWindowSingleton<FinalDayTomorrowShiftScreen>.Instance.AddResource(this))
                {
                    LayoutUtils.SelectNextObjectInParentAfterRemoval(parent, siblingIndex);
                    SoundEffectManager.PlaySound(PutSound, true);
                }
            }
            else
            {
                BaseWindowSingleton<FinalDayTomorrowShiftScreen>.Instance.RemoveResource(this);
            }
        }
        else if (DispatchWindow.CurrentDispatch == null && this.Resource as Employee != null && !BaseWindowSingleton<EmployeeInfoWindow>.Instance.IsOpen && !InfoDisabled)
        {
            BaseWindowSingleton<EmployeeInfoWindow>.Instance.Show(Resource as Employee);
        }
    }

    void Reset()
    {
        Animator = GetComponent<Animator>();
        Button = GetComponent<Button>();
        Layout = GetComponent<LayoutElement>();
    }
}
