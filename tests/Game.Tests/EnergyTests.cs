/*
 * Checks an employee's energy, professionalism and happiness rules on a fresh game's first day.
 * The constructor starts a new game and day before each test, because xUnit builds the class anew
 * for every test. The "Game" collection shares one running GameSession, and its tests run one at a
 * time.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class EnergyTests
    {
        public EnergyTests(GameSession session)
        {
            GameManager.NewGame();
            GameManager.InitializeNewDay();
        }

        [Fact]
        public void FatigueMultipliesTheDaysDrainButNotTheEndOfDayDrain()
        {
            // Takes the first employee whose CharacterPreset is not 6; First throws if the roster
            // has no such employee.
            Employee cop = GameManager.State.Employees.Employees.First(e => e.CharacterPreset != 6);
            cop.FatigueMultiplier = 2;
            int full = GameParametersDatabase.Instance.EmployeeMaxEnergy;
            cop.Stats.Energy = full;

            // With a FatigueMultiplier of 2, a drain of 1 costs 2, so the energy goes from full to
            // full - 2.
            cop.ConsumeEnergy(1);
            Assert.Equal(full - 2, cop.Stats.Energy);
            // The true flag marks the end-of-day drain, which ignores the multiplier, so the
            // energy drops by exactly 1 to full - 3.
            cop.ConsumeEnergy(1, true);
            Assert.Equal(full - 3, cop.Stats.Energy);

            // With CanGetTired off, no energy is drained at all.
            cop.CanGetTired = false;
            cop.ConsumeEnergy(1);
            Assert.Equal(full - 3, cop.Stats.Energy);

            cop.CanGetTired = true;
            // A drain of twice the maximum stops at 1, not at zero or below.
            cop.ConsumeEnergy(full * 2);
            Assert.Equal(1, cop.Stats.Energy);
        }

        [Fact]
        public void ProfessionalismStepsAddUpAsLevelUpPointsAndHappinessStaysChangeable()
        {
            Employee cop = GameManager.State.Employees.Employees.First(e => e.CharacterPreset != 6);
            int step = GameParametersDatabase.Instance.LevelUpProfessionalism;
            // Starts exactly on a step boundary with no points, so each later gain of a whole step
            // crosses exactly one boundary.
            cop.Stats.SetProfessionalism(step);
            cop.Stats.LevelUpPoints = 0;

            // Points not yet spent stay when the next step is crossed.
            cop.Stats.GainProfessionalism(step);
            cop.Stats.GainProfessionalism(step);
            Assert.Equal(2, cop.Stats.LevelUpPoints);
            // A gain of 1 reaches no new boundary, so the point count stays at 2.
            cop.Stats.GainProfessionalism(1);
            Assert.Equal(2, cop.Stats.LevelUpPoints);

            // An ordinary change stops at the top and the next one still moves it.
            cop.Stats.Happiness = 5;
            // Happiness from 5 plus 20 is capped at 10; the -2 that follows gives 8.
            cop.Stats.ChangeHappiness(20);
            Assert.Equal(10, cop.Stats.Happiness);
            cop.Stats.ChangeHappiness(-2);
            Assert.Equal(8, cop.Stats.Happiness);
        }
    }
}
