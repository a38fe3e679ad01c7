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

        private string Dbg(Battle b)
        {
            return session.Log.ToString() + "\nstarted=" + b.GameStarted + " intro=" + b.CameraController.DoingIntro + " side=" + b.PhaseController?.CurrentSide
                + " pActive=" + b.PhaseController?.PlayerPhase.IsActive + " prep=" + b.PhaseController?.PlayerPhase.IsPrepairing + " sel=" + b.PhaseController?.PlayerPhase.SelectedUnit
                + " banner=" + b.TacticsUI?.Banner.IsVisible + " modal=" + b.TacticsUI?.ModalUIVisible + " win=" + WindowManager.AnyWindowOpen + " zoomed=" + b.CameraController.IsZoomedOut;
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
            Assert.Equal(2, battle.Battleground.Cops.Count);
            Assert.Equal(2, battle.Battleground.Enemies.Count);

            // The start screen's continue button closes it; the intro runs and the first player turn starts.
            Assert.True(session.RunUntil(() => BaseWindowSingleton<TacticsStartScreen>.Instance.CompletelyOpen, 600), session.Log.ToString());
            BaseWindowSingleton<TacticsStartScreen>.Instance.Close();
            PlayerBattlePhase players = null;
            Assert.True(session.RunUntil(() => battle.GameStarted && (players = battle.PhaseController.PlayerPhase).IsActive && !players.IsPrepairing && players.SelectedUnit != null, 3000), Dbg(battle));
            Assert.True(false, session.Log.ToString());
        }
    }
}
