using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

// Holds logic for the Black Jack game window
public class BlackJackGame : PriorityFocusGroup
{
    [SerializeField]
    private BlackJackCardList OpponentCards;
    [SerializeField]
    private BlackJackCardList PlayerCards;
    [SerializeField]
    private Animator MessageAnimator;
    [SerializeField]
    private UITextLocalizer MessageText;
    [SerializeField]
    private Animator ButtonsAnimator;
    [SerializeField]
    private Animator ContinueHint;
    [SerializeField]
    private Button HitButton;
    [SerializeField]
    private Button StandButton;

    // Hit and Stand are implemented in BlackJack scene - UI buttons call its functions
    private bool selectedHit;
    private bool selectedStand;

    // The cards that are shown on player and cop lists
    private List<DeckCards> deck = new List<DeckCards>();

    /// <summary>
    /// Animator parameter hash cached once for all three animators.
    /// </summary>
    private static int IsVisibleHash = Animator.StringToHash("IsVisible");

    /// <summary>
    /// Results are from the player's side: Lose means the cop won the round.
    /// </summary>
    public enum BlackJckResults
    {
        None,
        Tie,
        Lose,
        Win
    }

    public Employee Opponent { get; private set; }
    public int PlayerScore { get; private set; }
    public int OpponentScore { get; private set; }
    public BlackJckResults RoundResult { get; private set; }

    public override UIElementPriority Priority
    {
        get
        {
            return UIElementPriority.Default;
        }
    }

    public void Hit()
    {
        // Hit and Stand only set flags that the turn coroutine polls each frame. The button stays
        // disabled until re-enabled.
        selectedHit = true;
        HitButton.interactable = false;
    }

    public void Stand()
    {
        selectedStand = true;
        StandButton.interactable = false;
    }

    private void Awake()
    {
        // Starts day 1 when the scene starts without an initialized game, so GameManager.State
        // exists below.
        if (!GameManager.GameInitialized)
        {
            GameManager.InitializeNewDay(1);
        }
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);

        WindowManager.OnFocusGroupOpened(this);

        yield return ShowTutorial();

        // This cop id is set if black jack starts in the middle of employee conversation. We need to continue it after
        // black jack is ended
        if (!string.IsNullOrEmpty(GameManager.State.BlackJackCopId))
        {
            Opponent = GameManager.State.Employees[GameManager.State.BlackJackCopId];
        }
        else
        {
            Opponent = GameManager.State.Employees.Employees.GetRandomItem();
        }

        // Each round entirely and then the games until score is 5
        while (PlayerScore < 5 && OpponentScore < 5)
        {
            // Ties add no score. The match ends when either side has 5 round wins.
            yield return RoundCoroutine();
        }

        yield return FinishTheBlackJack();

