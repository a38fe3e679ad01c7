/*
 * Drives a UI window through open and close animations on its Animator and reports when each
 * animation has finished. Open and Close set the IsVisible bool, register or unregister the window
 * with WindowManager as a focus group, and start a coroutine that polls animator layer 0 until it
 * settles in the visible or hidden state. Only then are CompletelyOpen, OnOpen or OnClose, the
 * events and any stored close callback applied. Close is refused until the opening animation has
 * finished, and full-screen windows also tell WindowManager when they cover or uncover the screen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CanvasGroup))]
public class BaseWindow : PriorityFocusGroup
{
    static private string VisibleWindowStateName = "WindowVisible";
    static private string HiddenWindowStateName = "WindowHidden";

	/// <summary>
	/// Hashed once and shared by every window, so SetBool addresses the parameter by id rather than
	/// by name on each call.
	/// </summary>
	static int isVisibleHandle = Animator.StringToHash("IsVisible");

    public bool StopsTime => stopsTime;
    [SerializeField] private bool IsFullScreen = false;
    [SerializeField] private WindowsLayers layer;
    public WindowsLayers Layer => layer;

    [SerializeField] private GameObject WindowContent;
    [SerializeField] protected Animator Animator = null;
    [SerializeField] private CanvasGroup CanvasGroup = null;
    [SerializeField] private RectTransform rectTransform = null;
    public RectTransform RectTransform => rectTransform;
    [SerializeField] private bool InitiallyClosed = true;
    [SerializeField] private bool stopsTime = true;
    [SerializeField] private bool isCentered = true;

    /// <summary>
    /// Stays true through the whole closing animation, since the object is deactivated only when
    /// the hidden state is reached; it is also false while any parent is inactive.
    /// </summary>
    public bool IsOpen => gameObject.activeInHierarchy;
    public bool IsFullScreenWindow => IsFullScreen;

    /// <summary>
    /// A window that is still animating in or out never reports focus, whatever the focus group
    /// itself says.
    /// </summary>
    public override bool HasFocus => base.HasFocus && CompletelyOpen;
    public bool IsCentered => isCentered;

    public bool CompletelyOpen { get; private set; }
    public bool Closing { get; private set; }
    public bool CompletelyClosed { get; private set; }

    /// <summary>
    /// Runs once after the next close animation finishes and is then cleared; it is set by
    /// OpenWithCallback or Close(Action).
    /// </summary>
    private Action closeCallback;

    public event WindowEvent OnOpenEvent;
    public event WindowEvent OnCloseEvent;

    [ContextMenu("Open")]
    public virtual void Open()
    {
        // A call made while the window is still closing clears Closing here, so the window reads
        // as opening again.
        CompletelyOpen = false;
        CompletelyClosed = false;
        Closing = false;

        gameObject.SetActive(true);
        if (WindowContent != null)
        {
            WindowContent.SetActive(true);
        }

        if (transform.parent != null)
        {
            // Moving to the last sibling draws this window above the others under the same parent.
            transform.SetAsLastSibling();
        }

        if (EventSystem.current != null)
        {
            // Deselects whatever control was selected, so a control in another window does not
            // stay selected while this one opens.
            EventSystem.current.SetSelectedGameObject(null);
        }

        PlayOpenSound();
        Animator.SetBool(isVisibleHandle, true);
        InitializePriority(layer);
        WindowManager.OnFocusGroupOpened(this);
        // Must come after SetActive(true), because a coroutine cannot be started on an inactive
        // object.
        StartCoroutine(RaiseWindowOpenedEvent());
    }

    public void OpenWithCallback(Action callback)
    {
        // The callback fires after a later close animation ends, not when this opening finishes.
        closeCallback = callback;
        CompletelyOpen = false;

        Open();
    }

    public virtual void Close()
    {
        if (gameObject == null || !gameObject.activeSelf)
        {
            return;
        }

        // This also covers a window still in its opening animation or already closing, since both
        // have CompletelyOpen false; such calls only log.
        if (!CompletelyOpen)
        {
            Debug.LogWarning("Trying to close a window that hasn't been opened completely yet: " + name);
            return;
        }

        CompletelyOpen = false;
        Closing = true;

        PlayCloseSound();
        Animator.SetBool(isVisibleHandle, false);
        // The full-screen notice goes out as soon as closing starts, while the matching notice on
        // open waits for the open animation to end.
        TurnOtherCanvasesBackOn();
        WindowManager.OnFocusGroupClosed(this);
        StartCoroutine(RaiseWindowClosedEvent(false));
    }

    public void Close(Action callback)
    {
        // A window that is already closed runs the callback at once.
        if (gameObject == null || !gameObject.activeSelf)
        {
            callback();
            return;
        }

        // On this path the callback is neither stored nor run.
        if (!CompletelyOpen)
        {
            Debug.LogWarning("Trying to close a window that hasn't been opened completely yet: " + name);
            return;
        }

        // Stored before Close so that OnCloseAnimationEnded picks it up after the hidden state is
        // reached.
        closeCallback = callback;
        Close();
    }

    private IEnumerator RaiseWindowOpenedEvent()
    {
        bool isOpened = false;
        while (!isOpened)
        {
            // The state name is read only once no transition is running, because during a blend
            // the current state can still be the old one.
            if (!Animator.IsInTransition(0))
            {
                isOpened = Animator.GetCurrentAnimatorStateInfo(0).IsName(VisibleWindowStateName);
            }

            // The handler runs one frame after the state is first seen, and the loop ends on that
            // same pass.
            yield return 0;

            if (isOpened)
            {
                OnOpenAnimationEnded();
            }
        }
    }

    private IEnumerator RaiseWindowClosedEvent(bool isFromStartup)
    {
        bool isClosed = false;
        while (!isClosed)
        {
            if (!Animator.IsInTransition(0))
            {
                isClosed = Animator.GetCurrentAnimatorStateInfo(0).IsName(HiddenWindowStateName);
            }

            yield return 0;

            if (isClosed)
            {
                OnCloseAnimationEnded(isFromStartup);
            }
        }
    }

    private void OnOpenAnimationEnded()
    {
        CompletelyOpen = true;
        OnOpen();

        if (OnOpenEvent != null)
        {
            OnOpenEvent();
        }

        TurnOtherCanvasesOff();
    }

    private void OnCloseAnimationEnded(bool isFromStartup)
    {
        Closing = false;
        CompletelyClosed = true;
        gameObject.SetActive(false);
        // Leaves the window at unit scale and alpha 0 until the next Open drives the animation
        // again.
        transform.localScale = new Vector3(1, 1, 1);
        CanvasGroup.alpha = 0f;

        // The startup path from Awake skips OnClose and OnCloseEvent, so subclasses and listeners
        // hear only real closes.
        if (!isFromStartup)
        {
            OnClose();

            if (OnCloseEvent != null)
            {
                OnCloseEvent();
            }
        }

        // The field is cleared before the call, so a callback that reopens the window with
        // OpenWithCallback keeps its new callback.
        Action a = closeCallback;
        if (a != null)
        {
            closeCallback = null;
            a();
        }
    }

    void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, so the references
        // fill themselves in.
        FindNeededComponents();
    }

    protected virtual void Awake()
    {
        // InitiallyClosed windows go straight to the hidden end state without playing any
        // animation.
        if (InitiallyClosed)
        {
            OnCloseAnimationEnded(true);
        }
        else
        {
            // The object is deactivated and Open turns it back on with the opening animation, so
            // Close is still refused until that animation ends.
            gameObject.SetActive(false);
            Open();
        }
    }

    protected virtual void OnOpen() { }
    protected virtual void OnClose() { }
    protected virtual void Update() { }

    protected virtual void PlayOpenSound()
    {
        SoundEffectManager.PlaySound("UIWindowOpen", true, true);
    }

    protected virtual void PlayCloseSound()
    {
        SoundEffectManager.PlaySound("UIWindowClose", true, true);
    }

    private void TurnOtherCanvasesOff()
    {
        if (!IsFullScreen)
        {
            return;
        }

        WindowManager.OnFullScreenWindowOpened(this);
    }

    private void TurnOtherCanvasesBackOn()
    {
        if (!IsFullScreen)
        {
            return;
        }

        WindowManager.OnFullScreenWindowClosed(this);
    }

    [ContextMenu("Find Components")]
    public void FindNeededComponents()
    {
        // Fills only empty references, so ones set by hand in the inspector are kept.
        if (Animator == null)
        {
            Animator = GetComponent<Animator>();
        }

        if (CanvasGroup == null)
        {
            CanvasGroup = GetComponent<CanvasGroup>();
        }

        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
    }
}
