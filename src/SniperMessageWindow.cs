/*
 * A singleton window that shows a sniper message with an energy bar coloured and filled from the
 * sniper's energy. It can optionally play a zoom animation. An optional callback runs once when
 * the window closes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SniperMessageWindow : BaseWindowSingleton<SniperMessageWindow>
{
    private static int ZoomHash = Animator.StringToHash("Zoom");

    [SerializeField]
    private TextMeshProUGUI Message;
    [SerializeField]
    private Image EnergyBar;

    private Action closeCallback;

    public void Show(Sniper sniper, string message, bool zoomAnimation = false, Action callback = null)
    {
        Message.text = message;
        // The colour index is Energy - 1, so Energy 3 picks the third colour. Energy must be at
        // least 1 and within the colour array.
        EnergyBar.color = EmployeeDatabase.Instance.SniperEnergyColors[sniper.Energy - 1];
        // The float cast avoids integer division. For example, 3 out of 5 gives 0.6 rather than 0.
        float handBrokenness = (float)sniper.Energy / sniper.MaxEnergy;
        EnergyBar.fillAmount = sniper.GetEnergyFillAmount(handBrokenness);
        closeCallback = callback;

        Open();
        Animator.SetBool(ZoomHash, zoomAnimation);
    }
    
    protected override void OnClose()
    {
        base.OnClose();
        var call = closeCallback;
        closeCallback = null;
        if (call != null)
        {
            call();
        }
    }
}
