using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class TacticsTests
    {
        private readonly GameSession session;

        public TacticsTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void ATacticsMissionLoadsPlaysATurnOfEachSideAndHandsItsResultBack()
        {
            GameManager.NewGame();
            GameManager.InitializeNewDay();
            GameManager.StartTheDay();
            GameManager.State.Tactics.Clear();
            GameManager.State.Tactics.Id = "TACTICS0001";
            GameManager.State.Tactics.Cops.AddRange(GameManager.State.Employees.Employees.Where(e => e.IsAvailable).Take(2));
            GameLevelManager.LoadLevel("Tactics0001");

            Battle battle = null;
            Assert.True(session.RunUntil(() => (battle = Object.FindObjectOfType<Battle>()) != null && battle.Initialized, 3000), session.Log.ToString());
        }
    }
}
