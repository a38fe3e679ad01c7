/*
 * Shows a yes/no message and reports the answer through a one-shot callback when the window
 * closes; any close other than through OnYes reports false.
 */
using System;
using TMPro;
using UnityEngine;

public class ConfirmationWindowNonSingleton : BaseWindow
{
    [SerializeField]
    private TextMeshProUGUI Message;
    public override UIElementPriority Priority { get { return UIElementPriority.PauseMenu; } }

    private Action<bool> callback;
    private bool accepted;

    public void Show(string message, Action<bool> callback)
    {
        this.callback = callback;

        Message.text = message;
        accepted = false;

        Open();
    }

    public void OnYes()
    {
        accepted = true;
        Close();
    }

    protected override void OnClose()
    {
        var temp = callback;
        if (temp != null)
        {
            // Cleared before invoking, so the callback fires once and a Show made inside it keeps
            // its new callback.
            callback = null;
            temp(accepted);
        }
    }
}
