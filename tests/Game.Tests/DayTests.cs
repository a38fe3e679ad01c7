/*
 * Checks that a new game starts at day 0 and that, once its first day is initialized and started,
 * it is day 1. It also checks that today's crimes and the available officers are non-empty and all
 * have ids known to the crime and employee databases.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so tests sharing the static
    /// GameManager state never run at once.
    /// </summary>
    [Collection("Game")]
    public class DayTests
    {
        [Fact]
        public void ANewGameBringsTheFirstDaysCrimesAndOfficersFromTheDatabases()
        {
            GameManager.NewGame();
            Assert.Equal(0, GameManager.State.Day);

            GameManager.InitializeNewDay();
            GameManager.StartTheDay();

            Assert.Equal(1, GameManager.State.Day);
            var crimes = GameManager.State.Crimes.GetTodayCrimes();
            Assert.NotEmpty(crimes);
            Assert.All(crimes, c => Assert.True(CrimeDatabase.Instance.ContainsId(c.Id)));
            // Only officers marked available count as on shift.
            var onShift = GameManager.State.Employees.Employees.Where(e => e.IsAvailable).ToList();
            Assert.NotEmpty(onShift);
            Assert.All(onShift, e => Assert.True(EmployeeDatabase.Instance.ContainsId(e.Id)));
        }
    }
}
