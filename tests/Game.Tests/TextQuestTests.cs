/*
 * Exercises text-quest options against a freshly started game day. The constructor starts a new
 * game, then initialises and starts the day. It takes the first available employee, empties their
 * inventory, and builds a quest from the first of today's crimes that is not a false alarm. Each
 * test wraps hand-made option data in a TextQuestOption and checks eligibility, success chance and
 * what choosing does to the employee.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class TextQuestTests
    {
        private readonly Employee cop;
        private readonly TextQuest quest;

        public TextQuestTests(GameSession session)
        {
            GameManager.NewGame();
            GameManager.InitializeNewDay();
            GameManager.StartTheDay();
            cop = GameManager.State.Employees.Employees.First(e => e.IsAvailable);
            // Emptying the inventory lets each test decide exactly which items the employee holds,
            // which the whole-list comparison after choosing relies on.
            cop.Items.Clear();
            quest = new TextQuest(GameManager.State.Crimes.GetTodayCrimes().First(c => !c.IsFalseAlarm));
        }

        [Fact]
        public void ATaserOptionNeedsACartridgeAndSpendsOnlyTheCartridge()
        {
            var data = new TextQuestOptionData { Item = TacticsItems.Taser, Characteristic = Characteristics.None, SuccessResult = CrimeResults.End13 };
            var option = new TextQuestOption(quest, data, TextQuestOptions.A);

            cop.Items.Add(TacticsItems.Taser);
            Assert.False(option.CanCopChoose(cop));
            cop.Items.Add(TacticsItems.TaserCartridge);
            Assert.True(option.CanCopChoose(cop));

            option.Choose(cop);
            // Choosing spends the cartridge but keeps the taser itself.
            Assert.Equal(new[] { TacticsItems.Taser }, cop.Items);
            Assert.True(option.IsSuccessful);
            Assert.Equal(CrimeResults.End13, option.Result);
        }

        [Fact]
        public void AnOptionWithoutACharacteristicAlwaysSucceedsAndItsInjuryIsApplied()
        {
            var data = new TextQuestOptionData { Characteristic = Characteristics.None, SuccessQuestId = "QUEST_NEXT", SuccessInjury = CrimeResultInjury.Dead };
            var option = new TextQuestOption(quest, data, TextQuestOptions.B);

            Assert.Equal(100f, option.GetSuccessChance(cop));
            option.Choose(cop);

            Assert.Equal("QUEST_NEXT", option.ResultQuestId);
            Assert.True(cop.IsDead);
        }
    }
}
