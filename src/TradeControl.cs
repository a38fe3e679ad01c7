/*
 * Drives a trade card's action controls through an Animator and claims exclusive focus while they
 * are shown. ShowControls opens the focus group and makes the controls visible only if focus was
 * granted. HideControls hides them at once and closes the focus group 0.25 seconds later. Update
 * hides them when focus is lost, when Cancel is pressed, or 0.2 seconds after a mouse click made
 * once they have been visible for more than 0.5 seconds.
 */
using UnityEngine;
using UnityEngine.Events;

public class TradeControl : PriorityFocusGroup {
    [SerializeField]
    private Animator Animator;

    private static int ControlsVisibleHash = Animator.StringToHash("ControlsVisible");

    private static int SelectLeftHash = Animator.StringToHash("SelectLeft");

    private static int SelectRightHash = Animator.StringToHash("SelectRight");

    private bool controlsVisible;

    private float visibleTime;

    /// <summary>
    /// Starts at 1 so the first ShowControls call is not held back by the 0.5 second guard against
    /// showing again.
    /// </summary>
    private float hiddenTime = 1f;

    /// <summary>
    /// A negative value means no click is being timed.
    /// </summary>
    private float timeSinceClicked = -1f;

    public override UIElementPriority Priority => UIElementPriority.ExclusiveFocusHolder;

    public float BlendSize {
        get {
            return Animator.GetFloat("BlendSize");
        }
        set {
            Animator.SetFloat("BlendSize", value);
        }
    }

    public bool ControlsVisible {
        get {
            return controlsVisible;
        }
        private set {
            if (controlsVisible != value) {
                controlsVisible = value;
                Animator.SetBool(ControlsVisibleHash, value);
            }
        }
    }

    public void ShowControls() {
        // Ignores any request that comes within 0.5 seconds of the last hide.
        if (!ControlsVisible && !(hiddenTime < 0.5f)) {
            WindowManager.OnFocusGroupOpened(this);
            if (HasFocus) {
                ControlsVisible = true;
            }
            timeSinceClicked = -1f;
            visibleTime = 0f;
        }
    }

    public void HideControls() {
        if (ControlsVisible) {
            ControlsVisible = false;
            CoroutineScheduler.Invoke(delegate {
                WindowManager.OnFocusGroupClosed(this);
            }, 0.25f);
            timeSinceClicked = -1f;
            hiddenTime = 0f;
        }
    }

    public void SelectLeft() {
        if (ControlsVisible) {
            HideControls();
            Animator.SetTrigger(SelectLeftHash);
        }
    }

    public void SelectRight() {
        if (ControlsVisible) {
            HideControls();
            Animator.SetTrigger(SelectRightHash);
        }
    }

    private void Reset() {
        Animator = GetComponent<Animator>();
    }

    private void Update() {
        if (ControlsVisible) {
            visibleTime += Time.deltaTime;
            if (!HasFocus) {
                HideControls();
                return;
            }
            if (InputManager.GetButtonDown(InputActions.Cancel)) {
                HideControls();
            }
            if (visibleTime > 0.5f && timeSinceClicked < 0f && Input.GetMouseButtonDown(0)) {
                timeSinceClicked = 0f;
            }
            if (timeSinceClicked >= 0f) {
                timeSinceClicked += Time.deltaTime;
                if (timeSinceClicked > 0.2f && ControlsVisible) {
                    HideControls();
                }
            }
        } else {
            hiddenTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Closes the focus group at once, instead of waiting for the delayed close that HideControls
    /// schedules; HideControls also acts only when the controls are visible.
    /// </summary>
    private void OnDisable() {
        HideControls();
        WindowManager.OnFocusGroupClosed(this);
    }
}
