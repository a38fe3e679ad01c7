/*
 * Lets the player pick one soup, main dish, dessert and beverage for a list of employees within a
 * meal budget, then applies the result. Show fills the labels with the first item of each
 * category. Arrow clicks cycle a column through six items with fade and slide animations, and
 * UpdateCostAndMoneyToSpend reprices the menu against a budget of 50 per employee. Confirming
 * checks that State.Jack.Money can cover any overspend, then in order adjusts happiness, plays
 * queued special-preference and loyalty messages, shows a saved or spent notice, settles the money
 * and loads the next level. Item IDs run 1 to 24 in four blocks of six, and the database array
 * holds ID n at slot n - 1.
 */
#pragma warning disable 612, 618

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class FoodSelectionScreen : BaseWindowSingleton<FoodSelectionScreen>
{
    [SerializeField]
    private UnitInfoCard UnitInfoCardTemplate;
    [SerializeField]
    private TextMeshProUGUI NextButtonText;
    [SerializeField]
    private TextMeshProUGUI TitleText;
    [Space(20f)]
    [SerializeField]
    private TextMeshProUGUI[] ColumnTexts;
    [SerializeField]
    private TextMeshProUGUI[] FoodTexts;
    [SerializeField]
    private TextMeshProUGUI[] OneSetPrices;
    [SerializeField]
    private TextMeshProUGUI[] PriceTexts;
    [SerializeField]
    private TextMeshProUGUI[] FancyFoodDescription;
    [SerializeField]
    private TextMeshProUGUI[] UnfancyFoodDescription;
    [SerializeField]
    private Image[] FoodImage;
    [Space(20f)]
    [SerializeField]
    private TextMeshProUGUI MoneyText;
    [SerializeField]
    private TextMeshProUGUI MoneyToSpend;
    [SerializeField]
    private TextMeshProUGUI Cost;

    /// <summary>
    /// Position within each category, 0 to 5; the item ID is this index plus the category's first
    /// ID (1, 7, 13 or 19), and the array slot is the index plus 0, 6, 12 or 18.
    /// </summary>
    private int soupIndex;
    private int mainDishIndex;
    private int dessertIndex;
    private int beverageIndex;

    private List<Employee> employees;
    /// <summary>
    /// IDs of the four chosen items, built by ApplyHappiness and read by ShowSpecialPrefernces, so
    /// the second must run after the first.
    /// </summary>
    private List<int> selectedFood;

    /// <summary>
    /// Set while a column's text fade or image slide is running, and arrow clicks are dropped until
    /// both clear; they are shared by all four columns, so animating one column blocks the others.
    /// </summary>
    private bool fadeAnimationInProgress;
    private bool slideAnimationInProgress;

    /// <summary>
    /// moneyToSpend is this budget times the headcount minus the menu cost: positive when money is
    /// saved, negative when the menu overspends.
    /// </summary>
    private const int OneSetCost = 50;
    private int moneyToSpend;

    /// <summary>
    /// Set by Initialize and cleared when the screen closes or the game ends.
    /// </summary>
    public static bool IsVisible { get; private set; }
    /// <summary>
    /// Static so other code can queue employees before the screen exists; emptied after the loyalty
    /// windows play or on game over.
    /// </summary>
    private static List<Employee> loyalityChangeEmployees = new List<Employee>();

    /// <summary>
    /// Hooks CleanUp to game over once, when the type is first used, so the static queue and
    /// visibility flag do not carry into a new game.
    /// </summary>
    static FoodSelectionScreen()
    {
        GameManager.OnGameOver += CleanUp;
    }

    /// <summary>
    /// Shows the first item (IDs 1, 7, 13, 19) of each column; the index fields are not changed
    /// here. Both images of a column get the same sprite, so either can be the visible one when a
    /// slide starts.
    /// </summary>
    public void Initialize(List<Employee> employees)
    {
        IsVisible = true;
        this.employees = employees;
        TitleText.text = TextDatabase.Localize("CafeName");
        NextButtonText.text = TextDatabase.Localize("Next");

        ColumnTexts[0].text = TextDatabase.Localize("Soup");
        ColumnTexts[1].text = TextDatabase.Localize("MainDish");
        ColumnTexts[2].text = TextDatabase.Localize("Dessert");
        ColumnTexts[3].text = TextDatabase.Localize("Beverage");       

        for (int i = 0; i < 4; i++)
        {
            FoodTexts[i].text = FoodOrderDatabase.GetItemName(i * 6 + 1);
            int onePrice = FoodOrderDatabase.Instance.Items[i * 6].Price;

            // Example: a one-set price of 12 with 5 employees shows 12 with "x 5" here and a
            // column total of 60.
            OneSetPrices[i].text = GameUtilities.FormatMoney(onePrice) + " (x " + employees.Count + "    )";
            PriceTexts[i].text = GameUtilities.FormatMoney(onePrice * employees.Count);

            FancyFoodDescription[i].text = FoodOrderDatabase.GetItemDescription(i * 6 + 1);
            SetIngredients(i, i * 6 + 1);

            FoodImage[i * 2].sprite = FoodOrderDatabase.GetItemImage(i * 6 + 1);
            FoodImage[i * 2 + 1].sprite = FoodOrderDatabase.GetItemImage(i * 6 + 1);
        }

        UpdateCostAndMoneyToSpend();
    }
       
    public void Show(List<Employee> employees)
    {
        Initialize(employees);
        Open();
    }

    /// <summary>
    /// Clicks during the opening animation are dropped, so confirmation cannot start early.
    /// </summary>
    public void OnButtonClicked()
    {
        if (!CompletelyOpen)
            return;
        StartCoroutine(ShowMessages());
    }

    /// <summary>
    /// Proceeds when the menu is within budget or State.Jack.Money covers the overspend. With 3
    /// employees the budget is 150, and a 180 menu gives moneyToSpend -30, so at least 30 money is
    /// needed. Otherwise only a not-enough-money notice appears and the screen stays open.
    /// </summary>
    private IEnumerator ShowMessages()
    {
        if ((moneyToSpend < 0 && GameManager.State.Jack.Money >= Mathf.Abs(moneyToSpend)) || moneyToSpend >= 0)
        {
            // Happiness comes first because it also builds selectedFood, which the
            // special-preference messages read.
            ApplyHappiness();
            yield return ShowSpecialPrefernces();
            yield return ShowLoyaltyChanges();

            if (moneyToSpend > 0)
            {
                SimpleMessageWindow.Instance.Show(TextDatabase.Localize("MoneySaved"), string.Empty,
                    string.Format(TextDatabase.Localize("MoneySavedMessage"), GameUtilities.FormatMoney(moneyToSpend)), () => OnMessageClosed());
            }
            else if (moneyToSpend < 0)
            {
                SimpleMessageWindow.Instance.Show(TextDatabase.Localize("MoneySpend"), string.Empty,
                    string.Format(TextDatabase.Localize("MoneySpendMessage"), GameUtilities.FormatMoney(Mathf.Abs(moneyToSpend))), () => OnMessageClosed());
            }
            else
            {
                // On an exact match no notice is shown and the screen closes at once.
                OnMessageClosed();
            }
        }
        else
        {
            SimpleMessageWindow.Instance.Show(TextDatabase.Localize("NotEnoughMoney"), string.Empty, TextDatabase.Localize("NotEnoughMoneyMessage"), () => { });
        }
    }

    /// <summary>
    /// Adding moneyToSpend deducts money when it is negative. The investigation morning level loads
    /// if any case, gang or assault is active; otherwise the music room loads.
    /// </summary>
    private void OnMessageClosed()
    {
        Close();
        IsVisible = false;
        GameManager.State.Jack.Money += moneyToSpend;

        if (GameManager.State.Investigations.NumWorkingCases > 0 || GameManager.State.Gangs.NumActiveGangs > 0 || GameManager.State.Assaults.ActiveAssault != null)
            GameLevelManager.LoadLevel("InvestigationMorning");
        else
            GameLevelManager.LoadMusicRoom();
    }

    /// <summary>
    /// Only employees with a nonzero FoodPreferenceIndex are affected; its absolute value is an
    /// item ID, positive for a liked item and negative for a disliked one. Unless that ID is 17,
    /// 21, 18 or 24, choosing 17 or 21 adds 1 and choosing 18 or 24 subtracts 1. A liked item adds
    /// 1 if chosen and subtracts 1 if not; a disliked item subtracts 1 if chosen.
    /// </summary>
    private void ApplyHappiness()
    {
        selectedFood = new List<int>();

        selectedFood.Add(soupIndex + 1);
        selectedFood.Add(mainDishIndex + 7);
        selectedFood.Add(dessertIndex + 13);
        selectedFood.Add(beverageIndex + 19);

        foreach (Employee employee in employees)
        {
            if (employee.FoodPreferenceIndex != 0)
            {
                int HappinessChange = 0;
                int prefIndex = Mathf.Abs(employee.FoodPreferenceIndex);

                if (prefIndex != 17 && prefIndex != 21 && prefIndex != 18 && prefIndex != 24)
                {
                    if (selectedFood.Contains(17) || selectedFood.Contains(21))
                        HappinessChange += 1;

                    if (selectedFood.Contains(18) || selectedFood.Contains(24))
                        HappinessChange -= 1;
                }

                if(employee.FoodPreferenceIndex > 0)
                {
                    int foodIndex = employee.FoodPreferenceIndex;
                    if (foodIndex == soupIndex + 1 || foodIndex == mainDishIndex + 7 || foodIndex == dessertIndex + 13 || foodIndex == beverageIndex + 19)
                        HappinessChange += 1;
                    else
                        HappinessChange -= 1;
                }

                if (employee.FoodPreferenceIndex < 0)
                {
                    int foodIndex = Mathf.Abs(employee.FoodPreferenceIndex);
                    if (foodIndex == soupIndex + 1 || foodIndex == mainDishIndex + 7 || foodIndex == dessertIndex + 13 || foodIndex == beverageIndex + 19)
                        HappinessChange -= 1;
                }

                // Example: preference -3 with soup ID 3 and beverage ID 24 gives -2, clamped to
                // -1. Preference 8 with main ID 8, dessert ID 17 and no 18 or 24 gives 2.
                // ChangeHappiness is called only for a nonzero change.
                HappinessChange = Mathf.Clamp(HappinessChange, -1, 3);
                if (HappinessChange != 0) {
                    employee.Stats.ChangeHappiness(HappinessChange);
                }
            }

        }
    }

    protected override void Update()
    {
        if (!CompletelyOpen)
            return;
    }

    /// <summary>
    /// Columns 0 to 3 map to soup, main dish, dessert and beverage with their first IDs; any other
    /// column does nothing, and OnRightArrowClicked uses the same mapping.
    /// </summary>
    public void OnLeftArrowClicked(int column)
    {
        switch (column)
        {
            case 0:
                SetPreviousItem(column, ref soupIndex, 1);
                break;
            case 1:
                SetPreviousItem(column, ref mainDishIndex, 7);
                break;
            case 2:
                SetPreviousItem(column, ref dessertIndex, 13);
                break;
            case 3:
                SetPreviousItem(column, ref beverageIndex, 19);
                break;
        }
    }

    public void OnRightArrowClicked(int column)
    {
        switch (column)
        {
            case 0:
                SetNextItem(column, ref soupIndex, 1);
                break;
            case 1:
                SetNextItem(column, ref mainDishIndex, 7);
                break;
            case 2:
                SetNextItem(column, ref dessertIndex, 13);
                break;
            case 3:
                SetNextItem(column, ref beverageIndex, 19);
                break;
        }
    }

    /// <summary>
    /// Steps the index forward, wrapping from 5 to 0, then starts the text fade and image slide.
    /// The cost is recalculated at once, before the new labels appear.
    /// </summary>
    private void SetNextItem(int column, ref int index, int inc)
    {
        if (!fadeAnimationInProgress && !slideAnimationInProgress)
        {
            if (index < 5)
                index++;
            else
                index = 0;

            AnimateText(column, index, inc);
            FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().SetTrigger("SlideRight");
            StartCoroutine(OnSlideRightComplete(column, index, inc));

            UpdateCostAndMoneyToSpend();
        }
    }

    /// <summary>
    /// Mirror of SetNextItem that steps back, wrapping from 0 to 5.
    /// </summary>
    private void SetPreviousItem(int column, ref int index, int inc)
    {
        if (!fadeAnimationInProgress && !slideAnimationInProgress)
        {
            if (index > 0)
                index--;
            else
                index = 5;

            AnimateText(column, index, inc);
            FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().SetTrigger("SlideIdle");
            FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().SetTrigger("SlideLeft");
            StartCoroutine(OnSlideLeftComplete(column, index, inc));

            UpdateCostAndMoneyToSpend();
        }
    }

    /// <summary>
    /// The new text is written by OnFadeOutComplete once the fade-out state has been entered.
    /// </summary>
    private void AnimateText(int column, int index, int inc)
    {
        FoodTexts[column].GetComponent<Animator>().SetTrigger("FadeOut");
        PriceTexts[column].GetComponentInParent<Animator>().SetTrigger("FadeOut");
        FancyFoodDescription[column].GetComponent<Animator>().SetTrigger("FadeOut");
        StartCoroutine(OnFadeOutComplete(column, index, inc));
    }

    /// <summary>
    /// StartCoroutine runs this up to its first yield straight away, so fadeAnimationInProgress is
    /// already set when SetNextItem or SetPreviousItem returns. The wait ends when the name's
    /// animator enters the FadeOut state, not when that state finishes.
    /// </summary>
    private IEnumerator OnFadeOutComplete(int column, int index, int inc)
    {
        fadeAnimationInProgress = true;

        while (!FoodTexts[column].gameObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut"))
            yield return null;

        FoodTexts[column].text = FoodOrderDatabase.GetItemName(index + inc);

        // Example: dessert index 2 with inc 13 is ID 15, read from slot 14.
        int oneSetPrice = FoodOrderDatabase.Instance.Items[index + inc - 1].Price;
        OneSetPrices[column].text = GameUtilities.FormatMoney(oneSetPrice) + " (x " + employees.Count + "    )";
        PriceTexts[column].text = GameUtilities.FormatMoney(oneSetPrice * employees.Count);

        FancyFoodDescription[column].text = FoodOrderDatabase.GetItemDescription(index + inc);
        SetIngredients(column, index + inc);

        FoodTexts[column].GetComponent<Animator>().SetTrigger("FadeIn");
        PriceTexts[column].GetComponentInParent<Animator>().SetTrigger("FadeIn");
        FancyFoodDescription[column].GetComponent<Animator>().SetTrigger("FadeIn");
        StartCoroutine(OnFadeInComplete(column));
    }

    /// <summary>
    /// Clears the fade flag once the FadeIn state is entered.
    /// </summary>
    private IEnumerator OnFadeInComplete(int column)
    {
        while (!FoodTexts[column].gameObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeIn"))
            yield return null;

        fadeAnimationInProgress = false;
    }

    /// <summary>
    /// A column has two images, the shown one at column * 2 and a second at column * 2 + 1. A right
    /// slide puts the new sprite on the second image first, copies it to the first once SlideRight
    /// is entered, and clears the flag only after OnSlideRightReturnToInitial sees IdleLeft.
    /// </summary>
    private IEnumerator OnSlideRightComplete(int column, int index, int inc)
    {
        FoodImage[column * 2 + 1].sprite = FoodOrderDatabase.GetItemImage(index + inc);
        slideAnimationInProgress = true;

        while (!FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("SlideRight"))
            yield return null;

        FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().SetTrigger("SlideIdle");
        FoodImage[column * 2].sprite = FoodOrderDatabase.GetItemImage(index + inc);

        StartCoroutine(OnSlideRightReturnToInitial(column));
    }

    private IEnumerator OnSlideRightReturnToInitial(int column)
    {
        while (!FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("IdleLeft"))
            yield return null;

        FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().SetTrigger("SlideIdle");
        slideAnimationInProgress = false;
    }

    /// <summary>
    /// The reverse order: the first image takes the new sprite at once, and the second is synced
    /// after SlideLeft is entered.
    /// </summary>
    private IEnumerator OnSlideLeftComplete(int column, int index, int inc)
    {
        FoodImage[column * 2].sprite = FoodOrderDatabase.GetItemImage(index + inc);
        slideAnimationInProgress = true;

        while (!FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("SlideLeft"))
            yield return null;

        FoodImage[column * 2].gameObject.transform.parent.GetComponent<Animator>().SetTrigger("SlideIdle");
        FoodImage[column * 2 + 1].sprite = FoodOrderDatabase.GetItemImage(index + inc);

        slideAnimationInProgress = false;
    }

    /// <summary>
    /// Per-set cost is the sum of the four chosen prices times the headcount. Example: prices 10,
    /// 20, 15 and 10 with 4 employees give 220 against a budget of 200, so moneyToSpend is -20, the
    /// cost turns red and the money label orange.
    /// </summary>
    private void UpdateCostAndMoneyToSpend()
    {
        FoodOrderData[] items = FoodOrderDatabase.Instance.Items;
        int cost = items[soupIndex].Price + items[mainDishIndex + 6].Price + items[dessertIndex + 12].Price + items[beverageIndex + 18].Price;
        cost *= employees.Count;
        int unitCost = employees.Count * OneSetCost;

        // The budget half of this label is the raw number and is not passed through FormatMoney.
        Cost.text = GameUtilities.FormatMoney(cost) + "/" + unitCost.ToString();
        if (cost > unitCost)
            Cost.color = new Color(0.67f, 0.16f, 0.16f);
        else
            Cost.color = new Color(1.0f, 1.0f, 1.0f);

        moneyToSpend = unitCost - cost;

        // At zero the difference label is blanked; otherwise it shows the signed amount in green
        // or red.
        if (moneyToSpend == 0)
        {
            MoneyToSpend.text = string.Empty;
            MoneyText.color = new Color(1.0f, 1.0f, 1.0f);
        }
        if (moneyToSpend > 0)
        {
            MoneyToSpend.color = new Color(0.3f, 0.58f, 0.15f);
            MoneyToSpend.text = " (+" + moneyToSpend.ToString() + ")";
            MoneyText.color = new Color(1.0f, 1.0f, 1.0f);
        }
        if (moneyToSpend < 0)
        {
            MoneyToSpend.color = new Color(0.67f, 0.16f, 0.16f);
            MoneyToSpend.text = " (" + moneyToSpend.ToString() + ")";
            MoneyText.color = new Color(0.81f, 0.36f, 0.15f);
        }
    }

    /// <summary>
    /// Queues an employee for a loyalty window the next time this screen is confirmed; the same
    /// employee can be queued more than once.
    /// </summary>
    public static void AddLoyaltyChangeMessage(Employee employee)
    {
        loyalityChangeEmployees.Add(employee);
    }

    /// <summary>
    /// For each chosen ID still in SpecialFoodPreferences, removes it so its message appears only
    /// once. It picks a random available employee from the current shift who is not reserved for an
    /// assault as sender, and waits for the message window's callback before the next ID.
    /// </summary>
    private IEnumerator ShowSpecialPrefernces()
    {
        for (int i = 0; i < selectedFood.Count; i++)
        {
            int item = selectedFood[i];
            bool showNext = false;

            if (GameManager.State.Employees.SpecialFoodPreferences.Contains(item))
            {
                GameManager.State.Employees.SpecialFoodPreferences.Remove(item);

                Employee sender = GameManager.State.Employees.CurrentShift.FindAll(
                    e => e.IsAvailable && !e.IsReservedForAssult).GetRandomItem();

                // The localization key is the prefix plus the item ID, e.g.
                // FoodSpecialPrefernce15.
                EmployeeMessageWindow.Instance.Show(sender, TextDatabase.Localize("FoodSpecialPrefernce" + item), true, () => showNext = true);
                yield return new WaitUntil(() => showNext);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Shows one window per queued employee in order, waiting while each is open, then empties the
    /// queue.
    /// </summary>
    private IEnumerator ShowLoyaltyChanges()
    {
        for (int i = 0; i < loyalityChangeEmployees.Count; i++)
        {
            Employee cop = loyalityChangeEmployees[i];
            CopLoyaltyChangedWindow.Instance.Show(cop);
            yield return new WaitWhile(() => CopLoyaltyChangedWindow.Instance.IsOpen);
        }

        loyalityChangeEmployees.Clear();

        yield return null;
    }

    /// <summary>
    /// Hides the ingredients label when the database returns null or an empty string.
    /// </summary>
    private void SetIngredients(int column, int index)
    {
        string preset = FoodOrderDatabase.GetItemIngredients(index);
        UnfancyFoodDescription[column].text = preset;
        UnfancyFoodDescription[column].gameObject.SetActive(!string.IsNullOrEmpty(preset));
    }

    private static void CleanUp()
    {
        loyalityChangeEmployees.Clear();
        IsVisible = false;
    }
}
