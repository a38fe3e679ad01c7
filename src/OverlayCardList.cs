/*
 * A singleton card list of employee cards shown as an overlay. It is filled once on the first
 * Open. FilterCards can hide cards and takes them out of the list into removedCards. Open or
 * ReEnableCard puts those cards back. Awake registers the instance and hides the object. Close
 * only clears the visibility flags, and the object is deactivated in OnCloseFinished.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverlayCardList : CardList
{
    public static OverlayCardList Instance { get; private set; }

    private bool opened;
    private bool initialized;
    /// <summary>
    /// Cards hidden by FilterCards, detached from the list until Open or ReEnableCard restores
    /// them.
    /// </summary>
    private List<ResourceCard> removedCards = new List<ResourceCard>();

    public void Open(bool onlyFromThisShift = true)
    {
        gameObject.SetActive(true);
        IsVisible = true;
        // Cards are built only on the first Open, so onlyFromThisShift has effect only on that
        // first call.
        InitializeCards(onlyFromThisShift);
        foreach(var card in removedCards)
        {
            card.transform.SetParent(List, false);
            cards.Add(card);
        }
        removedCards.Clear();
        // After restoring, every card is shown and interactable again, which undoes any earlier
        // filter.
        for (int i = 0; i < cards.Count; i++)
        {
            var card = cards[i];
            card.gameObject.SetActive(true);
            card.IsInteractable = true;
        }
        SortCards();
        UpdateCardSizes();

        opened = true;
    }

    public void Close()
    {
        IsVisible = false;
        IsActive = false;
        opened = false;
    }

    public void FilterCards(System.Func<Resource, bool> shouldShow, System.Func<Resource, bool> shouldEnable)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            var card = cards[i];
            // A card that passes shouldShow stays and gets its interactable state from
            // shouldEnable. Otherwise it is detached and moved to removedCards.
            var shouldCardShow = shouldShow(card.Resource);
            card.gameObject.SetActive(shouldCardShow);
            if (shouldCardShow)
            {
                card.IsInteractable = shouldEnable(card.Resource);
            }
            else
            {
                card.transform.SetParent(null, false);
                removedCards.Add(card);
                cards.RemoveAt(i);
                // The step back keeps the index on the element that slid into the removed slot.
                // With [A, B, C] and B hidden, B is removed at i = 1, i drops to 0, and the loop
                // goes on at 1 with C.
                i--;
            }
        }

        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i] != null)
            {
                cards[i].CheckForChanges();
            }
        }

        SortCards();
        UpdateCardSizes();
    }

    public override void OnOpenFinished()
    {
        base.OnOpenFinished();

        ActivateList();
    }

    public override void OnCloseFinished()
    {
        gameObject.SetActive(false);
    }

    public void ReEnableCard(Resource resource)
    {
        // Only the first removed card whose Resource matches is restored. It leaves removedCards
        // and is handed to PutBack.
        for (int i = 0; i < removedCards.Count; i++)
        {
            var removedCard = removedCards[i];
            if (removedCard.Resource == resource)
            {
                removedCards.RemoveAt(i);
                removedCard.gameObject.SetActive(true);
                PutBack(removedCard);
                break;
            }
        }
    }

    private void InitializeCards(bool onlyFromThisShift)
    {
        // Later calls return here, so the card set stays as built the first time.
        if (initialized) return;
        initialized = true;

        List<Employee> employeeReferences;
        if (onlyFromThisShift)
        {
            // The employees are copied into a new list, so the sort below does not reorder the
            // game state's own list.
            employeeReferences = new List<Employee>(GameManager.State.Employees.CurrentShift);
        }
        else
        {
            employeeReferences = new List<Employee>(GameManager.State.Employees.Employees);
        }

        employeeReferences.Sort(EmployeeComparer);

        foreach(var employee in employeeReferences)
        {
            var card = AddCopCard(employee);
            // These overlay cards can be dragged even when busy, hide their timer and siren, and
            // are tagged to stay visible on fullscreen.
            card.AllowDragDropEvenIfBusy = true;
            card.ShowTimerAndSiren = false;
            card.tag = "VisibleOnFullscreen";
        }

        UpdateCardSizes();
    }

    public void UpdateAssaultIcons(AssaultEntry entry, bool setActive)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].UpdateAssaultIcons(entry, setActive);
        }
    }

    private void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
