using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the player sees and clicks, for the tests that play through the game's screens.</summary>
    public static class Screens
    {
        public static string SceneName => SceneManager.GetActiveScene().name;

        /// <summary>The window of that type, once it is completely open.</summary>
        public static T Open<T>() where T : BaseWindow
        {
            T window = Object.FindObjectOfType<T>();
            return window != null && window.CompletelyOpen ? window : null;
        }

        /// <summary>The player clicks that button of the open window of that type (its path below the window); false when it isn't there.</summary>
        public static bool Press<T>(string button) where T : Component
        {
            return Press(Object.FindObjectOfType<T>(), button);
        }

        /// <summary>The player clicks that button of the window (its path below the window); false when it isn't there.</summary>
        public static bool Press(Component window, string button)
        {
            Transform target = window == null ? null : window.transform.Find(button);
            if (target == null || !target.gameObject.activeInHierarchy)
            {
                return false;
            }
            StandIn.Pointer.Click(target.gameObject);
            return true;
        }

        /// <summary>The text quest's confirm button, clicked where it takes the click (the panel the quest shows).</summary>
        public static void ConfirmTextQuest()
        {
            Button confirm = Object.FindObjectOfType<TextQuestWindow>()?.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "ConfirmButton" && b.interactable);
            if (confirm != null)
            {
                StandIn.Pointer.Click(confirm.gameObject);
            }
        }

        /// <summary>
        /// At an open level-up window, its next button once the window lets it be pressed, else a click on a stat that can still
        /// rise (the window's officer spends his points; an awarded point rises by itself).
        /// </summary>
        public static void SpendLevelUpPoints()
        {
            CopLevelUpWindow levelUp = Open<CopLevelUpWindow>();
            if (levelUp != null)
            {
                if (((Button)typeof(CopLevelUpWindow).GetField("NextButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(levelUp)).interactable)
                {
                    StandIn.Pointer.Click(levelUp.transform.Find("Content/NextButton").gameObject);
                }
                else if (levelUp.IsInteractive)
                {
                    EmployeeStats stat = levelUp.GetComponentsInChildren<EmployeeStats>().FirstOrDefault(s => s.Points < 3);
                    if (stat != null)
                    {
                        Click(stat);
                    }
                }
            }
        }

        /// <summary>The mouse moved onto a cell of the battle map, where the battle's camera shows it, and clicked there.</summary>
        public static void ClickCell(Battle battle, int x, int y)
        {
            // The player sees where the cell is once the camera has come to rest.
            for (int i = 0, still = 0; i < 600 && still < 40; i++)
            {
                Vector3 before = battle.CameraController.transform.position;
                StandIn.Engine.Frame();
                still = battle.CameraController.transform.position == before ? still + 1 : 0;
            }
            Vector3 p = battle.CameraController.GameCamera.WorldToScreenPoint(battle.grid.GetCellBy2DCoords(x, y).PositionWorldSpace3D);
            Xunit.Assert.True(PlayLines(System.FormattableString.Invariant($"mouse {p.x} {p.y}"), "click"), StandIn.Engine.LogWriter.ToString());
        }

        /// <summary>True once the battle's camera has stopped moving (it follows the selected cop), so a cell stays where the player sees it.</summary>
        public static System.Func<bool> StillCamera(Battle battle)
        {
            Vector3 last = new Vector3(float.NaN, 0f, 0f);
            return () =>
            {
                Vector3 now = battle.CameraController.transform.position;
                bool still = now == last;
                last = now;
                return still;
            };
        }

        /// <summary>True when the battle's camera shows the cell on the screen.</summary>
        public static bool OnScreen(Battle battle, int x, int y)
        {
            Vector3 p = battle.CameraController.GameCamera.WorldToScreenPoint(battle.grid.GetCellBy2DCoords(x, y).PositionWorldSpace3D);
            return p.x > 0f && p.x < Screen.width && p.y > 0f && p.y < Screen.height;
        }

        /// <summary>
        /// Once the player can act, the cop is selected and the camera rests on him: a click on him where the camera shows him, else
        /// Tab (the next cop, whom the camera turns to) until he is the one selected and shown.
        /// </summary>
        public static void Select(GameSession session, Battle battle, Cop cop, System.Func<string> state)
        {
            PlayerBattlePhase players = battle.PhaseController.PlayerPhase;
            for (int i = 0; i <= 2 * players.UnitsCount; i++)
            {
                Assert.True(session.RunUntil(() => battle.GameEnded || (players.IsActive && !players.IsPrepairing && battle.InputManager.CanPlayerAct && !battle.TacticsUI.ModalUIVisible), 1200), state());
                Assert.True(session.RunUntil(StillCamera(battle), 600), state());
                Cop selected = players.SelectedUnit;
                if (battle.GameEnded || (selected == cop && OnScreen(battle, cop.GridX, cop.GridY)))
                {
                    return;
                }
                if (selected != cop && OnScreen(battle, cop.GridX, cop.GridY))
                {
                    ClickCell(battle, cop.GridX, cop.GridY);
                    Assert.True(session.RunUntil(() => players.SelectedUnit == cop, 60), state());
                }
                else
                {
                    Assert.True(PlayLines("mouse 960 540", "press Tab"), state());
                    Assert.True(session.RunUntil(() => players.SelectedUnit != selected, 60), state());
                }
            }
            Assert.Fail(state());
        }

        /// <summary>A click on the cell, then the radial menu's item of that action; false (the menu cancelled) when it has none that can be used.</summary>
        public static bool Choose(GameSession session, Battle battle, int x, int y, TacticsActions action, System.Func<string> state)
        {
            ClickCell(battle, x, y);
            RadialMenu menu = battle.TacticsUI.RadialMenu;
            Assert.True(session.RunUntil(() => menu.CompletelyOpen, 300), state());
            RadialMenuItem item = menu.GetComponentsInChildren<RadialMenuItem>().FirstOrDefault(i => !i.IsEmpty && i.IsActive && i.Action.ActionType == action);
            if (item == null)
            {
                Player.Program.Call("press Cancel");
                Assert.True(session.RunUntil(() => !battle.TacticsUI.ModalUIVisible, 300), state());
                return false;
            }
            StandIn.Pointer.Click(item.gameObject);
            return true;
        }

        /// <summary>The walking distance from the cell to (x, y); 0 when there is no way.</summary>
        public static float Distance(Battle battle, CellData cell, int x, int y)
        {
            return battle.Battleground.PathFinder.Search(cell, battle.grid.GetCellBy2DCoords(x, y), 20, true, new System.Collections.Generic.List<CellData>());
        }

        /// <summary>The cop selected, a click on the cell (x, y), and his walk there.</summary>
        public static void Walk(GameSession session, Battle battle, Cop cop, int x, int y, System.Func<string> state)
        {
            Select(session, battle, cop, state);
            ClickCell(battle, x, y);
            Assert.True(session.RunUntil(() => cop.IsMoving, 60), state());
            Assert.True(session.RunUntil(() => battle.GameEnded || (!cop.IsMoving && !cop.IsExecutingAction), 1200), state());
        }

        /// <summary>A walk to the free cell within the cop's move that is nearest (x, y) by the way there; false when none is nearer than where he stands.</summary>
        public static bool Step(GameSession session, Battle battle, Cop cop, int x, int y, System.Func<string> state)
        {
            var path = new System.Collections.Generic.List<CellData>();
            CellData from = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY);
            CellData best = battle.grid.cells.Where(c => battle.Battleground.GetObjectInCell(c.PositionX, c.PositionY) == null && c.Content != CellContent.SafeZone
                && Distance(battle, c, x, y) > 0 && battle.Battleground.PathFinder.Search(from, c, cop.MaxMoveDistance, false, path) > 0).OrderBy(c => Distance(battle, c, x, y)).FirstOrDefault();
            if (best == null || Distance(battle, best, x, y) >= Distance(battle, from, x, y))
            {
                return false;
            }
            Walk(session, battle, cop, best.PositionX, best.PositionY, state);
            return true;
        }

        /// <summary>What the player does about the windows the game puts in front of him, whichever of its branches it takes:
        /// reads messages, reports and results, keeps his officers at work, follows tutorials, gives out the shift's inventory, spends level-up points,
        /// goes on past a save message.</summary>
        public static void Answer()
        {
            if (ScreenFade.FullscreenMessageVisible)
            {
                // A save that can't be read or written: the player goes on (the second option, Continue), once it shows.
                StandIn.Pointer.Click("FullScreenMessage/Option2Button");
            }
            foreach (BaseWindow w in Object.FindObjectsOfType<BaseWindow>().Where(w => w.CompletelyOpen))
            {
                if (w is ConfirmationWithImageWindow)
                {
                    // An offer that comes up during the day: the player turns it down.
                    Press(w, "Content/NoButton");
                }
                else if (w is GenericWithChoicesWindow)
                {
                    Press(w, "Content/Choice3Button");
                }
                else if (w is DispatchWindow dispatch && (bool)typeof(DispatchWindow).GetField("forced", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dispatch))
                {
                    // A dispatch the game forces on him (it has no close button): he sends officers one by one until it goes.
                    ResourceCard card = MapCardList.Instance.GetComponentsInChildren<ResourceCard>().FirstOrDefault(c => DispatchWindow.CurrentDispatch.CanAcceptCard(c));
                    if (card != null)
                    {
                        StandIn.Pointer.Click(card.gameObject);
                    }
                    Press(dispatch, "Content/SendButton");
                }
                else if (w is GenericMessageWindow || w is EmployeeMessageWindow || w is EmployeeMessageWithoutStatsWindow || w is PerkEarnedWindow || w is CrimeReportWindow
                    || w is EmployeeDiedOrInjuredWindow || w is InvestigationResultsWindow || w is MoneyRecievedWindow || w is CopLoyaltyChangedWindow
                    || w is SniperMessageWindow || w is SimpleMessageWindow)
                {
                    Press(w, "Content/CloseButton");
                }
            }
            if (Open<DayOffWindow>() != null)
            {
                Press<DayOffWindow>("Content/DenyButton");
            }
            PercyBrotherConfirmationWindow percy = Open<PercyBrotherConfirmationWindow>();
            if (percy != null)
            {
                // He asks for leave: yes, then OK once the answer shows.
                bool answered = percy.transform.Find("Content/Answer").GetComponent<TMPro.TextMeshProUGUI>().text.Length > 0;
                Press(percy, answered ? "Content/Ok" : "Content/Yes");
            }
            if (Open<TutorialMessageWindow>() != null)
            {
                Press<TutorialMessageWindow>("MessagePanel/ContinueButton");
                return;
            }
            if (Open<ShiftInventoryScreen>() != null)
            {
                StandIn.Pointer.Click("Content/ContinueButton");
            }
            SpendLevelUpPoints();
        }

        /// <summary>Nothing loads and the screen rests, faded in or black (as a story scene leaves it), not halfway through a fade.</summary>
        public static bool Settled()
        {
            Animator fade = Object.FindObjectOfType<ScreenFade>()?.GetComponent<Animator>();
            return !GameLevelManager.IsLoading && (fade == null || fade.GetCurrentAnimatorStateInfo(0).IsName("ScreenBlack") || fade.GetCurrentAnimatorStateInfo(0).IsName("ScreenVisible"));
        }

        /// <summary>The tutorials the player follows from here are seen on a copy; the settings as they were are returned, to be put back.</summary>
        public static TutorialSettings SeeTutorialsOnACopy()
        {
            TutorialSettings seen = GameSettings.Current.Tutorial;
            GameSettings.Current.Tutorial = new TutorialSettings();
            foreach (PropertyInfo flag in typeof(TutorialSettings).GetProperties().Where(p => p.CanWrite))
            {
                flag.SetValue(GameSettings.Current.Tutorial, flag.GetValue(seen));
            }
            return seen;
        }

        /// <summary>
        /// A new game on that day's map, its shift started. The tutorials the player follows there are seen on a copy, which
        /// <see cref="BackToTheMainMenu"/> puts back, so that the tests that follow see them as they were.
        /// </summary>
        public static TutorialSettings NewGameOnTheMap(GameSession session, int day)
        {
            Assert.True(session.RunUntil(Settled, 600), session.Log.ToString());
            TutorialSettings seen = SeeTutorialsOnACopy();
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            GameManager.InitializeNewDay(day);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(session, () => GameManager.DayStarted, 3000), session.Log.ToString());
            return seen;
        }

        /// <summary>The map's clock moves on to just before that hour (24-hour, as the data gives it).</summary>
        public static void SkipTo(float time)
        {
            float hours = GameUtilities.DataTimeToGameTime(time) - 0.01f - GameManager.State.HoursPassed;
            GameManager.State.UpdateDay(hours / GameManager.State.DayLengthInHours * GameManager.State.ActualDayLengthInSeconds);
        }

        /// <summary>The game ends at the main menu; the tutorials are as they were before <see cref="NewGameOnTheMap"/>.</summary>
        public static void BackToTheMainMenu(GameSession session, TutorialSettings seen)
        {
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && Object.FindObjectOfType<MainMenu>() != null && !ScreenFade.IsFading, 1800), session.Log.ToString());
            GameSettings.Current.Tutorial = seen;
        }

        /// <summary>Runs frames until the player sees what he waits for, answering the windows in his way twice a second.</summary>
        public static bool Play(GameSession session, System.Func<bool> done, int maxFrames, System.Action answer = null)
        {
            return session.RunUntil(() =>
            {
                if (done())
                {
                    return true;
                }
                if (Time.frameCount % 30 == 0)
                {
                    (answer ?? Answer)();
                }
                return false;
            }, maxFrames);
        }

        /// <summary>Once nothing is loading: day 2 started on the map, then the top panel's menu button, until the pause menu is open.</summary>
        public static void PauseOnTheMap(GameSession session)
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            GameManager.InitializeNewDay(2);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(session, () => GameManager.DayStarted && !GameLevelManager.IsLoading && SceneName == "Map", 3000), session.Log.ToString());
            Player.Program.Call("MapTopPanel.ShowMenu");
            Assert.True(session.RunUntil(() => Open<PauseMenu>() != null, 600), session.Log.ToString());
        }

        /// <summary>Once nothing is loading, the main menu loaded anew, until it is shown.</summary>
        public static void ToTheMainMenu(GameSession session)
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            MainMenu old = Object.FindObjectOfType<MainMenu>();
            GameLevelManager.LoadLevel("MainMenu");
            Assert.True(MainMenuShown(session, old), session.Log.ToString());
        }

        /// <summary>Runs frames until a main menu other than the old one is up and faded in; the message that the save can't be read
        /// (another test may have left it damaged) is answered with Continue.</summary>
        public static bool MainMenuShown(GameSession session, MainMenu old)
        {
            return Play(session, () => SceneName == "MainMenu" && Object.FindObjectOfType<MainMenu>() != old && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1800, () =>
            {
                if (ScreenFade.FullscreenMessageVisible)
                {
                    StandIn.Pointer.Click("FullScreenMessage/Option2Button");
                }
            });
        }

        /// <summary>The player's typed lines, played as the start plays them (each waits for the fade and its target); true once all are played.</summary>
        public static bool PlayLines(params string[] lines)
        {
            foreach (string line in lines)
            {
                Player.Program.Lines.Enqueue(line);
            }
            for (int i = 0; i < 6000 && !Player.Program.Idle; i++)
            {
                Player.Program.Tick();
                StandIn.Engine.Frame();
            }
            return Player.Program.Idle;
        }

        /// <summary>A click on a list item, as the mouse gives it: its button's wiring in the prefab calls the item's OnClick.</summary>
        public static void Click(UIListItem item)
        {
            StandIn.Pointer.Click(item.gameObject);
        }

        /// <summary>The player drags the frames 1 to 5 of the suspect's panel from the free list onto the board's sequence, in their order.</summary>
        public static void DragFramesInOrder(GameSession session, InvestigationScreen screen, InvestigationFramesPanel panel)
        {
            for (int frame = 1; frame <= 5; frame++)
            {
                StandIn.Pointer.Drag(panel.GetComponentsInChildren<InvestigationFrame>().First(f => f.FrameId == frame).gameObject, screen.transform.Find("Content/Sequence/Slot" + frame).gameObject);
                session.RunUntil(() => false, 2);
            }
        }

        /// <summary>A click on a list item with a menu (a gang's member, an assault's entry) opens the menu; then a click on that item of it, once it shows.</summary>
        public static void ClickMenuItem(GameSession session, Component owner, string item)
        {
            ListItemContextMenu menu = owner.GetComponentInChildren<ListItemContextMenu>(true);
            StandIn.Pointer.Click(owner.gameObject);
            Assert.True(session.RunUntil(() => menu.StartedShowAnimation, 120), session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("Menu/" + item));
        }

        /// <summary>A new game on that day, its shift started on the map, where the day's calls get their pins (a game in progress is ended first).</summary>
        public static void StartNewGameOnDay(GameSession session, int day)
        {
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            GameManager.InitializeNewDay(day);
            GameLevelManager.LoadLevel("Map");
            Xunit.Assert.True(session.RunUntil(() => GameManager.DayStarted && !GameLevelManager.IsLoading, 3000), session.Log.ToString());
        }

        /// <summary>In a battle, the end turn button is held and let go each player turn until the mission's rules end it or the turns run out.</summary>
        public static void EndTurns(GameSession session, Battle battle, int turns, System.Func<string> state)
        {
            PlayerBattlePhase players = battle.PhaseController.PlayerPhase;
            for (int turn = 1; turn <= turns && !battle.GameEnded; turn++)
            {
                battle.TacticsUI.EndTurn.OnButtonDown();
                Xunit.Assert.True(session.RunUntil(() => battle.GameEnded || battle.PhaseController.EnemyPhase.IsActive, 600), state());
                battle.TacticsUI.EndTurn.OnButtonUp();
                Xunit.Assert.True(session.RunUntil(() => battle.GameEnded || (players.IsActive && !players.IsPrepairing), 6000), state());
            }
        }
    }
}
