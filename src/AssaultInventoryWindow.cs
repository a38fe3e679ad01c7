/*
 * A window where the player hands out inventory items to the cops assigned to an assault. Show
 * opens it, creates one card per assigned cop and binds the item list to the assault. Clicking a
 * card opens the item list for that cop. Clicking the same card again or pressing Cancel hides the
 * list. Closing destroys the cards, then runs the close callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssaultInventoryWindow : BaseWindowSingleton<AssaultInventoryWindow>
{
    [SerializeField] Transform Grid;
    [SerializeField] UnitInfoCard UnitInfoCardTemplate;
    [SerializeField] AssaultItemsList ItemsList;

    [SerializeField] Button CloseButton;

    [SerializeField] SimpleFocusGroup CardsFocusGroup;

    Assault assault;

    Action closeCallback;
    UnitInfoCard selectedCard;

    List<UnitInfoCard> cards = new List<UnitInfoCard>();

    public void Show(Assault assault, Action closeCallback)
    {
        this.assault = assault;
        
        this.closeCallback = closeCallback;

        Open();

        InitializeEmployeeList();

        ItemsList.Initialize(assault);

        CardsFocusGroup.IsActive = true;
    }

    protected override void Update()
    {
        // Input is ignored until the open transition has finished.
        if (CompletelyOpen == false) return;
        
        if (ItemsList.IsVisible && InputManager.GetButtonDown(InputActions.Cancel))
        {
            HideItemList();
        }
    }

    protected override void OnClose()
    {
        // Cards are rebuilt on every Show, so they are destroyed here to keep them from piling up
        // across openings.
        foreach (var card in cards)
        {
            Destroy(card.gameObject);
        }

        cards.Clear();
        
        Action tmp = closeCallback;
        closeCallback = null;

        if (tmp != null)
        {
            tmp();
        }
    }

    void InitializeEmployeeList()
    {
        for (int i = 0; i < assault.Entries.Count; ++i)
        {
            AssaultEntry entry = assault.Entries[i];

            // Each entry has three cop slots; null or empty ids mark unfilled slots and are
            // skipped.
            for (int j = 0; j < 3; ++j)
            {
                var cop = entry.CopsAssigned[j];

                if (string.IsNullOrEmpty(cop))
                {
                    continue;
                }

                var employee = GameManager.State.Employees[cop];

                AddEmployeeCard(employee);
            }
        }
    }

    void AddEmployeeCard(Employee employee)
    {
        var card = Instantiate(UnitInfoCardTemplate);

        card.transform.SetParent(Grid, false);
        card.transform.localScale = Vector3.one;
        card.gameObject.SetActive(true);

        card.Initialize(employee, null, OnCardClicked);

        cards.Add(card);
    }

    void OnCardClicked(UnitInfoCard card)
    {
        // Clicking the card that is already selected, while the list is visible, hides the list.
        if (ItemsList.IsVisible && card == selectedCard)
        {
            HideItemList();
        }
        else
        {
            // Only one card is selected at a time, so the previous one is deselected first.
            if (selectedCard != null) selectedCard.CardIsSelected = false;

            selectedCard = card;
            selectedCard.CardIsSelected = true;

            ItemsList.Show(card);

            CardsFocusGroup.IsActive = false;

            // With a gamepad the close button is disabled while the list is open; HideItemList
            // turns it back on.
            if (InputManager.UsingGamepad)
            {
                CloseButton.interactable = false;
            }
        }
    }

    void HideItemList()
    {
        ItemsList.Hide();

        for (int i = 0; i < cards.Count; ++i)
        {
            var card = cards[i];

            if (card == selectedCard)
            {
                card.CardIsSelected = false;
            }
        }

        CardsFocusGroup.IsActive = true;

        // Focus goes back to the card that opened the list before the selection is cleared.
        selectedCard.Select();
        selectedCard = null;

        // The close button is re-enabled after 0.1 seconds, and only if the list has not been
        // shown again in that time.
        this.InvokeAction(() =>
        {
            if (!ItemsList.IsVisible)
            {
                CloseButton.interactable = true;
            }
        }, 0.1f);
    }
}
