/*
 * Represents one photo card on the investigation board. It can be set up as an investigation's
 * fixed first or last frame, or as a suspect's frame chosen by id. It plays enter and fall
 * animations and zooms through InvestigationFrameZoom. A movable frame can be dragged with the
 * mouse. Beginning a drag detaches it from its slot and makes it transparent to raycasts, so the
 * slot beneath receives the drop. Ending a drag with no slot taking it returns the frame to the
 * slot it came from. Highlight and Dehighlight pass pointer enter and exit to the frame's Button,
 * so the cursor gets the button's hover visuals.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvestigationFrame : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private Button Button;
    [SerializeField]
    private CanvasGroup CanvasGroup;
    [SerializeField]
    private AudioSource AudioSource;
    [SerializeField]
    private Image Image;
    [SerializeField]
    private GameObject Tape1;
    [SerializeField]
    private GameObject Tape2;
    [SerializeField]
    private InvestigationFrameZoom ZoomAnimator;
    [SerializeField]
    private AudioClip EnterSound;
    [SerializeField]
    private AudioClip PickSound;
    [SerializeField]
    private AudioClip PutSound;
    [SerializeField]
    private TextMeshProUGUI DescriptionText;

    private static int FallAnimationVariable = Animator.StringToHash("Fall");
    private static int EnterAnimationVariable = Animator.StringToHash("Enter");
    private static int EnterFastAnimationVariable = Animator.StringToHash("EnterFast");
    private static int IsDraggingAnimationVariable = Animator.StringToHash("IsDragging");

    /// <summary>
    /// These flags choose where Description reads from; when neither is set the text comes from the
    /// suspect by FrameId.
    /// </summary>
    private bool firstFrame;
    [NonSerialized]
    private Investigation investigation;
    private bool lastFrame;
    [NonSerialized]
    private SuspectInvestigation suspect;

    private PointerEventData pointerData;
    private bool dragging;

    public InvestigationFrameSlot Slot { get; set; }

    public int FrameId { get; private set; }

    public string Description
    {
        get
        {
            if (firstFrame)
            {
                return investigation.FirstFrameDescription;
            }
            else if (lastFrame)
            {
                return investigation.LastFrameDescription;
            }
            else
            {
                return suspect.GetFrameDescription(FrameId);
            }
        }
    }

    public bool CanBeMoved { get; private set; }

    public bool IsZooming => ZoomAnimator.IsZooming;

    public void InitializeFirstFrame(Investigation investigation, CanvasGroup closeButton)
    {
        this.investigation = investigation;
        Image.sprite = investigation.FirstFrameImage;
        // A negative mip bias makes sampling favour higher-resolution mip levels; it is set on the
        // sprite's texture itself.
        Image.sprite.texture.mipMapBias = -0.5f;
        // Fixed frames cannot be dragged but keep an interactable button so they can still be
        // hovered and zoomed.
        CanBeMoved = false;
        firstFrame = true;
        lastFrame = false;
        Button.interactable = true;
        Tape1.SetActive(true);
        Tape2.SetActive(true);
        ZoomAnimator.Initialize(closeButton);

        Animator.SetTrigger(EnterFastAnimationVariable);
    }

    public void Enter()
    {
        Animator.SetTrigger(EnterAnimationVariable);
        SoundUtility.Play(EnterSound, AudioSource);
    }

    public void EnterFast()
    {
        Animator.SetTrigger(EnterFastAnimationVariable);
    }

    public void InitializeLastFrame(Investigation investigation, CanvasGroup closeButton)
    {
        this.investigation = investigation;
        Image.sprite = investigation.LastFrameImage;
        CanBeMoved = false;
        firstFrame = false;
        lastFrame = true;
        Button.interactable = true;
        Tape1.SetActive(true);
        Tape2.SetActive(true);
        ZoomAnimator.Initialize(closeButton);

        Animator.SetTrigger(EnterFastAnimationVariable);
    }

    /// <summary>
    /// For suspect frames, canMove sets both drag permission and button interactability, and the
    /// tapes are hidden. No enter animation is triggered here; callers trigger Enter separately.
    /// </summary>
    public void InitializeFrame(SuspectInvestigation suspect, int frameId, CanvasGroup closeButton, bool canMove = true)
    {
        this.suspect = suspect;
        FrameId = frameId;
        Image.sprite = suspect.GetFrameImage(frameId);
        CanBeMoved = canMove;
        Button.interactable = canMove;
        Tape1.SetActive(false);
        Tape2.SetActive(false);
        ZoomAnimator.Initialize(closeButton);
    }

    public void Highlight()
    {
        // Pointer data is created on first use and then reused by both hover calls.
        if (pointerData == null)
        {
            pointerData = new PointerEventData(EventSystem.current);
        }

        Button.OnPointerEnter(pointerData);
    }

    public void Dehighlight()
    {
        if (pointerData == null)
        {
            pointerData = new PointerEventData(EventSystem.current);
        }

        Button.OnPointerExit(pointerData);
    }

    public void ZoomIn()
    {
        // Zooming is refused while dragging; the description text is copied in before the zoom
        // starts.
        if (dragging)
        {
            return;
        }

        DescriptionText.text = Description;
        ZoomAnimator.ZoomIn();
    }

    public void Fall()
    {
        Animator.SetTrigger(FallAnimationVariable);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; it fills references
    /// from the same GameObject.
    /// </summary>
    private void Reset()
    {
        Animator = GetComponent<Animator>();
        Button = GetComponent<Button>();
        CanvasGroup = GetComponent<CanvasGroup>();
        AudioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Checked every frame so a drag ends as soon as the left mouse button is up, without waiting
    /// for the EventSystem's end-drag event.
    /// </summary>
    private void Update()
    {
        DropIfNotHolding();
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if (!CanBeMoved)
        {
            return;
        }

        // ClearSlot reparents the frame to the root, and turning off blocksRaycasts lets the
        // raycast reach the slot underneath so that slot gets OnDrop. Slot must already be set,
        // which PutFrameOnThisSlot does.
        dragging = true;
        Slot.ClearSlot();
        CanvasGroup.blocksRaycasts = false;

        Animator.SetBool(IsDraggingAnimationVariable, true);
        SoundUtility.Play(PickSound, AudioSource);
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (!dragging || eventData.enterEventCamera == null)
        {
            return;
        }

        // The frame follows the raw mouse position through the camera that entered the event, with
        // z set to 0.
        var point = eventData.enterEventCamera.ScreenToWorldPoint(Input.mousePosition);
        point.z = 0f;
        transform.position = point;
    }

    private void DropIfNotHolding()
    {
        if (!dragging)
        {
            return;
        }

        if (!Input.GetMouseButton(0))
        {
            // Builds pointer data from the mouse position to run its own end-drag; the dragging
            // flag makes any later end-drag call do nothing.
            var pointerData = new PointerEventData(EventSystem.current);
            pointerData.position = Input.mousePosition;
            (this as IEndDragHandler).OnEndDrag(pointerData);
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }

        dragging = false;
        CanvasGroup.blocksRaycasts = true;

        // A slot that accepts a drop reparents the frame to itself, so a frame still under the
        // root was dropped nowhere. ClearSlot left Slot pointing at the origin, so the frame goes
        // back there.
        if (transform.parent == transform.root)
        {
            Slot.PutFrameOnThisSlot(this);
        }

        Animator.SetBool(IsDraggingAnimationVariable, false);
        SoundUtility.Play(PutSound, AudioSource);
    }
}
