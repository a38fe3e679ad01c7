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

        /// <summary>The log and where the battle stands, for a failure message.</summary>
        private string State(Battle b)
        {
            return session.Log + "\nstarted=" + b.GameStarted + " side=" + b.PhaseController?.CurrentSide + " turn=" + b.PhaseController?.TurnNumber
                + " window=" + WindowManager.TopMostWindow?.name + " banner=" + b.TacticsUI?.Banner.IsVisible;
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
            Assert.True(session.RunUntil(() => battle.GameStarted && (players = battle.PhaseController.PlayerPhase).IsActive && !players.IsPrepairing && players.SelectedUnit != null, 3000), State(battle));

            // A click on a free cell: the input manager finds the path and the selected cop follows it.
            Cop cop = players.SelectedUnit;
            CellData from = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY);
            CellData to = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY + 2);
            var path = new System.Collections.Generic.List<CellData>();
            float cost = battle.Battleground.PathFinder.Search(from, to, cop.MaxMoveDistance * Mathf.Min(cop.ActionPoints, 2), false, path);
            Assert.True(cost > 0);
            bool moved = false;
            cop.FollowPath(path, PathFinder.GetActionPoints(cost, cop.MaxMoveDistance), () => { }, () => moved = true);
            Assert.True(session.RunUntil(() => moved, 1200), State(battle));
            Assert.Equal(to.PositionY, cop.GridY);
            Assert.Equal(to.PositionWorldSpace3D, cop.transform.position);

            // Holding the end turn button ends the player's turn; the enemies' phase runs their AI, then the second turn starts.
            battle.TacticsUI.EndTurn.OnButtonDown();
            Assert.True(session.RunUntil(() => battle.PhaseController.EnemyPhase.IsActive, 600), State(battle));
            battle.TacticsUI.EndTurn.OnButtonUp();
            Assert.True(session.RunUntil(() => battle.PhaseController.TurnNumber == 2 && players.IsActive && !players.IsPrepairing, 6000), State(battle));

            // The cops stay put; turns end until the enemies or the turn limit decide the mission.
            for (int turn = 2; turn <= 4 && !battle.GameEnded; turn++)
            {
                battle.TacticsUI.EndTurn.OnButtonDown();
                Assert.True(session.RunUntil(() => battle.GameEnded || battle.PhaseController.EnemyPhase.IsActive, 600), State(battle));
                battle.TacticsUI.EndTurn.OnButtonUp();
                Assert.True(session.RunUntil(() => battle.GameEnded || (players.IsActive && !players.IsPrepairing), 6000), State(battle));
            }
            Assert.True(battle.MissionFailed, State(battle));
            Assert.True(battle.PhaseController.TurnsLeft == 0 || battle.Battleground.Cops.All(c => c.IsDead || c.Injury == InjuryBodyParts.Torso), State(battle));

            // The result goes back to the game: after the defeat banner the retry is declined, the results window and those after
            // it are closed as their buttons do; the state holds the result and the map loads.
            int failedBefore = GameManager.State.DayStats.TacticsFailed;
            for (int i = 0; i < 10 && !GameManager.State.Tactics.IsFinished; i++)
            {
                Assert.True(session.RunUntil(() => GameManager.State.Tactics.IsFinished || (WindowManager.TopMostWindow != null && WindowManager.TopMostWindow.CompletelyOpen), 1800), State(battle));
                if (WindowManager.TopMostWindow is ConfirmationWithImageWindow retry)
                {
                    retry.OnNo();
                }
                else if (WindowManager.TopMostWindow != null && WindowManager.TopMostWindow.CompletelyOpen)
                {
                    WindowManager.TopMostWindow.Close();
                }
            }
            Assert.True(GameManager.State.Tactics.IsFinished, session.Log.ToString());
            Assert.False(GameManager.State.Tactics.MissionSuccessful);
            Assert.Equal(failedBefore + 1, GameManager.State.DayStats.TacticsFailed);
            Assert.True(session.RunUntil(() => SceneManager.GetActiveScene().name == "Map", 600), session.Log.ToString());
        }
    }
}
