/*
 * Shows a card for each employee on the current shift, ordered with b.CompareTo(a), plus a sniper
 * card once it is unlocked. Start builds the list at once when the day has started or on day 0,
 * and otherwise plays a zip-in sequence during which the initializing flag switches tooltips off.
 * Each frame, Update hides the root behind full-screen windows and re-sorts cards whose units turn
 * back or stay on a call. It also greys out cards the open dispatch window cannot accept. Card
 * refreshes asked for while the list is not fully open are deferred with a flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapCardList : CardList
{
    [SerializeField]
    private GameObject Root;

    /// <summary>
    /// Raised whenever a refresh could not run because the list was not fully open; Update runs
    /// UpdateCards once IsFullyOpen is true.
    /// </summary>
    private bool needToUpdateTheCards = false;

    private bool initializing = false;

    /// <summary>
    /// Set by the OnZipEntered animation event; Start waits on it before stopping the cards' zip
    /// movement.
    /// </summary>
    private bool zipAnimationEnded = false;

    /// <summary>
    /// True when no dispatch window was open on the previous frame, so UpdateCardsForDispatch acts
    /// only on the frame a window opens or closes.
    /// </summary>
    private bool dispatchWasClosed = false;

    [NonSerialized]
    private List<ResourceCard> cardsInTranvel = new List<ResourceCard>();

    /// <summary>
    /// Scratch list cleared every frame, holding only the cards whose travel state changed this
    /// frame.
    /// </summary>
    [NonSerialized]
    private List<ResourceCard> animatedCards = new List<ResourceCard>();

    public static MapCardList Instance { get; private set; }

    /// <summary>
    /// The card is sorted into place before its entry animation starts, and sizes are recalculated
    /// afterwards.
    /// </summary>
    public void AddNewCopCard(Employee cop)
    {
        var newCard = AddCopCard(cop);
        newCard.ShowTimerAndSiren = true;
        SortCards();
        newCard.Enter();
        UpdateCardSizes();
    }

    /// <summary>
    /// Remove an on-duty cop card from the side cards list
    /// </summary>
    /// <param name="resource"></param>
    public void RemoveCopCard(Resource resource)
    {
        // Only the first matching card is removed. It leaves the list at once so later passes skip
        // it, while its GameObject is destroyed only when the exit animation calls back.
        for (int i = 0; i < cards.Count; i++)
        {
            var card = cards[i];
            if (card != null && card.Resource == resource)
            {
                card.Exit(() =>
                {
                    Destroy(card.gameObject);
                });
                cards.RemoveAt(i);
                UpdateCardSizes();
                break;
            }
        }
    }

    public void UpdateCards()
    {
        if (!IsFullyOpen)
        {
            needToUpdateTheCards = true;
            return;
        }
        needToUpdateTheCards = false;
        for (int i = 0; i < cards.Count; i++)
        {
            var card = cards[i];
            if (card != null)
            {
                card.CheckForChanges();
            }
        }
    }

    /// <summary>
    /// On day 0 the cards are still built, but the list is hidden.
    /// </summary>
    IEnumerator Start()
    {
        if (GameManager.DayStarted || GameManager.State.Day == 0)
        {
            InitlaizeCardsWithoutAnimation();
            if (GameManager.State.Day == 0)
            {
                IsVisible = false;
            }
            yield break;
        }
        yield return null;
        yield return new WaitWhile(() => WindowManager.AnyWindowOpen);
        Animator.SetTrigger("ZipHide");
        // From here until the end of Start, UpdateTooltips keeps tooltips disabled.
        initializing = true;
        yield return new WaitForSeconds(0.5f);
        yield return new WaitWhile(() => ScreenFade.IsFading);
        yield return new WaitForSeconds(0.5f);
        // Start animating cards one by one, HR -> Swat
        var sortedList = new List<Employee>(GameManager.State.Employees.CurrentShift);
        // b.CompareTo(a) reverses the employees' natural order.
        sortedList.Sort((a, b) => b.CompareTo(a));
        foreach (var cop in sortedList)
        {
            var newCard = AddCopCard(cop);
            newCard.ShowTimerAndSiren = true;
            newCard.StartZipMoving();
            UpdateCardSizes();
        }
        Animator.SetTrigger("ZipEnter");
        yield return new WaitUntil(() =>
        {
            return zipAnimationEnded;
        });
        // Cards are released from zip movement one at a time, 16.6 ms apart.
        foreach (var card in cards)
        {
            card.StopZipMoving();
            yield return new WaitForSeconds(16.6f / 1000f);
        }
        // Add the sniper card
        if (GameManager.State.Sniper.IsUnlocked)
        {
            yield return new WaitForSeconds(0.3f);
            if (GameManager.State.Sniper.FirstDay)
            {
                // On the sniper's first day, Start pauses until the message window's callback
                // clears this local.
                bool waiting = true;
                DayManager.ScheduleAction(0, () =>
                {
                    BaseWindowSingleton<GenericMessageWindow>.Instance.Show(
                        TextDatabase.Localize("Sniper"),
                        TextDatabase.Localize("SniperName"),
                        TextDatabase.Localize("SniperStartMessage"),
                        AssetCategory.Messages, "Sniper",
                        callback: () =>
                        {
                            waiting = false;
                        });
                });
                yield return new WaitWhile(() => waiting);
            }
            var sniperCard = AddSniperCard();
            sniperCard.ShowTimerAndSiren = true;
            sniperCard.Enter();
            UpdateCardSizes();
        }
        yield return new WaitForSeconds(0.3f);
        UpdateCardSizes();
        yield return new WaitForSeconds(1f);
        // Tooltips come back only after this final one-second pause.
        initializing = false;
    }

    protected override void UpdateTooltips()
    {
        if (initializing)
        {
            TooltipsEnabled = false;
            return;
        }
        base.UpdateTooltips();
    }

    private void OnZipEntered()
    {
        // Callback for animation event
        zipAnimationEnded = true;
    }

    /// <summary>
    /// Unlike the animated path, this also skips the sniper when it is marked for removal.
    /// </summary>
    private void InitlaizeCardsWithoutAnimation()
    {
        // Initialize cop cards and Sniper
        var sortedList = new List<Employee>(GameManager.State.Employees.CurrentShift);
        sortedList.Sort((a, b) => b.CompareTo(a));
        foreach (var cop in sortedList)
        {
            AddCopCard(cop).ShowTimerAndSiren = true;
        }
        if (GameManager.State.Sniper.IsUnlocked && !GameManager.State.Sniper.ShouldBeRemoved)
        {
            AddSniperCard().ShowTimerAndSiren = true;
        }

        UpdateCardSizes();
    }

    protected override void Update()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }
        // While a full-screen window is open, the root is deactivated and the rest of the update
        // is skipped, except during initialization.
        if (!initializing && WindowManager.IsFullScreenWindowOpened)
        {
            Root.SetActive(false);
            return;
        }
        Root.SetActive(true);
        base.Update();
        // Update dispatch tooltips on cards
        UpdateCardsForDispatch();
        // Check for changes in cards in tranvel
        animatedCards.Clear();
        for (int i = 0; i < cards.Count; i++)
        {
            var card = cards[i];
            // Cards with a zero travel timer are ignored, so a card leaves cardsInTranvel only
            // when its unit is seen turning back or staying while the timer is still running.
            if (card.Resource.TravelTimer == 0)
            {
                continue;
            }
            if (card.Resource.IsGoingBack || card.Resource.IsStayingOnCall)
            {
                if (cardsInTranvel.Contains(card))
                {
                    // Arrived to the station
                    animatedCards.Add(card);
                    cardsInTranvel.Remove(card);
                }
            }
            else
            {
                if (!cardsInTranvel.Contains(card))
                {
                    // Leaving the station
                    cardsInTranvel.Add(card);
                }
            }
        }
        if (animatedCards.Count > 0)
        {
            // Only cards whose units just turned back or stayed on the call are re-sorted.
            SortCards(animatedCards);
        }

        // Raising the flag every frame the list is not fully open makes one refresh run on the
        // first fully open frame.
        if (!IsFullyOpen)
        {
            needToUpdateTheCards = true;
        }
        if (needToUpdateTheCards && IsFullyOpen)
        {
            UpdateCards();
        }
    }

    private void UpdateCardsForDispatch()
    {
        // Cards the dispatch window rejects are greyed out only on the frame it appears, and every
        // card is re-enabled on the frame it goes away; accepted cards keep the state set then.
        if (DispatchWindow.CurrentDispatch != null && dispatchWasClosed)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (!DispatchWindow.CurrentDispatch.CanAcceptCard(cards[i]))
                {
                    cards[i].IsInteractable = false;
                }
            }
            SetDirty();
        }
        else if (DispatchWindow.CurrentDispatch == null && !dispatchWasClosed)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].IsInteractable = true;
            }
            SetDirty();
        }
        dispatchWasClosed = DispatchWindow.CurrentDispatch == null;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
