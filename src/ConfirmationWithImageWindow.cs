/*
 * Yes/no dialog with a title, message, optional sender line and an image loaded from the asset
 * bundles, plus an optional price on the yes button. Show fills every field before opening, and
 * OnYes or OnNo records the answer and closes the window. The callback gets the answer after the
 * close animation has ended.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationWithImageWindow : BaseWindowSingleton<ConfirmationWithImageWindow>
{
    [SerializeField] private Image Image;
    [SerializeField] private TextMeshProUGUI Title;
    [SerializeField] private TextMeshProUGUI Message;
    [SerializeField] private TextMeshProUGUI Sender;
    [SerializeField] private Button YesButton;
    [SerializeField] private TextMeshProUGUI YesText;
    [SerializeField] private TextMeshProUGUI NoText;

    private Action<bool> callback;
    private bool accepted;

    public void Show(string title, string sender, string message, AssetCategory imageCategory, string imagePath, int neededMoney, string customYesText, string customNoText, Action<bool> callback, bool acceptable = true)
    {
        this.callback = callback;

        Image.sprite = GameAssetBundleManager.Load<Sprite>(imageCategory, imagePath);
        Title.text = title;
        Message.text = message;
        Sender.text = sender;
        // The sender's grandparent is hidden when sender is null or empty, so the layout expects
        // the text to sit two levels below its container.
        Sender.transform.parent.parent.gameObject.SetActive(!string.IsNullOrEmpty(sender));

        // acceptable affects only whether the button can be pressed, not its text: with acceptable
        // false and enough money it still shows the price but is disabled.
        YesButton.interactable = GameManager.State.Jack.Money >= neededMoney && acceptable;

        string yesText = TextDatabase.Localize("Yes", true);
        if (!string.IsNullOrEmpty(customYesText))
        {
            yesText = customYesText;
        }
        if (neededMoney > 0)
        {
            if (GameManager.State.Jack.Money >= neededMoney)
            {
                YesText.text = yesText + " (" + GameUtilities.FormatMoney(neededMoney) + ")";
            }
            else
            {
                YesText.text = string.Format(TextDatabase.Localize("DontHaveNeededMoney", true), neededMoney);
            }
        }
        else
        {
            YesText.text = yesText;
        }

        string noText = TextDatabase.Localize("No", true);
        if (!string.IsNullOrEmpty(customNoText))
        {
            noText = customNoText;
        }
        NoText.text = noText;

        Open();
    }

    public void OnYes()
    {
        accepted = true;
        Close();
    }

    public void OnNo()
    {
        accepted = false;
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        Action<bool> a = callback;
        // Cleared before the call, so a callback that shows the dialog again keeps its new
        // callback.
        callback = null;
        if (a != null)
        {
            a(accepted);
        }
    }
}
