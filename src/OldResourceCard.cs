/*
 * Defines a resource card that can be dragged or clicked between OldMapCardList and the dispatch
 * window's slots. Clicking a listed card while the window is fully open adds it to a matching
 * slot, and clicking a slotted card sends it back to the list. Dragging lifts the card to the root
 * transform. On release it goes to a list under the pointer, back to its starting slot if the
 * types match, or back to its starting list or parent. Each frame it shows route progress from
 * TravelTime and a siren when Sent, and LateUpdate animates its layout width as it grows in and is
 * selected.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OldResourceCard : ListUIItem, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private OldResourceTypes slotType;

    [SerializeField]
    private Image TimerOvelay;

    [SerializeField]
    private Image TimerOvelay2;

    [SerializeField]
    private Animator Animator;

    [SerializeField]
    private LayoutElement Layout;

    [SerializeField]
    private CanvasGroup CanvasGroup;

    [SerializeField]
    private RectTransform RectTransform;

    [SerializeField]
    private Transform Root;

    [SerializeField]
    private RectTransform RootRectTransform;

    [SerializeField]
    private AudioClip EnterSound;

    [SerializeField]
    private AudioClip ExitSound;

    [SerializeField]
    private AudioClip PickSound;

    [SerializeField]
    private AudioClip PutSound;

    [SerializeField]
    private SirenAnimation Siren;

    /// <summary>
    /// Kept only until the exit animation ends. OnExitAnimationEnded clears it before invoking it,
    /// so a callback that starts another Exit keeps its new callback.
    /// </summary>
    Action exitCallback;

    float selectionFactor;
    float actualWidth;
    /// <summary>
    /// size grows from 0 toward targetSize after OnAddedToList, and selectionFactor adds extra
    /// scale while the card is selected.
    /// </summary>
    float size = 1;
    float targetSize = 1;

    static int exitHash = Animator.StringToHash("Exit");
    static int enterHash = Animator.StringToHash("Enter");

    public const float cardWidth = 120;
    public const float cardHeight = 180;
    public const float cardSpacing = 10;
    /// <summary>
    /// The largest scale; LateUpdate clamps size plus selectionFactor to it.
    /// </summary>
    public const float maxSize = 1.0833334f;

    public OldResourceTypes ResourceType
    {
        get
        {
            return slotType;
        }
    }


    public Transform StartingParent
    {
        get;
        private set;
    }

    public int SortOrder
    {
        get;
        private set;
    }

    public bool IsOnCardSlot
    {
        get;
        set;
    }

    public bool Sent
    {
        get;
        set;
    }

    public float TravelTime
    {
        get;
        set;
    }

    public void PutBackToList(bool withAnimation = true)
    {
        // OnAddedToList runs here and again inside PutBack; the second run changes nothing more.
        OnAddedToList();
        OldMapCardList.Instance.PutBack(this, withAnimation);
        SoundEffectManager.PlaySound(PutSound, true, true);
    }

    public void OnEnterAnimationEnded()
    {
        // With the animator off, LateUpdate sets the width from cardWidth again, and the root's
        // scale, rotation and offset are restored.
        Animator.enabled = false;
        ResetCardPosition();
    }

    public void OnExitAnimationEnded()
    {
        Animator.enabled = false;
        var callback = exitCallback;
        exitCallback = null;
        if (callback != null)
            callback();
    }

    public void Exit(Action callback)
    {
        exitCallback = callback;

        Animator.enabled = true;
        Animator.SetTrigger(exitHash);
        SoundEffectManager.PlaySound(ExitSound, true, true);
    }

    public void OnAddedToList()
    {
        size = 0;
        IsOnCardSlot = false;
    }

    public void Enter()
    {
        Animator.enabled = true;
        Animator.SetTrigger(enterHash);
        SoundEffectManager.PlaySound(EnterSound, true, true);
    }

    public void PlayEnterSound()
    {
        SoundEffectManager.PlaySound(EnterSound, true, true);
    }

    protected override void Awake()
    {
        base.Awake();
        // The starting sibling index becomes a fixed SortOrder, which OldMapCardList sorts by to
        // restore this order.
        SortOrder = transform.GetSiblingIndex();
    }

    void Update()
    {
        if (!GameManager.GameInitialized)
            return;

        // Polls the mouse button so a drag whose release event was missed still ends.
        DropIfNotHolding();

        TimerOvelay.fillAmount = TravelTime;

        Siren.IsVisible = Sent;

        if (TimerOvelay2 != null)
        {
            var color = TimerOvelay2.color;
            if (TravelTime > 0)
            {
                // The overlay fades in at 2 alpha per second while TravelTime is above 0 and fades
                // out otherwise, capped at 0.5; starting from 0 it reaches the cap in 0.25 s.
                color.a += Time.deltaTime * 2f;
            }
            else
            {
                color.a -= Time.deltaTime * 2f;
            }
            color.a = Mathf.Clamp(color.a, 0f, 0.5f);
            TimerOvelay2.color = color;
            TimerOvelay2.enabled = color.a > 0;
        }
    }

    void LateUpdate()
    {
        if (!GameManager.GameInitialized)
            return;

        // Example: with a rate of cardSpacing (10) at 60 fps, each frame closes about 17% of the
        // gap between size and targetSize.
        size = Mathf.Lerp(size, targetSize, Time.deltaTime * cardSpacing);

        if (IsSelected)
        {
            // While selected, selectionFactor moves toward maxSize minus size so their sum heads
            // for maxSize; for example, size 1 gives a target of about 0.083.
            selectionFactor = Mathf.Lerp(selectionFactor, maxSize - size, Time.deltaTime * cardSpacing);
        }
        else
        {
            selectionFactor = Mathf.Lerp(selectionFactor, 0, Time.deltaTime * cardSpacing);
        }

        selectionFactor = Mathf.Clamp(selectionFactor, 0, maxSize);

        float actualSize = Mathf.Clamp(size + selectionFactor, 0, maxSize);

        // The width before this frame's change, which OnEndDrag uses to restore the card's rect.
        actualWidth = Layout.minWidth;

        if (Animator.enabled)
        {
            Layout.minWidth *= actualSize;
        }
        else
        {
            // Example: not animating, selected, with size 1, actualSize tends to 1.0833334 and the
            // width to 120 × that, or 130.
            Layout.minWidth = cardWidth * actualSize;
        }
    }

    void ResetCardPosition()
    {
        Root.localScale = Vector3.one;
        Root.localRotation = Quaternion.identity;
        // The offset is half of cardWidth and minus half of cardHeight.
        RootRectTransform.anchoredPosition = new Vector2(60, -90);
    }

    static Quaternion draggingRotation = Quaternion.Euler(0, 0, -7);

    bool dragging;

    Camera canvasCamera;

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // Middle and right button drags are ignored in all three drag handlers.
        if (eventData.button == PointerEventData.InputButton.Middle ||
            eventData.button == PointerEventData.InputButton.Right)
            return;

        canvasCamera = eventData.enterEventCamera;

        // Without a camera the drag never starts, and OnDrag and OnEndDrag then do nothing because
        // dragging stays false.
        if (canvasCamera == null)
            return;

        dragging = true;
        StartingParent = transform.parent;

        // StartingParent records where the card came from before it is moved under the root.
        transform.SetParent(transform.root, false);

        // Raycasts pass through the dragged card, so the drop target under the pointer can be
        // found.
        CanvasGroup.blocksRaycasts = false;
        SoundEffectManager.PlaySound(PickSound, true, true);
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Middle ||
            eventData.button == PointerEventData.InputButton.Right)
            return;

        if (!dragging || canvasCamera == null)
            return;

        // Follows Input.mousePosition instead of eventData.position, flattened to z 0 and tilted
        // by draggingRotation.
        Vector3 pos = canvasCamera.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0;
        transform.position = pos;
        transform.rotation = draggingRotation;
    }

    void DropIfNotHolding()
    {
        if (!dragging)
            return;

        if (!Input.GetMouseButton(0))
        {
            // A new PointerEventData has no raycast hit and a left button, so this drop always
            // takes the StartingParent branch of OnEndDrag.
            var eventData = new PointerEventData(EventSystem.current);
            eventData.position = Input.mousePosition;
            ((IEndDragHandler)this).OnEndDrag(eventData);
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Middle ||
            eventData.button == PointerEventData.InputButton.Right)
            return;

        if (!dragging)
            return;

        dragging = false;
        CanvasGroup.blocksRaycasts = true;

        // A drop onto anything inside a card list puts the card there without animation, which
        // moves it off the root.
        if (eventData.pointerCurrentRaycast.gameObject != null)
        {
            var cardList = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<OldMapCardList>();
            if (cardList != null)
            {
                cardList.PutBack(this, false);
            }

        }
        // If the card is still under the root, nothing has taken it.
        if (transform.parent == transform.root)
        {
            // Before PutCard, which marks the card as on its slot again.
            OnAddedToList();
            var slot = StartingParent.GetComponent<OldResourceSlot>();
            // The card goes back to its own slot only if the slot's type matches. Otherwise it
            // returns with animation to the list it came from, or else to its plain starting
            // parent.
            if (slot != null && slot.ResourceType == ResourceType)
            {
                slot.PutCard(this);
            }
            else
            {
                var cardList = StartingParent.GetComponentInParent<OldMapCardList>();
                if (cardList != null)
                {
                    cardList.PutBack(this, true);
                }
                else
                {
                    transform.SetParent(StartingParent, false);
                }
            }
        }

        transform.localRotation = Quaternion.identity;
        // Sets the rect width to the value LateUpdate last recorded.
        RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, actualWidth);
        SoundEffectManager.PlaySound(PutSound, true, true);

    }

    protected override void OnClick()
    {
        if (IsOnCardSlot)
        {
            // Clicking a slotted card sends it back to the list with animation.
            OldMapCardList.Instance.PutBack(this, true);
        }
        else
        {
            if (OldDispatchWindow.Instance.CompletelyOpen)
            {
                var currentParent = transform.parent;
                // Captured before AddResource, so the next item can be selected from where the
                // card was.
                int siblingIndex = transform.GetSiblingIndex();

                if (OldDispatchWindow.Instance.AddResource(this))
                {
                    LayoutUtils.SelectNextObjectInParentAfterRemoval(currentParent, siblingIndex);
                    SoundEffectManager.PlaySound(PutSound, true, true);
                }
            }
        }
    }

    void Reset()
    {
        // Unity runs Reset when the component is added or reset in the editor. It expects the
        // visual root to be the first child.
        Animator = GetComponent<Animator>();
        Layout = GetComponent<LayoutElement>();
        CanvasGroup = GetComponent<CanvasGroup>();
        RectTransform = GetComponent<RectTransform>();
        Root = transform.GetChild(0);
        RootRectTransform = transform.GetChild(0).GetComponent<RectTransform>();
    }
}
