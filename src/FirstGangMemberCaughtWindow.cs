/*
 * Shows a popup for a gang's first arrested member, filling the logo, portrait, first and last
 * name from gang.Members[0] and a localized message with the member and gang names in bold. When
 * the window closes, it reports through the supplied callback whether the player accepted or
 * refused.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FirstGangMemberCaughtWindow : BaseWindowSingleton<FirstGangMemberCaughtWindow>
{
    [SerializeField]
    Image GangLogo;
    [SerializeField]
    Image Portrait;
    [SerializeField]
    TextMeshProUGUI Name;
    [SerializeField]
    TextMeshProUGUI Surname;
    [SerializeField]
    TextMeshProUGUI Message;

    bool accepted;

    Action<bool> finishCallback;

    public void Show(Gang gang, Action<bool> finishCallback)
    {
        Open();
        this.finishCallback = finishCallback;

        // Reset on every Show, so a close that does not go through Accept reports false.
        accepted = false;

        GangLogo.sprite = gang.Logo;

        // Index 0 is read without a check, so the gang must have at least one member.
        var firstGangMember = gang.Members[0];
        Portrait.sprite = firstGangMember.Portrait;
        Name.text = firstGangMember.FirstName;
        Surname.text = firstGangMember.LastName;

        string boldText(string text) => "<b>" + text + "</b>";

        Message.text = string.Format(TextDatabase.Localize("GangMemberFirstArrestMessage"), boldText(firstGangMember.Name), boldText(gang.Name));
    }

    public void Accept()
    {
        accepted = true;
        Close();
    }

    public void Refuse()
    {
        accepted = false;
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();

        // The callback is cleared before it is invoked, so a later close finds it null rather than
        // reporting again. It is invoked with no null check, so Show must have received a non-null
        // callback before the window closes.
        var call = finishCallback;
        finishCallback = null;
        call(accepted);
    }
}
