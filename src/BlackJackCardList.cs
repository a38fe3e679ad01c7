/*
 * Shows one side's row of cards and its score. AddCard spawns a card from the template, but the
 * card's value only enters addedCards and CardsValue once its show animation finishes. ClearCards
 * resets the value at once and sends the cards out one by one at random intervals. LateUpdate
 * recomputes the layout every frame, overlapping cards once their total width exceeds four card
 * widths and keeping the row centred.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

// Cop cards and Jack cards - the list of card values and score (always growing except 0)
// If more than 21 then lose
public class BlackJackCardList : MonoBehaviour
{
    [SerializeField]
    private RectTransform RectTransform;
    [SerializeField]
    private HorizontalLayoutGroup Layout;
    [SerializeField]
    private BlackJackCard CardTemplate;
    [SerializeField]
    private TextMeshProUGUI Score;
    [SerializeField]
    private Animator ScoreAnimator;
    [SerializeField]
    private bool ExitUp;

    private List<BlackJackCard> cards = new List<BlackJackCard>();
    
    /// <summary>
    /// Holds only cards whose enter animation has finished, so CardsValue can lag behind the cards
    /// on screen until then.
    /// </summary>
    private List<DeckCards> addedCards = new List<DeckCards>();

    private int lastValue;
    
    private const float CardWidth = 282;
    private const float MaxListWidth = CardWidth * 4;
    /// <summary>
    /// Never rises between Initialize calls, so once cards overlap the row does not spread out
    /// again while they exit.
    /// </summary>
    private float currentMinSpacing;

    private static Action acs;

    public int CardsValue { get; private set; }

    public bool CardsBeingAdded
    {
        get
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i].IsEntering)
                {
                    return true;
                }
            }

            return false;
        }
    }

    private void Start()
    {
        Score.text = string.Empty;
        lastValue = 0;
    }

    public void Initialize()
    {
        Layout.spacing = 0;
        currentMinSpacing = 0;
    }

    public void AddCard(DeckCards card, Action callback = null)
    {
        BlackJackCard cardInstance = Instantiate(CardTemplate, transform, false);
        cards.Add(cardInstance);
        cardInstance.Initialize(card, c =>
        {
            CardAdded(c);
            callback?.Invoke();
        });
    }

    [ContextMenu("Add Random Card")]
    private void AddRandomCard()
    {
        // The integer Random.Range excludes its upper bound, giving indexes 0 to 51, which covers
        // all 52 DeckCards values.
        AddCard((DeckCards)UnityEngine.Random.Range(0, 52), () => { });
    }

    [ContextMenu("Clear Cards")]
    public void ClearCards()
    {
        StartCoroutine(ClearCardsCoroutine());
    }

    private IEnumerator ClearCardsCoroutine()
    {
        // The copy is taken before clearing, so cards added while this coroutine runs are not sent
        // out with the old ones.
        var clearingCards = new List<BlackJackCard>(cards);
        cards.Clear();

        addedCards.Clear();
        CardsValue = 0;
        ScoreAnimator.SetBool("IsVisible", false);

        while (clearingCards.Count > 0)
        {
            var card = clearingCards.PopRandomItem();
            card.Exit(ExitUp);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.15f));
        }
    }

    private void CardAdded(BlackJackCard card)
    {
        addedCards.Add(card.CardType);

        CardsValue = addedCards.CalculateCardValues();
        Score.text = CardsValue.ToString();
        if (lastValue != CardsValue)
        {
            lastValue = CardsValue;
            ScoreAnimator.SetTrigger("Change");
        }

        // The score is revealed only after every card in the list has finished entering.
        if (!CardsBeingAdded)
        {
            ScoreAnimator.SetBool("IsVisible", true);
        }
    }

    private void LateUpdate()
    {
        if (cards.Count == 0)
        {
            return;
        }

        float totalWidth = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            totalWidth += cards[i].Width;
        }

        if (totalWidth < MaxListWidth)
        {
            Layout.spacing = 0;
        }
        else
        {
            // Spreads the excess width over the gaps as negative spacing, e.g. five cards: 1410
            // minus 1128 is 282, divided over 4 gaps gives -70.5.
            float spacing = -(totalWidth - MaxListWidth) / (cards.Count - 1);
            spacing = Mathf.Min(currentMinSpacing, spacing);
            currentMinSpacing = spacing;
            Layout.spacing = spacing;
        }

        float actualWidth = Mathf.Min(totalWidth, MaxListWidth);
        // Shifts the row left by half the width it occupies, e.g. 564 for a full 1128-wide row.
        RectTransform.anchoredPosition = new Vector2(-actualWidth * 0.5f, RectTransform.anchoredPosition.y);
    }
}
