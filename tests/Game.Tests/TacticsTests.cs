using System.Linq;
using UnityEngine;
using StandIn;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens;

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
            return session.Log + "\nunits=" + string.Join(";", b.Battleground.Units.Select(u => u.name + "@" + u.GridX + "," + u.GridY + " ap=" + u.ActionPoints + " dead=" + u.IsDead + " inj=" + u.Injury))
                + "\nstarted=" + b.GameStarted + " side=" + b.PhaseController?.CurrentSide + " turn=" + b.PhaseController?.TurnNumber
                + " window=" + WindowManager.TopMostWindow?.name + " banner=" + b.TacticsUI?.Banner.IsVisible;
        }

        private static bool Handled(Enemy e) => e.IsDead || e.IsArrested || e.IsInSafeZone || e.Injury == InjuryBodyParts.Torso;

        /// <summary>
        /// One action of the cop, as the player chooses it: a click on a visible enemy he can shoot, the radial menu's gun, the
        /// body part (torso or head) with the better chance; else a click on the nearest cell (one action point away) from which
        /// he can shoot the nearest enemy, or closer to it. False when he has nothing left to do.
        /// </summary>
        private bool Act(Battle battle, Cop cop)
        {
            PlayerBattlePhase players = battle.PhaseController.PlayerPhase;
            Assert.True(session.RunUntil(() => battle.GameEnded || (players.IsActive && !players.IsPrepairing && battle.InputManager.CanPlayerAct && !battle.TacticsUI.ModalUIVisible), 1200), State(battle));
            if (battle.GameEnded || !cop.CanExecuteActions)
            {
                return false;
            }
            if (players.SelectedUnit != cop)
            {
                Assert.True(session.RunUntil(StillCamera(battle), 600), State(battle));
                ClickCell(battle, cop.GridX, cop.GridY);
                Assert.True(session.RunUntil(() => players.SelectedUnit == cop, 60), State(battle));
            }
            Assert.True(session.RunUntil(StillCamera(battle), 600), State(battle));
            Enemy target = battle.Battleground.Enemies.OfType<Enemy>().FirstOrDefault(e => !Handled(e) && e.IsVisible && battle.Battleground.CanShoot(cop, e, cop.CurrentShotRange));
            if (target != null)
            {
                if (!Choose(session, battle, target.GridX, target.GridY, TacticsActions.Gun, () => State(battle)))
                {
                    return false;
                }
                BodyPartSelectionMenu parts = battle.TacticsUI.GetComponentInChildren<BodyPartSelectionMenu>(true);
                Assert.True(session.RunUntil(() => parts.IsVisible && parts.GetComponentsInChildren<BodyPartButton>().All(b => b.Action != null), 300), State(battle));
                session.RunUntil(() => false, 30);
                BodyPartButton part = parts.GetComponentsInChildren<BodyPartButton>().Where(b => b.BodyPart == InjuryBodyParts.Torso || b.BodyPart == InjuryBodyParts.Head).OrderByDescending(b => b.Action.Chance).First();
                part.Click();
                Assert.True(session.RunUntil(() => battle.GameEnded || cop.IsExecutingAction, 120), State(battle));
                Assert.True(session.RunUntil(() => battle.GameEnded || (!cop.IsExecutingAction && !battle.TacticsUI.ModalUIVisible), 2400), State(battle));
                return true;
            }
            Enemy goal = battle.Battleground.Enemies.OfType<Enemy>().Where(e => !Handled(e)).OrderBy(e => Mathf.Abs(e.GridX - cop.GridX) + Mathf.Abs(e.GridY - cop.GridY)).FirstOrDefault();
            if (goal == null || !cop.CanMove)
            {
                return false;
            }
            var path = new System.Collections.Generic.List<CellData>();
            CellData from = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY);
            CellData best = null;
            float bestScore = Mathf.Abs(goal.GridX - cop.GridX) + Mathf.Abs(goal.GridY - cop.GridY);
            foreach (CellData cell in battle.grid.cells.Where(c => battle.Battleground.CanUnitStopOnCell(c.PositionX, c.PositionY)))
            {
                float cost = battle.Battleground.PathFinder.Search(from, cell, cop.MaxMoveDistance, false, path);
                float score = battle.Battleground.CanShootUnitFromPosition(cop, goal, cell.PositionX, cell.PositionY) ? cost - 100f : Mathf.Abs(goal.GridX - cell.PositionX) + Mathf.Abs(goal.GridY - cell.PositionY);
                if (cost > 0 && score < bestScore)
                {
                    best = cell;
                    bestScore = score;
                }
            }
            if (best == null)
            {
                return false;
            }
            ClickCell(battle, best.PositionX, best.PositionY);
            Assert.True(session.RunUntil(() => cop.IsMoving, 60), State(battle));
            Assert.True(session.RunUntil(() => battle.GameEnded || (!cop.IsMoving && !cop.IsExecutingAction), 1200), State(battle));
            return true;
        }

        /// <summary>True when the cell is beside (x, y), with no wall between.</summary>
        private static bool Beside(Battle battle, int cellX, int cellY, int x, int y)
        {
            return Mathf.Abs(cellX - x) + Mathf.Abs(cellY - y) == 1 && Distance(battle, battle.grid.GetCellBy2DCoords(cellX, cellY), x, y) <= CellData.CellSize + 0.01f;
        }

        /// <summary>
        /// Woodsmen's win as the player plays it: the cops walk up to the gang's leader and those next to him try to arrest him until
        /// one does (a failed try raises the alarm); a cop next to him picks him up from his own radial menu and the cell the leader
        /// lies on, carries him next to the safe zone and puts him down in it. Returns early when the battle ends first.
        /// </summary>
        private void ArrestAndCarry(Battle battle)
        {
            Enemy leader = battle.PhaseController.EnemyPhase.Leader;
            CellData safe = battle.grid.cells.First(c => c.Content == CellContent.SafeZone);
            System.Func<Cop, bool> fit = c => c.CanExecuteActions && c.Injury == InjuryBodyParts.None;
            System.Func<Cop, bool> next = c => Beside(battle, c.GridX, c.GridY, leader.GridX, leader.GridY);

            var stuck = new System.Collections.Generic.HashSet<Cop>();
            for (int action = 0; action < 60 && !leader.IsArrested && !battle.GameEnded; action++)
            {
                Cop cop = battle.Battleground.Cops.OfType<Cop>().FirstOrDefault(c => fit(c) && !stuck.Contains(c));
                if (cop == null)
                {
                    EndTurns(session, battle, 1, () => State(battle));
                    stuck.Clear();
                }
                else if (next(cop))
                {
                    Select(session, battle, cop, () => State(battle));
                    Assert.True(Choose(session, battle, leader.GridX, leader.GridY, TacticsActions.Arrest, () => State(battle)), State(battle));
                    Assert.True(session.RunUntil(() => battle.GameEnded || (!cop.IsExecutingAction && !battle.TacticsUI.ModalUIVisible), 2400), State(battle));
                }
                else if (!Step(session, battle, cop, leader.GridX, leader.GridY, () => State(battle)))
                {
                    stuck.Add(cop);
                }
            }
            if (!battle.GameEnded && !battle.Battleground.Cops.OfType<Cop>().Any(c => fit(c) && next(c)))
            {
                EndTurns(session, battle, 1, () => State(battle));
            }
            Cop carrier = battle.Battleground.Cops.OfType<Cop>().FirstOrDefault(c => fit(c) && next(c));
            if (battle.GameEnded || carrier == null)
            {
                return;
            }
            Select(session, battle, carrier, () => State(battle));
            Assert.True(Choose(session, battle, carrier.GridX, carrier.GridY, TacticsActions.Carry, () => State(battle)), State(battle));
            Assert.True(session.RunUntil(() => battle.InputManager.IsChoosingCarryArea, 60), State(battle));
            // The pick-up and the put-down play their animator states to their events: no callback waits out its time.
            int logStart = session.Log.ToString().Length;
            ClickCell(battle, leader.GridX, leader.GridY);
            Assert.True(session.RunUntil(() => battle.GameEnded || (carrier.IsCarrying && !carrier.IsExecutingAction), 1200), State(battle));
            Assert.DoesNotContain("[Error]", session.Log.ToString().Substring(logStart));
            for (int action = 0; action < 12 && !battle.GameEnded && carrier.IsCarrying && !Beside(battle, carrier.GridX, carrier.GridY, safe.PositionX, safe.PositionY); action++)
            {
                if (carrier.ActionPoints == 0 || !Step(session, battle, carrier, safe.PositionX, safe.PositionY, () => State(battle)))
                {
                    EndTurns(session, battle, 1, () => State(battle));
                }
            }
            if (carrier.ActionPoints == 0)
            {
                EndTurns(session, battle, 1, () => State(battle));
            }
            if (battle.GameEnded || !carrier.IsCarrying || !carrier.CanExecuteActions)
            {
                return;
            }
            Select(session, battle, carrier, () => State(battle));
            Assert.True(Choose(session, battle, carrier.GridX, carrier.GridY, TacticsActions.PutDown, () => State(battle)), State(battle));
            Assert.True(session.RunUntil(() => battle.InputManager.IsChoosingCarryArea, 60), State(battle));
            logStart = session.Log.ToString().Length;
            ClickCell(battle, safe.PositionX, safe.PositionY);
            Assert.True(session.RunUntil(() => battle.GameEnded, 1200), State(battle));
            Assert.DoesNotContain("[Error]", session.Log.ToString().Substring(logStart));
        }

        /// <summary>A new game on that day, sending that many of its officers to the mission, whose scene is loaded.</summary>
        private void LoadMission(int day, string id, string scene, int cops)
        {
            StartNewGameOnDay(session, day);
            GameManager.State.Tactics.Clear();
            GameManager.State.Tactics.Id = id;
            GameManager.State.Tactics.Cops.AddRange(GameManager.State.Employees.Employees.Where(e => e.IsAvailable).Take(cops));
            GameLevelManager.LoadLevel(scene);
        }

        /// <summary>Once the battle's start screen is up, it is closed, until the player's first turn.</summary>
        private Battle Started()
        {
            Battle battle = null;
            Assert.True(session.RunUntil(() => (battle = Object.FindObjectOfType<Battle>()) != null && battle.Initialized && Open<TacticsStartScreen>() != null, 3000), session.Log.ToString());
            Assert.True(PlayLines("hold StartButton"));
            Assert.True(session.RunUntil(() => battle.GameStarted && battle.PhaseController.PlayerPhase.IsActive && !battle.PhaseController.PlayerPhase.IsPrepairing, 3000), State(battle));
            return battle;
        }

        [Fact]
        public void OnTheStartScreenEachOfficerTakesHisSkillsByClicksAndTheHeldStartButtonStartsTheBattleWithThem()
        {
            session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600);
            LoadMission(3, "TACTICS0001", "Tactics0001", 2);
            Battle battle = null;
            Assert.True(session.RunUntil(() => (battle = Object.FindObjectOfType<Battle>()) != null && battle.Initialized && Open<TacticsStartScreen>() != null, 3000), session.Log.ToString());
            // The skills offered to the officer shown, in the list's order; the first officer takes the second.
            System.Func<TacticsSkills[]> offered = () => Open<TacticsStartScreen>().GetComponentsInChildren<SkillButton>().Select(b => b.Skill).ToArray();
            TacticsSkills first = offered()[1];
            Assert.True(PlayLines("click SkillButtonTemplate(Clone) 2", "click UnitPortraitTemplate(Clone) 2"));
            // The second, picked by his portrait, takes the first and (then second) third, gives the first back by its slot; the start button is held.
            TacticsSkills[] second = offered();
            Assert.True(PlayLines("click SkillButtonTemplate(Clone) 1", "click SkillButtonTemplate(Clone) 2", "click Slot0", "hold StartButton"));
            Assert.True(session.RunUntil(() => battle.GameStarted, 3000), State(battle));
            Cop[] cops = battle.Battleground.Cops.OfType<Cop>().ToArray();
            Assert.Equal(new[] { first }, cops[0].Skills);
            Assert.Equal(new[] { second[2] }, cops[1].Skills);
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => SceneName == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1200), session.Log.ToString());
        }

        [Fact]
        public void WoodsmensLeaderIsArrestedCarriedToTheSafeZoneAndTheMissionWon()
        {
            session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600);
            int logStart = session.Log.ToString().Length;
            LoadMission(10, "WOODSMEN", "Woodsmen", 4);
            // A lost battle is played again, as the game offers.
            Battle battle = null;
            for (int attempt = 0; attempt < 8 && !(battle != null && battle.MissionSuccessfull); attempt++)
            {
                if (battle != null)
                {
                    Assert.True(session.RunUntil(() => Open<ConfirmationWithImageWindow>() != null, 1800), State(battle));
                    Player.Program.Call("ConfirmationWithImageWindow.OnYes");
                    session.RunUntil(() => Object.FindObjectOfType<Battle>() != battle, 1800);
                }
                battle = Started();
                ArrestAndCarry(battle);
                // When he is left where nobody fit can carry him, the battle is played out to its turn limit.
                EndTurns(session, battle, 6, () => State(battle));
            }
            Engine.MousePosition = null;
            Assert.True(battle.PhaseController.EnemyPhase.Leader.IsInSafeZone && battle.MissionSuccessfull, State(battle));
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => SceneName == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1200), session.Log.ToString());
        }

        [Fact]
        public void AStunGrenadeThrownIntoTheCircusGuardsRoomStunsThem()
        {
            session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600);
            int logStart = session.Log.ToString().Length;
            LoadMission(38, "TIEASSAULT", "TieAssault", 6);
            Battle battle = Started();

            // The cop with a stun grenade walks up to the room's door, chooses the grenade on himself and clicks where it lands, by both guards.
            Cop cop = battle.Battleground.Cops.OfType<Cop>().First(c => c.Items.Contains(TacticsItems.StunGrenade));
            Walk(session, battle, cop, 5, 2, () => State(battle));
            Select(session, battle, cop, () => State(battle));
            Assert.True(Choose(session, battle, cop.GridX, cop.GridY, TacticsActions.StunGrenade, () => State(battle)), State(battle));
            Assert.True(session.RunUntil(() => battle.InputManager.IsThrowing, 120) && session.RunUntil(StillCamera(battle), 600), State(battle));
            ClickCell(battle, 5, 5);
            Assert.True(session.RunUntil(() => cop.IsExecutingAction, 120) && session.RunUntil(() => !cop.IsExecutingAction, 1200), State(battle));
            Assert.DoesNotContain(TacticsItems.StunGrenade, cop.Items);
            Assert.All(battle.Battleground.Enemies, e => Assert.True(e.RemainingStunnedTurns > 0, State(battle)));
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => SceneName == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1200), session.Log.ToString());
        }

        [Fact]
        public void TheCommandCenterShowsTheCluesAndRetreatsFromTheBattle()
        {
            session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600);
            int logStart = session.Log.ToString().Length;
            LoadMission(3, "TACTICS0001", "Tactics0001", 2);
            Battle battle = Started();
            int failedBefore = GameManager.State.DayStats.TacticsFailed;

            // Held and let go over Map: the mission's clue screen, whose Back gives the battle its input again.
            Assert.True(session.RunUntil(() => !battle.TacticsUI.ModalUIVisible, 1200), State(battle));
            Assert.True(PlayLines("drag CommandCenter MapButton/Text") && session.RunUntil(() => Open<TacticsClueScreen>() != null, 600), State(battle));
            Assert.True(PlayLines("click TacticsClueScreen(Clone)/Content/BackButton"), State(battle));
            Assert.True(session.RunUntil(() => !battle.TacticsUI.ModalUIVisible && InputManager.CurrentMapCategory == InputMapCategories.Tactics, 600), State(battle));

            // Let go over Retreat: the battle is lost; the retry declined, the results window closed, the call failed on the map.
            Assert.True(PlayLines("drag CommandCenter RetreatButton/Text") && battle.Retreated && battle.MissionFailed, State(battle));
            Assert.True(PlayLines("click NoButton") && session.RunUntil(() => Open<TacticsResultsWindow>() != null, 1800), State(battle));
            Assert.True(PlayLines("click TacticsResultsWindow(Clone)/Content/CloseButton"), State(battle));
            Assert.True(Play(session, () => SceneName == "Map" && GameManager.State.Tactics.IsFinished, 3000), session.Log.ToString());
            Assert.False(GameManager.State.Tactics.MissionSuccessful);
            Assert.Equal(failedBefore + 1, GameManager.State.DayStats.TacticsFailed);
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => SceneName == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1200), session.Log.ToString());
        }

        [Fact]
        public void TheTacticalCallIsDispatchedItsCluesBoughtAndTheBattleWonOnThePlayersClicks()
        {
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600), session.Log.ToString());
            // The tutorials the player follows here are seen on a copy: the tests that follow see them as they were.
            TutorialSettings seen = GameSettings.Current.Tutorial;
            GameSettings.Current.Tutorial = new TutorialSettings();
            foreach (System.Reflection.PropertyInfo flag in typeof(TutorialSettings).GetProperties().Where(p => p.CanWrite))
            {
                flag.SetValue(GameSettings.Current.Tutorial, flag.GetValue(seen));
            }
            GameSettings.Current.Tutorial.TacticsCluesTutorialEnded = false;
            int logStart = session.Log.ToString().Length;
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            // Day 3 starts on the map; the clock moves on to just before the tactical call's hour.
            GameManager.NewGame();
            GameManager.InitializeNewDay(3);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(session, () => GameManager.DayStarted, 3000), session.Log.ToString());
            TacticsData data = TacticsDatabase.Instance["TACTICS0001"];
            float hours = GameUtilities.DataTimeToGameTime(data.Time) - 0.01f - GameManager.State.HoursPassed;
            GameManager.State.UpdateDay(hours / GameManager.State.DayLengthInHours * GameManager.State.ActualDayLengthInSeconds);

            // The call comes up on the call list; a click on it opens its dispatch window; two officers' cards go in and are sent.
            System.Reflection.FieldInfo call = typeof(CallListItem).GetField("call", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            CallListItem item = null;
            Assert.True(Play(session, () => (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => call.GetValue(i) is TacticsAssignment)) != null, 6000), session.Log.ToString());
            TacticsAssignment tactics = (TacticsAssignment)call.GetValue(item);
            Assert.True(Play(session, () =>
            {
                if (Object.FindObjectOfType<DispatchWindow>() == null || !Object.FindObjectOfType<DispatchWindow>().IsOpen)
                {
                    StandIn.Pointer.Click(item.gameObject);
                }
                return Open<TacticsDispatchWindow>() != null;
            }, 1200), session.Log.ToString());
            foreach (ResourceCard card in MapCardList.Instance.GetComponentsInChildren<ResourceCard>().Where(c => c.Resource is Employee e && e.Stats.IsLoyal && DispatchWindow.CurrentDispatch.CanAcceptCard(c)).Take(2).ToArray())
            {
                StandIn.Pointer.Click(card.gameObject);
            }
            Assert.Equal(2, DispatchWindow.CurrentDispatch.Resources.Count);
            Player.Program.Call("TacticsDispatchWindow.Send");
            Assert.True(tactics.OfficersSent);

            // On the way, the clues tutorial: three pieces of loot to bargain with, picked and kept.
            Assert.True(Play(session, () => Open<TacticsCluesTutorialWindow>() != null, 6000), session.Log.ToString());
            System.Collections.Generic.List<string> lootBefore = GameManager.State.Loot.ToList();
            foreach (ClueLootItem loot in Open<TacticsCluesTutorialWindow>().GetComponentsInChildren<ClueLootItem>().Take(3).ToArray())
            {
                loot.Click();
            }
            Player.Program.Call("TacticsCluesTutorialWindow.Proceed");
            Assert.True(Play(session, () => GameManager.State.Tactics.CluesTutorialLoot?.Count == 3, 600), session.Log.ToString());
            string[] tutorialLoot = GameManager.State.Tactics.CluesTutorialLoot.ToArray();

            // On arrival the clue screen: an informant whose price the player holds is bought from, his clue read; Go.
            Assert.True(Play(session, () => Open<TacticsClueScreen>() != null, 6000), session.Log.ToString());
            int informant = System.Array.FindIndex(data.LootBargains, l => GameManager.State.Loot.Contains(l)) + 1;
            TacticsInformantCard informantCard = Open<TacticsClueScreen>().GetComponentsInChildren<TacticsInformantCard>().First(c => c.Index == informant);
            informantCard.Click();
            Assert.True(Play(session, () => Open<TacticsClueBuyWindow>() != null, 600), session.Log.ToString());
            Player.Program.Call("TacticsClueBuyWindow.Buy");
            Assert.True(Play(session, () => Open<TacticsClueWindow>() != null, 1200), session.Log.ToString());
            Assert.True(GameManager.State.Tactics.IsClueBought(informant));
            Assert.True(StandIn.Pointer.Click("TacticsClueWindow(Clone)/Content/CloseButton"));
            Assert.True(Play(session, () => Open<TacticsClueScreen>() != null && Object.FindObjectOfType<TacticsClueWindow>()?.IsOpen != true, 1200), session.Log.ToString());
            Player.Program.Call("TacticsClueScreen.Go");

            // The battle: the player's turns, on his clicks, until it is won; a lost one is retried.
            Battle battle = null;
            for (int attempt = 0; attempt < 6 && !(battle != null && battle.MissionSuccessfull); attempt++)
            {
                Assert.True(session.RunUntil(() => (battle = Object.FindObjectOfType<Battle>()) != null && battle.Initialized && !battle.GameEnded, 3000), session.Log.ToString());
                Assert.Equal(2, battle.Battleground.Cops.Count);
                Assert.True(session.RunUntil(() => Open<TacticsStartScreen>() != null, 600), session.Log.ToString());
                Assert.True(PlayLines("hold StartButton"));
                PlayerBattlePhase players = battle.PhaseController.PlayerPhase;
                Assert.True(session.RunUntil(() => battle.GameStarted && players.IsActive && !players.IsPrepairing, 3000), State(battle));
                while (!battle.GameEnded)
                {
                    foreach (Cop cop in battle.Battleground.Cops.OfType<Cop>().ToArray())
                    {
                        while (Act(battle, cop))
                        {
                        }
                    }
                    if (!battle.GameEnded)
                    {
                        battle.TacticsUI.EndTurn.OnButtonDown();
                        Assert.True(session.RunUntil(() => battle.GameEnded || battle.PhaseController.EnemyPhase.IsActive, 600), State(battle));
                        battle.TacticsUI.EndTurn.OnButtonUp();
                        Assert.True(session.RunUntil(() => battle.GameEnded || (players.IsActive && !players.IsPrepairing), 6000), State(battle));
                    }
                }
                if (battle.MissionFailed)
                {
                    Assert.True(session.RunUntil(() => Open<ConfirmationWithImageWindow>() != null, 1800), State(battle));
                    Player.Program.Call("ConfirmationWithImageWindow.OnYes");
                    session.RunUntil(() => Object.FindObjectOfType<Battle>() != battle, 1800);
                }
            }
            Engine.MousePosition = null;
            Assert.True(battle.MissionSuccessfull, State(battle));

            // The victory banner, the results window closed as its button does; the call is finished on the map.
            Assert.True(session.RunUntil(() => Open<TacticsResultsWindow>() != null, 1800), State(battle));
            Player.Program.Call("TacticsResultsWindow.Close");
            Assert.True(Play(session, () => SceneName == "Map" && tactics.IsCallFinished, 3000), State(battle) + " scene=" + SceneName);
            Assert.Equal(0, GameManager.State.DayStats.TacticsFailed);
            // The tutorial's loot was lent: once the tutorial has ended, the player holds of it only what he held before.
            Assert.All(tutorialLoot, l => Assert.Equal(lootBefore.Count(x => x == l), GameManager.State.Loot.Count(x => x == l)));
            Assert.False(session.Log.ToString().Substring(logStart).Contains("[Exception]"), session.Log.ToString().Substring(logStart));

            // Back to the main menu for the tests that follow.
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && Object.FindObjectOfType<MainMenu>() != null && !ScreenFade.IsFading, 1800), session.Log.ToString());
            GameSettings.Current.Tutorial = seen;
        }

        [Fact]
        public void OnArrivalAtTactics0002ItsClueScreenShowsItsMapAndTheHintsOfAnInformantBoughtFrom()
        {
            TutorialSettings seen = NewGameOnTheMap(session, 7);
            int logStart = session.Log.ToString().Length;
            // Two officers sent to the mission arrive (the call's arrival hook, as its travel on the map ends); the arrival message is read.
            var call = new TacticsAssignment(TacticsDatabase.Instance["TACTICS0002"]);
            call.AllocatedResources.AddRange(GameManager.State.Employees.Employees.Where(e => e.IsAvailable).Take(2));
            typeof(Assignment).GetMethod("OnOfficersArrived", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(call, null);
            Assert.True(Play(session, () => Open<TacticsClueScreen>() != null, 1200), session.Log.ToString());
            TacticalMapWithClues map = Open<TacticsClueScreen>().GetComponentInChildren<TacticalMapWithClues>();
            Assert.NotNull(map);
            Assert.DoesNotContain("Error loading tactics map", session.Log.ToString().Substring(logStart));

            // The third informant is paid in money: his offer is turned down by its close, without the money (Buy refused) and
            // with it; then bought, once his clue is read his hints show on the map.
            TacticsInformantCard third = Open<TacticsClueScreen>().GetComponentsInChildren<TacticsInformantCard>().First(c => c.Index == 3);
            GameManager.State.Jack.Money = 0;
            for (int paid = 0; paid < 2; paid++, GameManager.State.Jack.EarnMoney(TacticsDatabase.Instance["TACTICS0002"].MoneyBargains[2]))
            {
                third.Click();
                Assert.True(Play(session, () => Open<TacticsClueBuyWindow>() != null, 600), session.Log.ToString());
                Assert.Equal(paid == 1, Open<TacticsClueBuyWindow>().transform.Find("Content/BuyButton").GetComponent<Button>().interactable);
                Assert.True(StandIn.Pointer.Click("TacticsClueBuyWindow(Clone)/Content/CloseButton"));
                Assert.True(Play(session, () => Open<TacticsClueScreen>()?.HasFocus == true, 600), session.Log.ToString());
                Assert.False(GameManager.State.Tactics.IsClueBought(3));
            }
            Assert.All(map.GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("Hint")), i => Assert.False(i.enabled));
            third.Click();
            Assert.True(Play(session, () => Open<TacticsClueBuyWindow>() != null, 600), session.Log.ToString());
            Player.Program.Call("TacticsClueBuyWindow.Buy");
            Assert.True(Play(session, () => Open<TacticsClueWindow>() != null, 1200), session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("TacticsClueWindow(Clone)/Content/CloseButton"));
            Assert.True(Play(session, () => Open<TacticsClueScreen>() != null && map.transform.Find("Hint3").GetComponent<Image>().enabled, 1200), session.Log.ToString());
            Assert.False(map.transform.Find("Hint1").GetComponent<Image>().enabled);
            BackToTheMainMenu(session, seen);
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
            Assert.True(PlayLines("hold StartButton"));
            PlayerBattlePhase players = null;
            Assert.True(session.RunUntil(() => battle.GameStarted && (players = battle.PhaseController.PlayerPhase).IsActive && !players.IsPrepairing && players.SelectedUnit != null, 3000), State(battle));

            // The player's click on a free cell: the input manager finds the path and the selected cop follows it.
            Cop cop = players.SelectedUnit;
            CellData to = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY + 2);
            Assert.True(session.RunUntil(StillCamera(battle), 600), State(battle));
            Screens.ClickCell(battle, to.PositionX, to.PositionY);
            Assert.True(session.RunUntil(() => cop.IsMoving, 60), State(battle));
            Assert.True(session.RunUntil(() => !cop.IsMoving, 1200), State(battle));
            Assert.Equal(to.PositionY, cop.GridY);
            Assert.Equal(to.PositionWorldSpace3D, cop.transform.position);
            Engine.MousePosition = null;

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
