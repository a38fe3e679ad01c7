using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Starts on day 15
/// Give up hobbies, receive up to $500 - today and after 2h after end of day.
/// Depends on: None.
/// Depends for: None.
/// </summary>
public class InYourFaceMission28 : InYourFaceBase
{
    /// <summary>
    /// These are the five loot ids the player gives up. HasLoot requires all of them and RemoveLoot
    /// takes each one away.
    /// </summary>
    private List<string> lootIds;

    public int MoneyToReceive { get; set; }

    public InYourFaceMission28()
    {
        lootIds = new List<string>
        {
            // 5 loots for hobbies
            "LOOT_HOMETV",
            "LOOT_VCR",
            "LOOT_VHSMOVIE",
            "LOOT_VHSBLANK",
            "LOOT_GENERATOR",
        };
    }

    /// <summary>
    /// Runs a multi-day deal through its choice count. The first map update asks and accepts
    /// straight away. On day 15 a second window is scheduled, and on day 17 a third is scheduled
    /// near the end of the day, which removes the five hobby loots. After day 17 a morning window
    /// pays MoneyToReceive. That amount is rolled again each time a day concludes, so the sum shown
    /// and paid is the latest roll.
    /// </summary>
    public override void OnMapUpdate(Action<bool> callback = null)
    {
        // ask: give up 5 hobbies to receive money today and later
        if (Choices.Count == 0)
        {
            Sender = TextDatabase.Localize($"{Id}_MESSENGER");
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            ShowWindow(Sender, Message, 1, () =>
            {
                Accept();
                callback(true);
            });
        }
    }

    public override void OnMorningMessage()
    {
        int day = GameManager.State.Day;
        // The day check is exact, so the second step only appears if the morning of day 15 comes
        // with one choice recorded.
        if (Choices.Count == 1 && day == 15)
        {
            // The time passed to ScheduleAction is a random value between 0 and 1.
            var delta = UnityEngine.Random.value;
            DayManager.ScheduleAction(delta, () =>
            {
                Sender = TextDatabase.Localize($"{Id}_MESSENGER");
                Message = TextDatabase.Localize($"{Id}_TEXT2");
                ShowWindow(Sender, Message, 2, () =>
                {
                    Accept();
                });
            });
        }
        else if (Choices.Count == 2 && day == 17)
        {
            // remove loot and show the final popup
            var delta = GameManager.State.DayLengthInHours - 1;
            DayManager.ScheduleAction(delta, () =>
            {
                Sender = TextDatabase.Localize($"{Id}_MESSENGER");
                Message = TextDatabase.Localize($"{Id}_TEXT3");
                bool hasLoot = HasLoot();
                // The third argument of ShowConfirmationWindow is true only when all five hobby
                // loots are owned. The confirm action removes them.
                ShowConfirmationWindow(3, () =>
                {
                    RemoveLoot();
                }, hasLoot);
            });
        }
        else if (Choices.Count == 3 && day > 17)
        {
            // receive the rest
            var delta = UnityEngine.Random.value;
            DayManager.ScheduleAction(delta, () =>
            {
                Sender = TextDatabase.Localize($"{Id}_MESSENGER");
                Message = string.Format(TextDatabase.Localize($"{Id}_TEXT4"), MoneyToReceive);
                // The amount in the text and the amount earned are both read from MoneyToReceive
                // when the window is built and confirmed.
                ShowRecieveMoney(Sender, Message, 4, MoneyToReceive, () =>
                {
                    GameManager.State.Jack.EarnMoney(MoneyToReceive);
                });
            });
        }
    }

    private void RemoveLoot()
    {
        foreach(string loot in lootIds)
        {
            GameManager.State.Loot.Remove(loot);
        }
    }

    public override void OnConcludeTheDay()
    {
        // generate money
        MoneyToReceive = UnityEngine.Random.Range(10, 500 + 1);
    }

    /// <summary>
    /// Returns false as soon as any of the five ids is missing.
    /// </summary>
    private bool HasLoot()
    {
        foreach (string loot in lootIds)
        {
            if (!GameManager.State.Loot.Contains(loot))
            {
                return false;
            }
        }
        return true;
    }

    public override void Refuse()
    {
        base.Refuse();
        IsDone = true;
    }
}
