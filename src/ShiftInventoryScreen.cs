/*
 * Morning shift window that shows a card for each officer on the current shift. On the continue
 * button it slides in an inventory, where clicking a card opens the item list for that officer.
 * Show builds the cards with input disabled, and OnOpen runs the day-one card tutorial before
 * enabling card focus. The first button press enables the cards and starts the inventory
 * animation, whose end is reported through OnInventoryVisible; the next press closes the window
 * and loads the next scene. The doingTutorial and doingInventoryAnimation flags block input while
 * either is running.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ShiftInventoryScreen : BaseWindowSingleton<ShiftInventoryScreen>
{
    [SerializeField]
    private Transform Grid;
    [SerializeField]
    private UnitInfoCard UnitInfoCardTemplate;

    [SerializeField]
    private UITextLocalizer ContinueButtonText;

    [SerializeField]
    private ItemsList ItemsList;
    [SerializeField]
    private SimpleFocusGroup CardsFocusGroup;
    [SerializeField]
    private GameObject NoOneWentToWork;
    [SerializeField]
    private CanvasGroup CopsListCanvasGroup;

    [SerializeField]
    private UIGroupNavigation CardsNavigation;

    [SerializeField]
    private ScrollRect Scroll;

    /// <summary>
    /// Static, so other code can query it without an instance; CleanUp resets it on game over.
    /// </summary>
    public static bool IsVisible { get; set; }

    private bool showingInventory;
    private bool doingInventoryAnimation;
    private bool noOneWentToWork;

    private UnitInfoCard selectedCard;

    private List<UnitInfoCard> cards = new List<UnitInfoCard>();
    private bool doingTutorial;

    /// <summary>
    /// A static constructor runs once for the type, so the game-over handler is registered a single
    /// time.
    /// </summary>
    static ShiftInventoryScreen()
    {
        GameManager.OnGameOver += CleanUp;
    }

    public void Show()
    {
        Open();

        InitializeEmployeeList();
        ItemsList.Initialize();

        // The cards stay non-interactive until the tutorial finishes (focus group) and the
        // inventory is revealed (navigation and raycasts).
        CardsFocusGroup.IsActive = false;
        CardsNavigation.Disable();
        CopsListCanvasGroup.blocksRaycasts = false;
    }

    protected override void OnOpen()
    {
        IsVisible = true;

        ShowCardTutorials(() =>
        {
            CardsFocusGroup.IsActive = true;
        });
    }

    public void OnButtonClicked()
    {
        if (!CompletelyOpen || doingInventoryAnimation || doingTutorial)
            return;
        // With nobody on shift there is no inventory to show, so the first press leaves the screen
        // directly.
        if (!showingInventory && !noOneWentToWork)
        {
            CopsListCanvasGroup.blocksRaycasts = true;
            CardsNavigation.Enable();
            showingInventory = true;
            Animator.SetBool("ShowInventory", true);
            doingInventoryAnimation = true;
        }
        else
        {
            IsVisible = false;

            EventSystem.current.SetSelectedGameObject(null);

            Close();

            // Next scene, in priority order: the music room on the final day; food delivery if it
            // is available and some officer is not reserved for an assault; the morning
            // investigation if cases, gangs or an assault are active; otherwise the music room.
            if (GameManager.State.Day == GameParametersDatabase.Instance.NumDays)
                GameLevelManager.LoadMusicRoom();
            else if (GameManager.State.Jack.IsFoodDeliveryAvailable && GameManager.State.Employees.CurrentShift.Exists(c => !c.IsReservedForAssult))
                GameLevelManager.LoadLevel("FoodDelivery");
            else if (GameManager.State.Investigations.NumWorkingCases > 0 || GameManager.State.Gangs.NumActiveGangs > 0 || GameManager.State.Assaults.ActiveAssault != null)
                GameLevelManager.LoadLevel("InvestigationMorning");
            else
                GameLevelManager.LoadMusicRoom(); 
        }
    }

    public void OnInventoryVisible()
    {
        ContinueButtonText.SetId("StartTheDay");

        ShowItemListTutorial();

        doingInventoryAnimation = false;
    }

    public void AutoAssign()
    {
        if (doingInventoryAnimation || doingTutorial)
            return;

        // Items are taken back first, so the automatic assignment starts from an empty state. The
        // cards and item counts are then refreshed to match.
        GameManager.State.Employees.TakeBackItesm();

        GameManager.State.Employees.AutoAssignItems(false);

        foreach (UnitInfoCard c in cards)
            c.UpdateInfo();

        ItemsList.UpdateCounts();
    }

    protected  override void Update()
    {
        if (!CompletelyOpen || doingInventoryAnimation)
            return;

        if (!ItemsList.IsVisible)
            return;

        // Cancel only closes the item list; it does nothing while the list is hidden or an
        // animation is running.
        if (InputManager.GetButton(InputActions.Cancel))
            HideItemList();
    }

    void InitializeEmployeeList()
    {
        List<Employee> copsInPaul = GameManager.State.Employees.CurrentShift;
        // The comparer arguments are swapped, so the order is the reverse of the employees'
        // natural order.
        copsInPaul.Sort((a, b) => b.CompareTo(a));

        // On day one the two named officers are placed first and second, and the streamer officer,
        // if one is set and found, third. The day-one tutorials below focus cards[0] and cards[1].
        if (GameManager.State.Day == 1)
        {
            Employee cop = GameManager.State.Employees["COP0064"];
            copsInPaul.Remove(cop);
            copsInPaul.Insert(0, cop);

            Employee second = GameManager.State.Employees["COP0037"];
            copsInPaul.Remove(second);
            copsInPaul.Insert(1, second);

            if (StreamerWindowActivator.StreamerCopId != null && !StreamerWindowActivator.StreamerCopId.Equals(""))
            {
                Employee streamer = GameManager.State.Employees[StreamerWindowActivator.StreamerCopId];

                if (streamer != null)
                {
                    copsInPaul.Remove(streamer);
                    copsInPaul.Insert(2, streamer);
                }
            }
        }

        for (int i = 0; i < copsInPaul.Count; i++)
            AddEmployeeCard(copsInPaul[i]);

        // An empty shift changes the button text straight away, because the inventory is never
        // shown in that case.
        if (copsInPaul.Count == 0)
        {
            noOneWentToWork = true;

            ContinueButtonText.SetId("StartTheDay");
        }

        NoOneWentToWork.SetActive(noOneWentToWork);
    }

    void AddEmployeeCard(Employee employee)
    {
        UnitInfoCard infoCard = Instantiate(UnitInfoCardTemplate);
        infoCard.transform.SetParent(Grid, false);
        infoCard.transform.localScale = Vector3.one;
        infoCard.gameObject.SetActive(true);

        infoCard.Initialize(employee, OnCardSelected, OnCardClicked);
        // Officers reserved for an assault still get a card, but it cannot be interacted with.
        if (employee.IsReservedForAssult)
        {
            infoCard.Interactable = false;
        }

        cards.Add(infoCard);
    }

    /// <summary>
    /// Outside day one the callback runs immediately. On day one it runs only after the four
    /// chained messages and the tutorial window have closed, and doingTutorial blocks input until
    /// then.
    /// </summary>
    void ShowCardTutorials(Action callback)
    {
        if (GameManager.State.Day != 1)
        {
            callback();
            return;
        }

        doingTutorial = true;

        TutorialMessageWindow.Instance.Show(true);

        TutorialMessageWindow.Instance.FocusObject(cards[0].gameObject, false, () =>
        {
            TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("MorningShiftTutorial1"), TutorialArrows.TopLeft, new Vector2(-602.0f, 144.0f), 
                false, () =>
            {
                TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("MorningShiftTutorial2"), TutorialArrows.TopLeft, new Vector2(-602.0f, 275.0f),
                    true, () =>
                {
                    TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("MorningShiftTutorial3"), TutorialArrows.Top, new Vector2(-318.0f, 170.0f),
                        true, () =>
                        {
                            TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("MorningShiftTutorial4"), TutorialArrows.Top, new Vector2(-98.0f, 170.0f),
                                true, () =>
                                {
                                    TutorialMessageWindow.Instance.Close(() =>
                                    {
                                        doingTutorial = false;
                                        callback();
                                    });
                                });
                    }
                    );
                }                                                                                       
                );
           }
           );
        });
    }

    void ShowItemListTutorial()
    {
        if (GameManager.State.Day != 1)
            return;

        // Scrolls the list to the top before the tutorial focuses the second card.
        Scroll.verticalNormalizedPosition = 1.0f;

        doingTutorial = true;

        TutorialMessageWindow.Instance.Show(true);

        TutorialMessageWindow.Instance.FocusObject(cards[1].gameObject, false, () =>
        {
            TutorialMessageWindow.Instance.ShowMessage(TextDatabase.Localize("MorningShiftTutorial5"), TutorialArrows.TopLeft, new Vector2(-255.0f, 238.0f),
                    false, () =>
                    {
                            TutorialMessageWindow.Instance.Close(() =>
                            {
                                doingTutorial = false;
                            });
                        
                    }
                    );
        });
    }

    void OnCardSelected(UnitInfoCard card)
    {

    }

    void OnCardClicked(UnitInfoCard card)
    {
        if (!showingInventory || !CompletelyOpen || doingInventoryAnimation || doingTutorial)
            return;

        // Clicking the selected card again while its list is open works as a toggle and closes the
        // list.
        if (ItemsList.IsVisible && card == selectedCard)
        {
            HideItemList();
            return;
        }

        if (selectedCard != null)
            selectedCard.CardIsSelected = false;

        selectedCard = card;
        selectedCard.CardIsSelected = true;

        ItemsList.Show(card);

        // Card focus is switched off while the item list has input; HideItemList turns it back on.
        CardsFocusGroup.IsActive = false;
    }

    /// <summary>
    /// Needs a selected card: it hands selection back to that card before clearing selectedCard.
    /// </summary>
    void HideItemList()
    {
        ItemsList.Hide();

        for (int i = 0; i < cards.Count; i++)
        {
            UnitInfoCard card = cards[i];

            if (card == selectedCard)
                card.CardIsSelected = false;
        }

        CardsFocusGroup.IsActive = true;

        selectedCard.Select();

        selectedCard = null;
    }

    static void CleanUp()
    {
        IsVisible = false;
    }
}
