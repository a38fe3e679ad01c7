/*
 * A singleton window that announces money received, with a title, an optional sender, a message,
 * an image, the amount and an optional sound. ShowSalary fills it from localized salary texts.
 * Show keeps an optional callback that OnClose runs once when the window closes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MoneyRecievedWindow : BaseWindowSingleton<MoneyRecievedWindow>
{
    [SerializeField]
    private TextMeshProUGUI Title;
    [SerializeField]
    private GameObject SenderOverlayObject;
    [SerializeField]
    private TextMeshProUGUI Sender;
    [SerializeField]
    private TextMeshProUGUI Message;
    [SerializeField]
    private TextMeshProUGUI Money;
    [SerializeField]
    private Image Image;

    private Action callback;

    public void ShowSalary(int salary)
    {
        Show(
            TextDatabase.Localize("SalaryTitle"),
            TextDatabase.Localize("SalarySender"),
            TextDatabase.Localize("SalaryMessage"),
            AssetCategory.Messages,
            "LegalMoney",
            salary,
            "Salary");
    }

    public void Show(string title, string sender, string message, AssetCategory imageCategory, string imagePath, int money, string audio, Action callback = null)
    {
        this.callback = callback;
        Open();
        Title.text = title;

        // When the sender is null or empty, its whole overlay is hidden instead of showing an
        // empty label.
        if (!string.IsNullOrEmpty(sender))
        {
            SenderOverlayObject.SetActive(true);
            Sender.text = sender;
        }
        else
        {
            SenderOverlayObject.SetActive(false);
        }

        Message.text = message;
        Image.gameObject.SetActive(true);
        Image.sprite = GameAssetBundleManager.Load<Sprite>(imageCategory, imagePath);
        Money.text = GameUtilities.FormatMoney(money);

        if (!string.IsNullOrEmpty(audio))
        {
            SoundEffectManager.PlaySound(audio);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        // The field is cleared before the call, so a callback that opens this window again keeps
        // its new callback instead of having it wiped.
        var call = callback;
        callback = null;
        if (call != null)
        {
            call();
        }
    }
}
