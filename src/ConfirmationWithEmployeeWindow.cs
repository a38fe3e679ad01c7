/*
 * Yes/no dialog that also shows an EmployeeCard and an image loaded from the asset bundles, with
 * an optional price on the yes button. Show sets every field from its arguments before opening,
 * and OnYes or OnNo records the answer and closes the window. The callback gets the answer once
 * the close animation has ended.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationWithEmployeeWindow : BaseWindowSingleton<ConfirmationWithEmployeeWindow>
{
    [SerializeField] private Image Image;
    [SerializeField] private TextMeshProUGUI Title;
    [SerializeField] private TextMeshProUGUI Message;
    [SerializeField] private Button YesButton;
    [SerializeField] private TextMeshProUGUI YesText;
    [SerializeField] private TextMeshProUGUI NoText;
    [SerializeField] private EmployeeCard Card;

    private Action<bool> callback;
    private bool accepted;

    public void Show(string title, Employee cop, string message, AssetCategory imageCategory, string imagePath, int neededMoney, string customYesText, string customNoText, Action<bool> callback)
    {
        this.callback = callback;

        Card.Initialize(cop);

        Image.sprite = GameAssetBundleManager.Load<Sprite>(imageCategory, imagePath);
        Title.text = title;
        Message.text = message;

        // The button is enabled only when GameManager.State.Jack.Money covers neededMoney; with a
        // neededMoney of 0 it is enabled whenever Money is not negative.
        YesButton.interactable = GameManager.State.Jack.Money >= neededMoney;

        string yesText = TextDatabase.Localize("Yes", true);
        if (!string.IsNullOrEmpty(customYesText))
        {
            yesText = customYesText;
        }
        // With neededMoney 500 and Money 800 the text is the yes label plus the formatted 500 in
        // brackets; with Money 300 it is the DontHaveNeededMoney format with 500 as its argument,
        // and no custom yes text is shown.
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
        callback = null;
        if (a != null)
        {
            a(accepted);
        }
    }
}
