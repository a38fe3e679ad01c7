/*
 * A map list entry that shows a titled message and runs its callbacks when clicked or when an
 * external condition says it should go. Initialize must be called first to fill the texts and
 * store the three callbacks. Update polls the removal condition each frame, and OnClick runs the
 * click handlers. Either path ends in Exit, which plays the exit animation and destroys the object
 * a second later.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MessageListItem : MapListItem
{
    [SerializeField]
    private TextMeshProUGUI TitleText;
    [SerializeField]
    private TextMeshProUGUI MessageText;

    private static int NotifyParameter = Animator.StringToHash("Notify");
    private static int ExitParameter = Animator.StringToHash("Exit");

    public string Title { get; private set; }
    public string Message { get; private set; }

    public event MessageItemDelegate OnClicked;
    
    private Action clickCallback;
    private Func<bool> shouldBeRemovedCallback;
    private Action onRemove;
    /// <summary>
    /// Set once by Exit. It stops Update and OnClick from firing the callbacks or the exit
    /// animation again during the one-second destroy delay.
    /// </summary>
    private bool exited = false;

    public void Initialize(string title, string message, Action clickCallback, Func<bool> shouldBeRemovedCallback, Action onRemove)
    {
        Title = title;
        Message = message;
        TitleText.text = title;
        MessageText.text = message;

        this.clickCallback = clickCallback;
        this.shouldBeRemovedCallback = shouldBeRemovedCallback;
        this.onRemove = onRemove;
    }

    public void PlayNotify()
    {
        Animator.SetTrigger(NotifyParameter);
    }

    private void Update()
    {
        if (exited) return;

        if (shouldBeRemovedCallback != null && shouldBeRemovedCallback())
        {
            Exit();
        }
    }

    protected override void OnClick()
    {
        if (exited) return;

        if (clickCallback != null)
        {
            clickCallback();
        }
        // Cleared after the call so the click action runs at most once for this item.
        clickCallback = null;

        if (OnClicked != null)
        {
            OnClicked();
        }

        if (onRemove != null)
        {
            onRemove();
        }

        Exit();
    }

    private void Exit()
    {
        exited = true;
        Animator.SetBool(ExitParameter, true);
        // The one-second delay gives the exit animation time to play before the object disappears.
        Destroy(gameObject, 1f);
    }

    protected override void Awake()
    {
        base.Awake();
    }
}
