/*
 * Offers a food-related deal only while the player's food delivery is available, with no offer
 * otherwise. The confirm action gives every available cop +1 happiness. Accepting at step 1
 * switches food delivery off, which keeps this offer from appearing again, and ends the mission.
 * Refusing at step 1 only ends it.
 */
using System;

/// <summary>
/// Starts 10AM, new day
/// Depends on: None.
/// Depends for: None.
/// </summary>
public class InYourFaceMission26 : InYourFaceBase
{
    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (!GameManager.State.Jack.IsFoodDeliveryAvailable)
        {
            return;
        }
        if (Choices.Count == 0)
        {
            Sender = TextDatabase.Localize($"{Id}_MESSENGER");
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            ShowConfirmationWindow(1, () =>
            {
                GetAllAvailableCops().ForEach(cop => cop.Stats.ChangeHappiness(1));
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
                GameManager.State.Jack.IsFoodDeliveryAvailable = false;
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