        WindowManager.OnFocusGroupClosed(this);
    }

    private IEnumerator RoundCoroutine()
    {
        RoundResult = BlackJckResults.None;
        // A fresh 52-card deck each round. Cards are drawn without replacement within a round.
        InitializeDeck();
        PlayerCards.Initialize();
        OpponentCards.Initialize();
        // Player cards sequence
        PlayerCards.AddCard(deck.PopRandomItem(), null);
        // 0.15 s between deals. The order is player, cop, player, so the cop's second card comes
        // only in his turn.
        yield return new WaitForSeconds(0.15f);
        // Cop cards sequence
        OpponentCards.AddCard(deck.PopRandomItem(), null);
        yield return new WaitForSeconds(0.15f);
        // Player cards sequence
        PlayerCards.AddCard(deck.PopRandomItem(), null);

        // Waits for the player's cards to land so CardsValue includes them.
        yield return new WaitWhile(() => PlayerCards.CardsBeingAdded);
        // Player turn
        yield return PlayerTurnCoroutine();
    }

    // In player round we can hit or stand and the result depends on stand or loss (21)
    private IEnumerator PlayerTurnCoroutine()
    {
        // Show Hit and Stand buttons
        ToggleControls(true);
        while (true)
        {
            // Add a new card on hit
            if (selectedHit)
            {
                PlayerCards.AddCard(deck.PopRandomItem(), null);
                yield return new WaitWhile(() => PlayerCards.CardsBeingAdded);
                // The flag resets only after the card lands, so a hit can't deal twice. Reaching
                // 21 does not end the turn; only a bust does.
                selectedHit = false;
                CheckRoundResults(true);
                // If the result is set after a hit, the player went over 21
                // Player lost and cop won
                if (RoundResult != BlackJckResults.None)
                {
                    ToggleControls(false);
                    yield return ShowResultMessage();
                    yield break;
                }
            }

            if (selectedStand)
            {
                yield return new WaitForSeconds(0.5f);

                selectedStand = false;

                ToggleControls(false);
                // Skip other conditions to get out of the loop
                break;
            }

            // Wait a frame if no action has been selected
            yield return null;
        }

        // Cop turn
        yield return OpponentTurnCoroutine();
    }

    // Cop performs actions. He always hits when total points < 17 and he else - stands (after each hit when our values are >= 17)
    private IEnumerator OpponentTurnCoroutine()
    {
        while (true)
        {
            // The cop stands at 17 or more, including a total where an ace counts 11. This turn
            // only runs if the player did not bust.
            if (OpponentCards.CardsValue < 17)
            {
                OpponentCards.AddCard(deck.PopRandomItem(), null);

                yield return new WaitWhile(() => OpponentCards.CardsBeingAdded);
            }
            else
            {
                CheckRoundResults(false);

                // The round ends, show results message to the player
                yield return ShowResultMessage();
                break;
            }

            yield return null;
        }
    }

    private IEnumerator WaitForContinue()
    {
        ContinueHint.SetBool(IsVisibleHash, true);

        // Requires focus so clicks meant for other windows do not advance. Mouse button or Submit
        // continues.
        yield return new WaitUntil(() => HasFocus && (InputManager.GetMouseButton(0) || InputManager.GetButton(InputActions.Submit)));

        ContinueHint.SetBool(IsVisibleHash, false);
    }

    private void InitializeDeck()
    {
        deck.Clear();

        for (int i = 0; i < 52; i++)
        {
            // Enum values 0 to 51 are the full deck.
            deck.Add((DeckCards)i);
        }
    }

    private void CheckRoundResults(bool playersTurn)
    {
        // More than 21 - bust
        if (playersTurn)
        {
            // Bust is checked here only; the comparison happens after the cop's turn.
            if (PlayerCards.CardsValue > 21)
            {
                RoundResult = BlackJckResults.Lose;
            }
        }
        else
        {
            if (OpponentCards.CardsValue > 21)
            {
                RoundResult = BlackJckResults.Win;
            }
            else if (OpponentCards.CardsValue == PlayerCards.CardsValue)
            {
                // Only totals are compared, so 21 from two cards ties with 21 from more cards.
                RoundResult = BlackJckResults.Tie;
            }
            else if (OpponentCards.CardsValue > PlayerCards.CardsValue)
            {
                RoundResult = BlackJckResults.Lose;
            }
            else
            {
                RoundResult = BlackJckResults.Win;
            }
        }
        // If the round has not finished yet then enable player buttons

        if (RoundResult == BlackJckResults.None)
        {
            // Re-enables the buttons after a hit that did not bust, since Hit disabled its button.
            HitButton.interactable = true;
            StandButton.interactable = true;
        }
    }

    // Black Jack buttons show/hide
    private void ToggleControls(bool show)
    {
        ButtonsAnimator.SetBool(IsVisibleHash, show);

        // Enable again the buttons (disabled at hit/stand)
        if (show)
        {
            HitButton.interactable = true;
            StandButton.interactable = true;
        }

        // Clearing the flags drops clicks made while the controls were hidden.
        selectedHit = false;
        selectedStand = false;
    }

    private IEnumerator ShowResultMessage()
    {
        string messageId = "BlackJackTieMessage";
        if (RoundResult == BlackJckResults.Win)
        {
            messageId = "BlackJackWinMessage";
        }
        else if (RoundResult == BlackJckResults.Lose)
        {
            messageId = "BlackJackLoseMessage";
        }

        MessageText.SetId(messageId);

        MessageAnimator.SetBool(IsVisibleHash, true);

        yield return new WaitForSeconds(1f);

        yield return WaitForContinue();

        MessageAnimator.SetBool(IsVisibleHash, false);

        // Cards are cleared before the score changes, so the banner appears over an empty table.
        PlayerCards.ClearCards();
        OpponentCards.ClearCards();

        yield return new WaitForSeconds(0.5f);

        // A tie gives no point and no banner, only a 1 s pause.
        if (RoundResult != BlackJckResults.Tie)
        {
            if (RoundResult == BlackJckResults.Win)
            {
                PlayerScore++;
            }
            else
            {
                OpponentScore++;
            }

            BlackJackBanner.Instance.ShowRoundResults(this);

            yield return new WaitWhile(() => BlackJackBanner.Instance.IsOpen);

            // The game banner follows the round banner as soon as either side reaches 5.
            if (PlayerScore >= 5 || OpponentScore >= 5)
            {
                BlackJackBanner.Instance.ShowGameResults(this);
            }

            yield return new WaitWhile(() => BlackJackBanner.Instance.IsOpen);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }
    }

    // Tutorial window with rules
    private IEnumerator ShowTutorial()
    {
        if (GameSettings.Current.Tutorial.BlackJackShown)
        {
            yield break;
        }

        // Saved before the window opens, so the tutorial shows only once even if it is not
        // finished.
        GameSettings.Current.Tutorial.BlackJackShown = true;
        GameSettings.Current.Save();

        bool tutorialShown = false;

        string title = TextDatabase.Localize("BlackJack");
        string text = TextDatabase.Localize("BlackJackRules");
        BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, string.Empty, text,
            AssetCategory.BlackJack, "BlackJackTutorial", string.Empty, MessageItemTypes.Generic,
            () => tutorialShown = true, null);

        yield return new WaitUntil(() => tutorialShown);
    }

    // Finish the black jack showing results and finishing text
    private IEnumerator FinishTheBlackJack()
    {
        bool messageShown = false;
        // Cop is not a snitch yet - he becomes one
        if (!Opponent.IsSnitch)
        {
            // A cop who is not a snitch is hired as one at the end, whichever side won. The loot
            // is picked now but stored only when the message closes.
            string snitchAsksLootId = LootDatabase.GetRandomId();
            int sallary = GameParametersDatabase.Instance.SnitchSalary;
            string message = string.Format(TextDatabase.Localize("CopBecomeSnitchMessage"),
                "<b>" + GameUtilities.FormatMoney(sallary) + "</b>",
                "<b>" + LootDatabase.GetName(snitchAsksLootId) + "</b>");
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(Opponent, message, false, () =>
            {
                // State changes only when the player closes the message window.
                GameManager.State.Employees.Snitch.AsksLootId = snitchAsksLootId;
                GameManager.State.Employees.Snitch.HireAsSnitch(Opponent);
                messageShown = true;
            });
        }
        else
        {
            // Player won - decrease loot that snitch asks
            Snitch snitch = GameManager.State.Employees.Snitch;
            // For an existing snitch, the match result only picks the message, plus the win flag
            // when the player won.
            int sallary = GameParametersDatabase.Instance.SnitchSalary;
            string message = string.Empty;
            if (PlayerScore > OpponentScore)
            {
                GameManager.State.Employees.Snitch.IsWinInBlackJack = true;
                message = string.Format(TextDatabase.Localize("WinBlackJackDiscountMessage"),
                    "<b>" + LootDatabase.GetName(snitch.AsksLootId) + "</b>",
                    "<b>" + GameUtilities.FormatMoney(sallary) + "</b>");
            }
            // Opponent won - remind the player of the snitch salary and loot
            else
            {
                message = string.Format(TextDatabase.Localize("SnitchSallaryRecallMessage"),
                    "<b>" + GameUtilities.FormatMoney(sallary) + "</b>",
                    "<b>" + LootDatabase.GetName(snitch.AsksLootId) + "</b>");
            }

            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(
                Opponent, message, true, () => messageShown = true);
        }

        yield return new WaitUntil(() => messageShown);

        // Cleared so the next game picks a random opponent instead of this cop.
        GameManager.State.BlackJackCopId = null;

        GameManager.State.LoadNextEndTheDayLevel();
    }
}
