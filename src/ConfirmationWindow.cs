/*
 * Yes/no dialog on the shared window base: Show fills the texts and opens the window, and the
 * callback receives true only when OnYes started the close, while any other close reports false.
 */
using System;
using TMPro;
using UnityEngine;

public class ConfirmationWindow : BaseWindowSingleton<ConfirmationWindow>
{
    [SerializeField] private TextMeshProUGUI Title;
    [SerializeField] private TextMeshProUGUI Message;

    private Action<bool> callback;
    private bool accepted;

    public void Show(string title, string message, Action<bool> callback)
    {
        this.callback = callback;
        Title.text = title;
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
        // Runs from the base class once the close animation has ended.
        Action<bool> a = callback;
        if (a != null)
        {
            callback = null;
            a(accepted);
        }
    }
}
