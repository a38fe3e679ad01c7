/*
 * Builds an investigation from the first investigation entry and the first available employee and
 * checks it. With intelligence 2 the officer finds four distinct clues, all between 1 and 5, and
 * is listed among the cops; with 3 he finds five.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class InvestigationTests
    {
        public InvestigationTests(GameSession session)
        {
            GameManager.NewGame();
            GameManager.InitializeNewDay();
            GameManager.StartTheDay();
        }

        [Fact]
        public void AnInvestigationStartsWithTheCluesTheOfficersIntelligenceFinds()
        {
            Employee officer = GameManager.State.Employees.Employees.First(e => e.IsAvailable);
            string id = InvestigationDatabase.Instance.Items[0].Id;

            officer.Stats.Intelligence = 2;
            Investigation investigation = new Investigation(id, officer);
            Assert.Equal(4, investigation.Clues.Distinct().Count());
            Assert.All(investigation.Clues, clue => Assert.InRange(clue, 1, 5));
            // Sorted suspect versions must run 1, 2, …, n for n suspects, with no gap or repeat.
            Assert.Equal(Enumerable.Range(1, investigation.Suspects.Count), investigation.Suspects.Select(s => s.Version).OrderBy(v => v));
            Assert.Contains(officer.Id, investigation.Cops.AllCopsIds);

            // One more point of intelligence gives a fifth distinct clue; with the 1 to 5 range,
            // that covers every value.
            officer.Stats.Intelligence = 3;
            Assert.Equal(5, new Investigation(id, officer).Clues.Distinct().Count());
        }
    }
}
