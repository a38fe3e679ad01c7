/*
 * Shows the outcome of a finished side quest with one card per involved employee. It then plays
 * energy, professionalism and drunk changes in timed stages that the close button can skip. A
 * close pressed during those stages only sets the skip flag. A later close runs OnClose, which
 * chains the reward windows: loot, items or money, then cop level-ups, then an employee message.
 * At the end it marks the results shown and calls the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SideQuestReportWindow : BaseWindowSingleton<SideQuestReportWindow>
{
    [SerializeField]
    private TextMeshProUGUI Title;
    [SerializeField]
    private Image Image;
    [SerializeField]
    private TextMeshProUGUI Message;
    [SerializeField]
    private EmployeeCardReport EmployeeCardTemplate;
    [SerializeField]
    private Transform CardsRoot;
    [SerializeField]
    private TextMeshProUGUI CloseButtonText;

    private SideQuest sideQuest;

    private Action closeCallback;

    /// <summary>
    /// Keyed by employee, so an employee who appears in several sources gets a single card. The
    /// three lists hold the cards for each animation stage and may share a card.
    /// </summary>
    private Dictionary<Employee, EmployeeCardReport> cards = new Dictionary<Employee, EmployeeCardReport>();
    private List<EmployeeCardReport> energyCards = new List<EmployeeCardReport>();
    private List<EmployeeCardReport> professionalismCards = new List<EmployeeCardReport>();
    private List<EmployeeCardReport> drunkCards = new List<EmployeeCardReport>();

    /// <summary>
    /// playingAnimation is true while the staged animation runs. shouldSkip makes every pending
    /// WaitForSecondsOrSkip end at once.
    /// </summary>
    private bool playingAnimation;
    private bool shouldSkip;

    /// <summary>
    /// The callback runs only after the whole reward chain in OnClose has finished.
    /// </summary>
    public void Show(SideQuest sideQuest, Action closeCallback = null)
    {
        this.closeCallback = closeCallback;
        Open();
        this.sideQuest = sideQuest;
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// A press during the animation acts as Skip, which is what the button text then says, instead
    /// of closing.
    /// </summary>
    public override void Close()
    {
        if (playingAnimation)
        {
            shouldSkip = true;
            return;
        }

        Animator.SetBool("Next", true);
        base.Close();
    }

    protected override void OnClose()
    {
        // The callback is copied to a local and the field is cleared, so the chain calls the value
        // captured here even if the field changes later.
        var callback = closeCallback;
        closeCallback = null;
        // The chain works on copies, so the quest's own Loot and Items lists are not the ones
        // RecieveLoot takes entries from.
        var loot = new List<string>(sideQuest.Loot);
        var items = new List<TacticsItems>(sideQuest.Items);
        RecieveLoot(loot, items, () =>
        {
            var cops = new List<Employee>();
            foreach (Resource resource in sideQuest.AllocatedResources)
            {
                cops.Add(resource as Employee);
            }

            BaseWindowSingleton<CopLevelUpWindow>.Instance.Show(cops, () =>
            {
                BaseWindowSingleton<EmployeeMessageWindow>.Instance.ShowFeministMessage(() =>
                {
                    sideQuest.ResultsShown();
                    if (callback != null)
                    {
                        callback();
                    }
                });
            });
        });
        // Runs right after the chain is started, not from its final callback.
        ClearAll();
    }

    private void ReceiveItems(int count, Action callback)
    {

    }

    /// <summary>
    /// Recursive: each call handles one loot entry, or else one item, shows its window and recurses
    /// from that window's callback. Money is paid only once both lists are empty. Example: two loot
    /// entries, one item and Money 50 give loot, loot, item and money windows, then the callback.
    /// </summary>
    private void RecieveLoot(List<string> loot, List<TacticsItems> items, Action callback)
    {
        // When no reward is due, loot, items and money are all skipped.
        if (!sideQuest.ShouldReceiveReward())
        {
            callback();
        }
        else if (loot.Count <= 0 && (items == null || items.Count <= 0))
        {
            if (sideQuest.Money > 0)
            {
                GameManager.State.Jack.EarnMoney(sideQuest.Money);
                BaseWindowSingleton<MoneyRecievedWindow>.Instance.Show(TextDatabase.Localize("SideQuestMoneyTitle"), sideQuest.Name, sideQuest.MoneyMessage, AssetCategory.Messages, "IllegalMoney", sideQuest.Money, "Illegal Money", callback);
            }
            else
            {
                callback();
            }
        }
        else if (loot.Count > 0)
        {
            var loot0 = loot.PopItem();
            GameManager.State.Loot.Add(loot0);
            BaseWindowSingleton<GenericMessageWindow>.Instance.ShowReceivedLoot(loot0, null, sideQuest.Name, null, () =>
            {
                RecieveLoot(loot, items, callback);
            }, false);
        }
        else if (items != null && items.Count > 0)
        {
            var item = items.PopItem();
            GameManager.State.Inventory.Items.Add(item);
            BaseWindowSingleton<GenericMessageWindow>.Instance.ShowReceivedItem(item, null, sideQuest.Name, null, () =>
            {
                RecieveLoot(loot, items, callback);
            });
        }
    }

    /// <summary>
    /// Cards are added from LeavingEmployees, then from Changes (which also queue the animations),
    /// then for any allocated employee still without one. Because AddCard reuses existing cards,
    /// this order only sets the order of cards under CardsRoot.
    /// </summary>
    private IEnumerator Initialize()
    {
        Title.text = sideQuest.Title;
        Image.sprite = sideQuest.Image;
        // The message panel is hidden when ResultText is null or empty.
        Message.transform.parent.gameObject.SetActive(!String.IsNullOrEmpty(sideQuest.ResultText));
        Message.text = sideQuest.ResultText;

        foreach (Employee cop in sideQuest.LeavingEmployees)
        {
            AddCard(cop);
        }

        foreach (var kvpair in sideQuest.Changes)
        {
            SideQuest.EmployeeChange change = kvpair.Value;
            AddCard(change);
        }

        foreach (Employee copResource in sideQuest.AllocatedResources)
        {
            if (!cards.ContainsKey(copResource))
            {
                AddCard(copResource);
            }
        }

        // With no animation queued, no stage runs and the button reads Close straight away.
        if (energyCards.Count == 0 && professionalismCards.Count == 0 && drunkCards.Count == 0)
        {
            CloseButtonText.text = TextDatabase.Localize("Close");
            playingAnimation = false;
            shouldSkip = true;
            yield break;
        }

        CloseButtonText.text = TextDatabase.Localize("Skip");
        playingAnimation = true;
        shouldSkip = false;

        // Stages are one second apart: an initial pause, then energy, professionalism and drunk
        // (each only if it has cards), then half a second before the button becomes Close. After a
        // skip, every remaining wait returns at once, but the animations are still triggered.
        yield return StartCoroutine(WaitForSecondsOrSkip(1f));

        if (energyCards.Count > 0)
        {
            foreach (EmployeeCardReport energyCard in energyCards)
            {
                energyCard.PlayEnergyAnimation();
            }

            yield return StartCoroutine(WaitForSecondsOrSkip(1f));
        }

        if (professionalismCards.Count > 0)
        {
            foreach (EmployeeCardReport card in professionalismCards)
            {
                card.PlayProfessionalismAnimation();
            }

            yield return StartCoroutine(WaitForSecondsOrSkip(1f));
        }

        if (drunkCards.Count > 0)
        {
            foreach (EmployeeCardReport drunkCard in drunkCards)
            {
                drunkCard.PlayDrunkAnimation();
            }

            yield return StartCoroutine(WaitForSecondsOrSkip(1f));
        }

        yield return StartCoroutine(WaitForSecondsOrSkip(0.5f));

        playingAnimation = false;
        CloseButtonText.text = TextDatabase.Localize("Close");
    }

    /// <summary>
    /// Yields one frame per loop and subtracts that frame's time until the time runs out.
    /// shouldSkip is checked before each frame, so a skip set earlier returns without yielding.
    /// </summary>
    private IEnumerator WaitForSecondsOrSkip(float timeToWait)
    {
        while (!shouldSkip)
        {
            yield return null;
            timeToWait -= Time.deltaTime;
            if (timeToWait <= 0)
            {
                break;
            }
        }
    }

    private EmployeeCardReport AddCard(Employee cop)
    {
        EmployeeCardReport card;
        if (cards.TryGetValue(cop, out card))
        {
            return card;
        }

        card = Instantiate(EmployeeCardTemplate, CardsRoot, false);
        card.Initialize(cop);
        cards[cop] = card;
        return card;
    }

    /// <summary>
    /// A card joins a stage list only when its value changed: energy differs, the professionalism
    /// change is non-zero, or the employee got drunk.
    /// </summary>
    private void AddCard(SideQuest.EmployeeChange change)
    {
        var card = AddCard(change.Cop);
        if (change.NewEnergy != change.OriginalEnergy)
        {
            card.InitializeEnergyAnimation(change.OriginalEnergy, change.NewEnergy);
            energyCards.Add(card);
        }

        if (change.PChange != 0)
        {
            card.InitializeProfessionalism(change.OriginalP, change.PChange);
            professionalismCards.Add(card);
        }

        if (change.GotDrunk)
        {
            drunkCards.Add(card);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same and the index
    /// loop reaches every child.
    /// </summary>
    private void ClearAll()
    {
        for (int i = 0; i < CardsRoot.childCount; i++)
        {
            Destroy(CardsRoot.GetChild(i).gameObject);
        }

        cards.Clear();
        energyCards.Clear();
        professionalismCards.Clear();
        drunkCards.Clear();
    }
}
