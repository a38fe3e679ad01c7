/*
 * Hires a candidate from a fresh day's shop list and checks the roster, the hire day, the price
 * paid and the list.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class HiringTests
    {
        public HiringTests(GameSession session)
        {
            GameManager.NewGame();
            GameManager.InitializeNewDay();
        }

        [Fact]
        public void HiringACandidateFromTheShopAddsTheOfficerForTheirPriceOnce()
        {
            CandidateCollection candidates = GameManager.State.Employees.Candidates;
            candidates.RefreshListIfNeeded();
            Assert.NotEmpty(candidates.Candidates);
            // Every candidate on the list starts out off the roster.
            Assert.All(candidates.Candidates, c => Assert.False(GameManager.State.Employees.Contains(c.Id)));

            Employee candidate = candidates.Candidates[0];
            Assert.True(candidate.TabsPrice > 0);
            // Tabs are set to the price plus 5, so a single charge leaves exactly 5.
            GameManager.State.Jack.Tabs = candidate.TabsPrice + 5;
            candidates.Hire(candidate, true);
            // Hiring the same candidate a second time must neither charge again nor add a
            // duplicate, so the tabs stay at 5.
            candidates.Hire(candidate, true);

            Assert.True(GameManager.State.Employees.Contains(candidate.Id));
            Assert.Equal(GameManager.State.Day, candidate.HireDay);
            Assert.Equal(5, GameManager.State.Jack.Tabs);
            Assert.DoesNotContain(candidate, candidates.Candidates);
        }
    }
}
