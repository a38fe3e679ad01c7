/*
 * Announces a gang's elimination with its name and logo, and runs the supplied callback when the
 * window closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GangEliminatedWindow : BaseWindowSingleton<GangEliminatedWindow>
{
    [SerializeField]
    TextMeshProUGUI Title;

    [SerializeField]
    Image GangLogo;

    System.Action callback;

    public void Show(Gang gang, System.Action callback)
    {
        this.callback = callback;

        Open();

        Title.text = gang.Name;
        GangLogo.sprite = gang.Logo;
    }

    protected override void OnClose()
    {
        // The field is cleared before the call, so the callback runs at most once per Show, and a
        // null callback is skipped.
        var tmpCallback = callback;
        if (tmpCallback != null)
        {
            callback = null;
            tmpCallback();
        }
    }
}
