/*
 * A singleton options window. Opening it clears any close request, starts the options panel on its
 * first page and turns camera blur off. ShouldBeClosed only flags a close, which Update performs
 * once the window is completely open and active. Closing saves the settings and turns blur back
 * on.
 */
using UnityEngine;

public class OptionsMenu : BaseWindowSingleton<OptionsMenu>
{
    [SerializeField]
    private OptionsPanel OptionsPanel;

    private bool shouldBeClosed;

    public override void Open()
    {
        shouldBeClosed = false;
        base.Open();
        StartCoroutine(OptionsPanel.ShowFirst());
        CameraBlurController.IsBlurEnabled = false;
    }

    protected override void Update()
    {
        base.Update();

        if (!CompletelyOpen || !gameObject.activeSelf)
        {
            return;
        }

        if (shouldBeClosed)
        {
            shouldBeClosed = false;
            Close();
        }
    }

    public void ShouldBeClosed()
    {
        shouldBeClosed = true;
    }

    protected override void OnClose()
    {
        GameSettings.Current.Save();
        CameraBlurController.IsBlurEnabled = true;
    }
}
