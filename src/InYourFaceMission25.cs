/*
 * Offers money in return for the crew using bad tires. The confirm action shows a money-received
 * window for the first choice's MoneyYes and then reports true through callback. Accepting at step
 * 1 sets IsUsingBadTires on the employee collection and ends the mission, and refusing at step 1
 * just ends it.
 */
using System;

/// <summary>
/// Start: immediate
/// Accept: immediate money
/// </summary>
public class InYourFaceMission25 : InYourFaceBase
{
    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count == 0)
        {
            Sender = TextDatabase.Localize($"{Id}_MESSENGER");
            Message = string.Format(TextDatabase.Localize($"{Id}_TEXT1"));
            ShowConfirmationWindow(1, () =>
            {
                // The amount comes from the mission data's first choice, and the window displays
                // it as illegal money.
                var amount = Data.Choices[0].MoneyYes;
                Message = string.Format(TextDatabase.Localize("MoneyRecievedMessage"), GameUtilities.FormatMoney(amount));
                BaseWindowSingleton<MoneyRecievedWindow>.Instance.Show(Title, Sender, Message, AssetCategory.Messages, "IllegalMoney", amount, "Illegal Money");
                callback(true);
            });
        }
    }

    public override void Accept()
    {
        base.Accept();
        switch (Choices.Count)
        {
            case 1:
                GameManager.State.Employees.IsUsingBadTires = true;
                IsDone = true;
                break;
        }
    }

    public override void Refuse()
    {
        base.Refuse();
        switch (Choices.Count)
        {
            case 1:
                IsDone = true;
                break;
        }
    }
}
