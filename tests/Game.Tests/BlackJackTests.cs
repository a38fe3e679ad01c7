/*
 * Checks hand totals from CalculateCardValues, each case pairing an expected total with cards: a
 * blackjack, two aces with a nine, a bust, and an ace counted as one.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class BlackJackTests
    {
        [Theory]
        [InlineData(21, DeckCards.HA, DeckCards.SK)]
        [InlineData(21, DeckCards.CA, DeckCards.DA, DeckCards.H9)]
        [InlineData(12, DeckCards.CA, DeckCards.DA)]
        [InlineData(25, DeckCards.SK, DeckCards.HQ, DeckCards.C5)]
        [InlineData(14, DeckCards.SA, DeckCards.HK, DeckCards.C3)]
        public void AcesCountElevenOnlyWhileTheHandStaysAtMostTwentyOne(int value, params DeckCards[] hand)
        {
            // For SA, HK, C3, an ace worth 11 gives 24, so it counts 1, giving 14.
            Assert.Equal(value, new List<DeckCards>(hand).CalculateCardValues());
        }
    }
}
