/*
 * Runs a singleton window with a title, subtitle and message. Show fills in the texts, stores the
 * callback and opens the window. When the window closes, the stored callback runs once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SimpleMessageWindow : BaseWindowSingleton<SimpleMessageWindow>
{
    [SerializeField]
    private TMPro.TextMeshProUGUI Title;
    [SerializeField]
    private TMPro.TextMeshProUGUI Subtitle;
    [SerializeField]
    private TMPro.TextMeshProUGUI Message;

    private Action callback;

    public void Show(string title, string subtitle, string message, Action callback)
    {
        this.callback = callback;
        this.Title.text = title;
        this.Subtitle.text = subtitle;
        this.Message.text = message;
        Open();
    }

    protected override void OnClose()
    {
        // The field is cleared before the call, so a callback that shows the window again keeps
        // its new callback, and a second close does not rerun the old one.
        var step = this.callback;
        if (callback != null)
        {
            this.callback = null;
            step();
        }
    }
}
