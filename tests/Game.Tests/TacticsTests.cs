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
                + " banner=" + b.TacticsUI?.Banner.IsVisible + " modal=" + b.TacticsUI?.ModalUIVisible + " win=" + WindowManager.AnyWindowOpen + " zoomed=" + b.CameraController.IsZoomedOut + " exec=" + b.PhaseController?.PlayerPhase.AnyUnitExecutingAction + " endTurnPressed=" + b.TacticsUI?.EndTurn.IsPressed + " endTurnActive=" + b.TacticsUI?.EndTurn.isActiveAndEnabled + " " + string.Join(",", b.Battleground?.Units.Select(u => u.name + ":" + u.IsMoving + u.IsExecutingAction + u.ActionPoints) ?? new string[0]);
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

            // A click on a free cell: the input manager finds the path and the selected cop follows it.
            Cop cop = players.SelectedUnit;
            CellData from = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY);
            CellData to = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY + 2);
            var path = new System.Collections.Generic.List<CellData>();
            float cost = battle.Battleground.PathFinder.Search(from, to, cop.MaxMoveDistance * Mathf.Min(cop.ActionPoints, 2), false, path);
            Assert.True(cost > 0);
            bool moved = false;
            cop.FollowPath(path, PathFinder.GetActionPoints(cost, cop.MaxMoveDistance), () => { }, () => moved = true);
            Assert.True(session.RunUntil(() => moved, 1200), Dbg(battle));
            Assert.Equal(to.PositionY, cop.GridY);
            Assert.Equal(to.PositionWorldSpace3D, cop.transform.position);

            // Holding the end turn button ends the player's turn; the enemies' phase runs their AI, then the second turn starts.
            battle.TacticsUI.EndTurn.OnButtonDown();
            Assert.True(session.RunUntil(() => battle.PhaseController.EnemyPhase.IsActive, 600), Dbg(battle));
            battle.TacticsUI.EndTurn.OnButtonUp();
            Assert.True(session.RunUntil(() => battle.PhaseController.TurnNumber == 2 && players.IsActive && !players.IsPrepairing, 6000), Dbg(battle));

            // Each turn every cop that can shoot an enemy fires at its torso (the radial menu's gun, then the body part), then the
            // turn ends; the mission ends with a result (at the latest when its turns run out).
            for (int turn = 0; turn < 12 && !battle.GameEnded; turn++)
            {
                foreach (Cop shooter in battle.Battleground.Cops.Cast<Cop>().Where(c => c.CanShootAtAll && c.HasActionPoints).ToList())
                {
                    Enemy target = battle.Battleground.Enemies.Cast<Enemy>().FirstOrDefault(e => !e.IsDead && e.Injury != InjuryBodyParts.Torso && battle.Battleground.CanShoot(shooter, e, shooter.CurrentShotRange));
                    TacticsAction gun = target == null ? null : shooter.GetActions(target).FirstOrDefault(a => a.ActionType == TacticsActions.Gun && a.IsEnabled);
                    if (gun == null || battle.GameEnded)
                    {
                        continue;
                    }
                    players.SelectUnit(shooter);
                    bool shot = false;
                    gun.SubActions.First(a => a.ActionType == TacticsActions.ShootTorso).Execute(() => shot = true);
                    Assert.True(session.RunUntil(() => shot && !players.AnyUnitExecutingAction, 1200), Dbg(battle));
                }
                if (battle.GameEnded)
                {
                    break;
                }
                int next = battle.PhaseController.TurnNumber + 1;
                battle.TacticsUI.EndTurn.OnButtonDown();
                Assert.True(session.RunUntil(() => battle.GameEnded || battle.PhaseController.EnemyPhase.IsActive, 600), Dbg(battle));
                battle.TacticsUI.EndTurn.OnButtonUp();
                Assert.True(session.RunUntil(() => battle.GameEnded || (battle.PhaseController.TurnNumber == next && players.IsActive && !players.IsPrepairing), 6000), Dbg(battle));
            }
            Assert.True(battle.GameEnded);
            Assert.True(false, Dbg(battle) + " won=" + battle.MissionSuccessfull + " turn=" + battle.PhaseController.TurnNumber);
        }
    }
}
