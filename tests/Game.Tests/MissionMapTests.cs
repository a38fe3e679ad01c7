/*
 * Plays tactical missions from a new game and checks that each one starts and ends cleanly. The
 * first test fills the tactics state with each mission's id and cops and loads its scene. The
 * shared Start helper waits for the battle and presses its start button, and the turns are then
 * ended until the mission's rules decide it. The second test reaches a gang's mission through an
 * arrest's arrival hook. Each check reads only the session log written since its own logStart
 * offset. Both tests finish by returning to the main menu, so the next test begins from a settled
 * scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class MissionMapTests
    {
        private readonly GameSession session;

        public MissionMapTests(GameSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Builds the failure message for assertions: the log since logStart, plus the scene,
        /// whether the battle started, its turn and the top window. With a null battle the
        /// null-conditionals leave those fields empty, which the arrest test relies on before any
        /// battle exists.
        /// </summary>
        private string State(Battle b, int logStart)
        {
            return session.Log.ToString().Substring(logStart) + "\nscene=" + SceneManager.GetActiveScene().name + " started=" + b?.GameStarted
                + " turn=" + b?.PhaseController?.TurnNumber + " window=" + WindowManager.TopMostWindow?.name;
        }

        /// <summary>The mission's scene loads its map; its start screen is closed as its button does; the battle starts.</summary>
        private Battle Start(string scene, int logStart)
        {
            Battle battle = null;
            // The scene name is tested first, so battle stays null until the mission's scene is
            // active. Assigning battle inside the lambda lets State report it if the 3000-frame
            // wait fails.
            Assert.True(session.RunUntil(() => SceneManager.GetActiveScene().name == scene && (battle = Object.FindObjectOfType<Battle>()) != null && battle.Initialized
                && BaseWindowSingleton<TacticsStartScreen>.Instance.CompletelyOpen, 3000), State(battle, logStart));
            Assert.True(Screens.PlayLines("hold StartButton"));
            // Waits past the player phase's preparation, so the caller can act at once: select,
            // move or end turns.
            Assert.True(session.RunUntil(() => battle.GameStarted && battle.PhaseController.PlayerPhase.IsActive && !battle.PhaseController.PlayerPhase.IsPrepairing, 3000), State(battle, logStart));
            return battle;
        }

        [Fact]
        public void EveryMissionSceneStartsABattleWhoseTurnsRunToItsResult()
        {
            // Each mission as the game starts it: its id and cops in the tactics state (an assault and the station's last stand send
            // six), then its scene. Turns are ended with the end turn button until the mission's own rules decide it.
            var missions = new (string Id, string Scene, int Cops)[]
            {
                ("TACTICS0002", "Tactics0002", 2), ("TACTICS0003", "Tactics0003", 3), ("TACTICS0004", "Tactics0004", 2), ("TACTICS0005", "Tactics0005", 2),
                ("TACTICS0006", "Tactics0006", 2), ("TACTICS0007", "Tactics0007", 2), ("TIEASSAULT", "TieAssault", 6), ("SPINACHBERSERKS", "SpinachBerserks", 4),
                ("WINTERNIGHTS", "WinterNights", 4), ("WOODSMEN", "Woodsmen", 4), ("PoliceStation", "PoliceStation", 6),
            };
            // All missions run one after another in the same session, each from its own new game
            // on day 10.
            foreach (var mission in missions)
            {
                // Lets the previous mission's return or load finish first; the outcome of this
                // wait is not asserted.
                session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600);
                // Taken before the new game starts, so the log checks below see only this
                // mission's output.
                int logStart = session.Log.ToString().Length;
                Screens.StartNewGameOnDay(session, 10);
                GameManager.State.Tactics.Clear();
                GameManager.State.Tactics.Id = mission.Id;
                List<Employee> cops = GameManager.State.Employees.Employees.Where(e => !e.IsDead && !e.Injured).Take(mission.Cops).ToList();
                // Fails here if too few officers are neither dead nor injured. For example,
                // TieAssault and PoliceStation need six.
                Assert.Equal(mission.Cops, cops.Count);
                GameManager.State.Tactics.Cops.AddRange(cops);
                GameLevelManager.LoadLevel(mission.Scene);
                Battle battle = Start(mission.Scene, logStart);
                // The battleground must hold exactly the cops put into the tactics state.
                Assert.Equal(mission.Cops, battle.Battleground.Cops.Count);
                Assert.NotEmpty(battle.Battleground.Enemies);

                // Only the first bomb is handled; with none, the turn loop alone decides the
                // mission.
                TacticsBomb bomb = battle.Battleground.Bombs.FirstOrDefault();
                if (bomb != null)
                {
                    // Where a bomb waits, the selected cop walks onto it and tries to defuse it: that decides the mission.
                    Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;
                    var path = new List<CellData>();
                    // The search allows twice the cop's move distance, fills path and returns the
                    // path's cost.
                    float cost = battle.Battleground.PathFinder.Search(battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY), battle.grid.GetCellBy2DCoords(bomb.GridX, bomb.GridY),
                        cop.MaxMoveDistance * 2, false, path);
                    bool moved = false;
                    // The cost is turned into action points against the cop's move distance. The
                    // second callback sets moved, which the next wait polls for up to 1200 frames.
                    cop.FollowPath(path, PathFinder.GetActionPoints(cost, cop.MaxMoveDistance), () => { }, () => moved = true);
                    Assert.True(session.RunUntil(() => moved, 1200), State(battle, logStart));
                    // First throws when no defuse action is available, so a cop who stops short of
                    // the bomb fails the test here.
                    cop.GetActions(cop).First(a => a.ActionType == TacticsActions.DiffuseBomb && a.IsAvailable).Execute(() => { });
                    Assert.True(session.RunUntil(() => battle.GameEnded, 1200), State(battle, logStart));
                    // A defused bomb must mean success, and a failed defusal must mean failure.
                    Assert.Equal(bomb.IsDefused, battle.MissionSuccessfull);
                }
                // After a bomb the battle has already ended, so no turn is ended. Otherwise up to
                // five turns are ended, stopping early once the game ends.
                Screens.EndTurns(session, battle, 5, () => State(battle, logStart));
                // The mission must be decided within those five turns; the scene name leads the
                // failure message.
                Assert.True(battle.GameEnded, mission.Scene + State(battle, logStart));
                Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
                Assert.DoesNotContain("No slot found", session.Log.ToString().Substring(logStart));
            }
            // Loads the main menu with GameOver as its callback, leaving no game state for the
            // next test.
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1200), session.Log.ToString());
        }

        [Fact]
        public void TheGangBossArrestSendsItsCopsIntoTheGangsMission()
        {
            session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600);
            int logStart = session.Log.ToString().Length;
            Screens.StartNewGameOnDay(session, 10);
            var gang = new Gang();
            gang.Initialize("WOODSMEN");
            // The gang must be in the state's gang list before the arrest is built, since the
            // mission is sent against that gang.
            GameManager.State.Gangs.Items.Add(gang);

            // The boss case's guilty suspect, indicted, gets the gang's arrest mission; four officers sent to it arrive
            // (the base call's arrival hook, as its travel on the map ends).
            List<Employee> cops = GameManager.State.Employees.Employees.Where(e => e.IsAvailable).Take(4).ToList();
            var investigation = new Investigation("INV0006", cops[0]);
            Assert.True(investigation.IsGangBossInvestigation);
            var arrest = new GangTacticsArrest(investigation.Suspects.First(s => s.IsGuilty));
            arrest.AllocatedResources.AddRange(cops);
            // The method is looked up on Assignment, where the non-public hook is declared, and
            // invoked on the arrest with no arguments.
            typeof(Assignment).GetMethod("OnOfficersArrived", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(arrest, null);
            // No battle exists yet, so State gets null.
            Assert.True(session.RunUntil(() => WindowManager.TopMostWindow is GenericMessageWindow w && w.CompletelyOpen, 600), State(null, logStart));

            // Closing the arrival message loads the gang's scene with the officers on its map.
            WindowManager.TopMostWindow.Close();
            Battle battle = Start("Woodsmen", logStart);
            Assert.Equal("WOODSMEN", GameManager.State.Tactics.Id);
            // Compares the sequences in order: the same employees, in the order they were
            // allocated.
            Assert.Equal(cops, battle.Battleground.Cops.Select(c => ((Cop)c).EmployeeData));
            Assert.NotNull(battle.PhaseController.EnemyPhase.Leader);
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1200), session.Log.ToString());
        }
    }
}
