/*
 * An options window opened from the pause menu. Show opens it, starts the panel on its first page
 * and stores a callback. OnClose saves the settings, runs that callback once and then clears it.
 */
using System;
using UnityEngine;

public class OptionsInPauseMenu : BaseWindow
{
    [SerializeField]
    private OptionsPanel OptionsPanel;

    private Action callback;

    public override UIElementPriority Priority { get { return UIElementPriority.PauseMenu; } }

    public void Show(Action callback)
    {
        Open();
        Animator.SetBool("Right", true);
        StartCoroutine(OptionsPanel.ShowFirst());
        this.callback = callback;
    }

    public override void Close()
    {
        base.Close();
    }

    protected override void OnClose()
    {
        GameSettings.Current.Save();
        this.callback();
        this.callback = null;
    }
}
