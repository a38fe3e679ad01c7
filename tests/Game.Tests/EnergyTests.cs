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
            Employee cop = GameManager.State.Employees.Employees.First(e => e.CharacterPreset != 6);
            cop.FatigueMultiplier = 2;
            int full = GameParametersDatabase.Instance.EmployeeMaxEnergy;
            cop.Stats.Energy = full;

            cop.ConsumeEnergy(1);
            Assert.Equal(full - 2, cop.Stats.Energy);
            cop.ConsumeEnergy(1, true);
            Assert.Equal(full - 3, cop.Stats.Energy);

            cop.CanGetTired = false;
            cop.ConsumeEnergy(1);
            Assert.Equal(full - 3, cop.Stats.Energy);

            cop.CanGetTired = true;
            cop.ConsumeEnergy(full * 2);
            Assert.Equal(1, cop.Stats.Energy);
        }
    }
}
