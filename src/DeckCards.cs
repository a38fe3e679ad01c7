using UnityEngine;
using System.Collections.Generic;

// Deck and card hierarchies related functions
public enum DeckCards
{
    /// <summary>
    /// Order matters: 13 ranks per suit from 2 to ace. Index % 13 gives the rank, and the names
    /// double as sprite names.
    /// </summary>
    C2,
    C3,
    C4,
    C5,
    C6,
    C7,
    C8,
    C9,
    C10,
    CJ,
    CQ,
    CK,
    CA,

    D2,
    D3,
    D4,
    D5,
    D6,
    D7,
    D8,
    D9,
    D10,
    DJ,
    DQ,
    DK,
    DA,

    H2,
    H3,
    H4,
    H5,
    H6,
    H7,
    H8,
    H9,
    H10,
    HJ,
    HQ,
    HK,
    HA,

    S2,
    S3,
    S4,
    S5,
    S6,
    S7,
    S8,
    S9,
    S10,
    SJ,
    SQ,
    SK,
    SA,
}

public static class DeckCardsExtensions
{
    public static bool IsAce(this DeckCards card)
    {
        // Rank position 12 is the ace in each suit block.
        return ((int) card % 13) == 12;
    }

    // Returns a value for the card e.g. 10 for jack or two for 2
    public static int GetValue(this DeckCards card)
    {
        // Convert 13 cards to numbers from 2 to 10 and 10 for J, Q, K
        int i = ((int)card % 13) + 2;
        return i < 10 ? i : 10;
    }
    
    public static int CalculateCardValues(this List<DeckCards> cards)
    {
        int value = 0;
        int acesCount = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            var card = cards[i];
            if (card.IsAce())
            {
                value += 1;
                acesCount += 1;
            }
            else
            {
                value += card.GetValue();
            }
        }

        // Aces start at 1. One is raised to 11 while the total is at most 11, so it never busts:
        // A, A, 9 is 11, then 21, and the second ace stays 1.
        while (acesCount > 0 && value <= 11)
        {
            value += 10;
            acesCount -= 1;
        }

        return value;
    }
}
