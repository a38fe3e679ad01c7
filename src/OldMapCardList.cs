/*
 * Keeps the available resource cards in a singleton list ordered by SortOrder. PutBack reparents a
 * card into the list and re-sorts it. Cards put back with animation are hidden and queued in
 * animatedCards. The next Update after a SortCards call shows each queued card, plays its enter
 * animation and refreshes gamepad navigation 0.2 s later.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OldMapCardList : SimpleFocusGroup
{
    public static OldMapCardList Instance
    {
        get;
        private set;
    }

    [SerializeField]
    private Transform List;

    [SerializeField]
    public UIGroupNavigation NavigationGroup;

    [SerializeField]
    public List<OldResourceCard> Cards;

    public void PutBack(OldResourceCard card, bool withAnimation)
    {
        // A card taken to a slot or dragged away stays in Cards, so it is listed only once.
        if (!Cards.Contains(card))
            Cards.Add(card);
        // Resets the card's size to zero so it grows back in, and clears IsOnCardSlot.
        card.OnAddedToList();

        if (withAnimation)
        {
            card.gameObject.SetActive(false);
            animatedCards.Add(card);
        }

        card.transform.SetParent(List, false);
        // Called with no argument, so only sibling indices are moved here; the queued cards are
        // revealed later by Update.
        SortCards();
    }

    [NonSerialized]
    private List<OldResourceCard> animatedCards = new List<OldResourceCard>();

    bool canAddAnimatedCards = false;

    /// <summary>
    /// Sorts Cards by SortOrder, then moves any card whose sibling index differs from its list
    /// position. When a list is passed, only the cards in it are moved, each through an exit and
    /// enter animation, and other cards that are out of place keep their position. The parameter
    /// hides the field of the same name.
    /// </summary>
    public void SortCards(List<OldResourceCard> animatedCards = null)
    {
        Cards.Sort(CardComparer);

        for (int i = 0; i < Cards.Count; i++)
        {
            if (Cards[i].transform.GetSiblingIndex() != i)
            {
                if (animatedCards != null)
                {
                    if (animatedCards.Contains(Cards[i]))
                        InsertTheCardWithAnimation(Cards[i], i);
                }
                else
                {
                    Cards[i].transform.SetSiblingIndex(i);
                }
            }
        }
        // Tells Update to reveal queued cards on its next run, even when none are queued.
        canAddAnimatedCards = true;
    }

    public void SetDirty()
    {
        NavigationGroup.SetDirty(1);
    }

    public void RemoveCard(OldResourceCard card)
    {
        Cards.Remove(card);
        NavigationGroup.SetDirty(1);
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        if (!canAddAnimatedCards)
            return;

        canAddAnimatedCards = false;

        if (animatedCards.Count == 0)
            return;

        for (int i = 0; i < animatedCards.Count; i++)
        {
            var card = animatedCards[i];
            card.gameObject.SetActive(true);
            card.OnAddedToList();
            card.Enter();
        }

        // Invoke finds SetDirty by name, so renaming that method silently breaks this refresh.
        Invoke("SetDirty", 0.2f);
        animatedCards.Clear();
    }

    void InsertTheCardWithAnimation(OldResourceCard card, int index)
    {
        // The index is captured when the exit starts. The card moves and re-enters only after
        // OnExitAnimationEnded runs its callback.
        card.Exit(() =>
        {
            card.transform.SetSiblingIndex(index);
            card.Enter();
        });
    }

    int CardComparer(OldResourceCard a, OldResourceCard b)
    {
        // Ascending SortOrder; List.Sort is not stable, so cards with equal values may swap
        // places.
        return a.SortOrder.CompareTo(b.SortOrder);
    }
}
