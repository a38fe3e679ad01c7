/*
 * Checks how TextDatabase.Localize falls back when a text is missing in the current language,
 * switching languages inside a try block.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class TextTests
    {
        public TextTests(GameSession session)
        {
        }

        [Fact]
        public void TextsMissingInTheChosenLanguageFallBackToTheFirstOne()
        {
            Assert.Equal("New Game", TextDatabase.Localize("NewGame"));
            Assert.Equal(string.Empty, TextDatabase.Localize("NoSuchTextId"));
            try
            {
                TextDatabase.Instance.ApplyLanguageChange(SystemLanguage.German);
                Assert.Equal(SystemLanguage.German, TextDatabase.Instance.CurrentLanguage);
                Assert.Equal("New Game", TextDatabase.Localize("NewGame"));
                // With the second argument false the fallback is skipped, so a text absent in
                // German comes back empty.
                Assert.Equal(string.Empty, TextDatabase.Localize("NewGame", false));
                // A system language the game has no texts for falls back to the first one.
                TextDatabase.Instance.ApplyLanguageChange(SystemLanguage.ChineseSimplified);
                Assert.Equal(SystemLanguage.English, TextDatabase.Instance.CurrentLanguage);
            }
            finally
            {
                // Restores English even when an assertion fails, because TextDatabase.Instance
                // outlives this test and other tests expect English texts.
                TextDatabase.Instance.ApplyLanguageChange(SystemLanguage.English);
            }
        }
    }
}
