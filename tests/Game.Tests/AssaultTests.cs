using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class AssaultTests
    {
        private readonly GameSession session;

        public AssaultTests(GameSession session)
        {
            this.session = session;
        }

        private string Windows()
        {
            return string.Join(",", Object.FindObjectsOfType<BaseWindow>().Where(w => w.IsOpen).Select(w => w.name)) + "\n" + session.Log;
        }

        [Fact]
        public void DayZerosCarWashIsPlannedOnTheAssaultScreenAndGoesToTheNextDay()
        {
            // Day zero resumed at its assault, as the game does: the map's day manager opens the car wash on the assault screen.
            session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600);
            int logStart = session.Log.ToString().Length;
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            GameManager.GameOver();
            GameManager.GameSave.DayZero.ReachedAssault = true;
            GameManager.NewGameDayZero();
            GameSettings.Current.Tutorial.FirstAssault = false;
            GameLevelManager.LoadLevel("Map");
            AssaultScreen screen = null;
            Assert.True(Play(session, () => (screen = Open<AssaultScreen>()) != null && screen.HasFocus, 3000), Windows());

            // Its tutorial has shown the checklist and both entries; the six officers of the day hold their slots with all intel.
            Assert.True(GameSettings.Current.Tutorial.FirstAssault);
            Assault assault = (Assault)typeof(AssaultScreen).GetField("assault", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(screen);
            Assert.Equal("CARWASH", assault.Id);
            Assert.Equal(2, screen.Blueprint.Entries.Length);
            Assert.All(screen.Blueprint.Entries, e => Assert.True(e.IsVisible));
            Assert.True(assault.GotAllIntel && assault.AssignedAllCops);
            AssaultChecklistItem[] checklist = screen.GetComponentsInChildren<AssaultChecklistItem>();
            Assert.Equal(3, checklist.Length);
            Assert.True(checklist[1].IsChecked && checklist[2].IsChecked);
            Assert.Equal(TextDatabase.Localize("NektieAssault"), screen.transform.Find("Content/Deadline").GetComponent<TMPro.TextMeshProUGUI>().text.Split('>').Last());

            // An entry's assignments open from its menu (its tutorial read) and close again.
            screen.Blueprint.Entries[1].ShowAssignments();
            Assert.True(Play(session, () => Object.FindObjectOfType<TutorialMessageWindow>() == null && Open<AssaultAssignmentWindow>() != null, 600), Windows());
            Assert.All(new[] { "Slot1/Name", "Slot1/Characteristic" }, t => Assert.NotEmpty(Open<AssaultAssignmentWindow>().transform.Find("Content/" + t).GetComponent<TMPro.TextMeshProUGUI>().text));
            Assert.True(PlayLines("click AssaultAssignmentWindow(Clone)/Content/CloseButton"), Windows());
            Assert.True(Play(session, () => screen.HasFocus, 600), Windows());

            // The front gate's intel shows its three informants by name; a card's clue names its informant and closes by its button.
            ClickMenuItem(session, screen.Blueprint.Entries[0], "Intel");
            AssaultIntelWindow intel = null;
            Assert.True(Play(session, () => (intel = Open<AssaultIntelWindow>()) != null, 600), Windows());
            Assert.Equal(new[] { "Rosa Delgado", "Marty Fisk", "Gus Lindqvist" }, intel.GetComponentsInChildren<AssaultInformantCard>().Select(c => c.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text));
            Assert.True(StandIn.Pointer.Click("AssaultIntelWindow(Clone)/Content/Card1"));
            Assert.True(Play(session, () => Open<TacticsClueWindow>() != null, 600), Windows());
            Assert.Equal("Delgado", Open<TacticsClueWindow>().transform.Find("Content/Surname").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(StandIn.Pointer.Click("TacticsClueWindow(Clone)/Content/CloseButton"));
            Assert.True(Play(session, () => intel.HasFocus, 600), Windows());
            Assert.True(StandIn.Pointer.Click("AssaultIntelWindow(Clone)/Content/CloseButton"));
            Assert.True(Play(session, () => screen.HasFocus, 600), Windows());

            // Go, once its bar is full, ends the assault screen: the raid's story plays and the next day starts.
            Button go = screen.transform.Find("Content/DayZeroButtons/Go").GetComponent<Button>();
            Assert.True(session.RunUntil(() => go.interactable && go.gameObject.activeInHierarchy, 600), Windows());
            Player.Program.Call("AssaultScreen.Go");
            Assert.True(session.RunUntil(() => SceneName == "DayStart" && GameManager.State.Day == 1, 20000), Windows());
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            GameManager.GameSave.DayZero.ReachedAssault = false;
        }

        /// <summary>The player answers windows as usual and declines the offers that come with the day's messages.</summary>
        private static void Decline()
        {
            if (Open<EmployeeConfirmationWindow>() != null)
            {
                Player.Program.Call("EmployeeConfirmationWindow.OnNo");
            }
            Answer();
        }

        /// <summary>The cop selected, a click on the cell, the radial menu's item of that action, and the action played out.</summary>
        private void Use(Battle battle, Cop cop, int x, int y, TacticsActions action)
        {
            Select(session, battle, cop, Windows);
            Assert.True(Choose(session, battle, x, y, action, Windows), Windows());
            Assert.True(session.RunUntil(() => battle.GameEnded || cop.IsExecutingAction, 120), Windows());
            Assert.True(session.RunUntil(() => battle.GameEnded || (!cop.IsExecutingAction && !battle.TacticsUI.ModalUIVisible), 2400), Windows());
        }

        /// <summary>
        /// The circus raid as the player wins it. Its rules lose it once the alarm is up, and a shot or a guard who has seen a cop by
        /// the start of his turn raises it. So in the first turn four cops go onto the barrels and the two with the most action points
        /// wait beside the guards' room, out of their sight; in the next those two walk in and knife the leader and his guard. Then the
        /// four barrels, the generator (usable once they are done) and the squad into the safe zone, where each cop leaves the map and
        /// frees his cell for the next.
        /// </summary>
        private void WinTheCircus(Battle battle)
        {
            Cop[] cops = battle.Battleground.Cops.OfType<Cop>().OrderByDescending(c => c.MaxActionPointsCount).ThenByDescending(c => c.MaxMoveDistance).ToArray();
            Enemy leader = battle.PhaseController.EnemyPhase.Leader;
            Enemy guard = battle.Battleground.Enemies.OfType<Enemy>().First(e => e != leader);
            SwitchData[] barrels = battle.StartData.SwitchList.Where(s => s.Id.StartsWith("Barrel")).ToArray();
            SwitchData generator = battle.StartData.SwitchList.First(s => s.Id == "Generator");
            for (int i = 0; i < barrels.Length; i++)
            {
                Walk(session, battle, cops[2 + i], barrels[i].X, barrels[i].Y, Windows);
            }
            Walk(session, battle, cops[0], 3, 2, Windows);
            Walk(session, battle, cops[1], 2, 2, Windows);
            EndTurns(session, battle, 1, Windows);
            Walk(session, battle, cops[0], 5, 5, Windows);
            Use(battle, cops[0], leader.GridX, leader.GridY, TacticsActions.Knife);
            Walk(session, battle, cops[1], 6, 5, Windows);
            Use(battle, cops[1], guard.GridX, guard.GridY, TacticsActions.Knife);
            foreach (Cop cop in cops.Skip(2))
            {
                Use(battle, cop, cop.GridX, cop.GridY, TacticsActions.Interact);
            }

            // Then the generator and the safe zone: the cop on the goal uses the generator, else the cop nearest the goal walks there
            // (as near as his move takes him); when nobody can, the turn ends.
            var path = new System.Collections.Generic.List<CellData>();
            for (int action = 0; action < 40 && !battle.GameEnded; action++)
            {
                CellData goal = battle.CircusMission.GeneratorSabotaged
                    ? battle.grid.cells.First(c => c.Content == CellContent.SafeZone && battle.Battleground.GetObjectInCell(c.PositionX, c.PositionY) == null)
                    : battle.grid.GetCellBy2DCoords(generator.X, generator.Y);
                Cop on = cops.FirstOrDefault(c => !c.IsInSafeZone && c.GridX == goal.PositionX && c.GridY == goal.PositionY);
                Cop walker = cops.Where(c => !c.IsInSafeZone && c.ActionPoints > 0).OrderBy(c => Distance(battle, battle.grid.GetCellBy2DCoords(c.GridX, c.GridY), goal.PositionX, goal.PositionY)).FirstOrDefault();
                if (on != null && on.ActionPoints > 0)
                {
                    Use(battle, on, goal.PositionX, goal.PositionY, TacticsActions.Interact);
                }
                else if (on == null && walker != null && battle.Battleground.PathFinder.Search(battle.grid.GetCellBy2DCoords(walker.GridX, walker.GridY), goal, walker.MaxMoveDistance * walker.ActionPoints, false, path) > 0)
                {
                    Walk(session, battle, walker, goal.PositionX, goal.PositionY, Windows);
                }
                else if (on != null || walker == null || !Step(session, battle, walker, goal.PositionX, goal.PositionY, Windows))
                {
                    EndTurns(session, battle, 1, Windows);
                }
            }
        }

        [Fact]
        public void TheCircusRaidIsPlannedOnTheAssaultScreenAndWonOnItsLastDay()
        {
            // The circus raid's last day, its special objective done on an earlier day; the shift is over, the player holds the
            // batons its slots ask for, the loot and money its informants want.
            session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600);
            int logStart = session.Log.ToString().Length;
            StartNewGameOnDay(session, 38);
            var raid = new Assault("TIEASSAULT") { SpecialObjectiveCompleted = true };
            GameManager.State.Assaults.Items.Add(raid);
            GameManager.State.Assaults.WiretapUnlocked = true;
            GameManager.State.Inventory.Items.AddRange(Enumerable.Repeat(TacticsItems.Baton, 6));
            GameManager.State.Loot.AddRange(new[] { "LOOT_TOBACCO", "LOOT_TOBACCO" });
            GameManager.State.Jack.EarnMoney(5000);
            GameManager.State.UpdateDay(GameManager.State.ActualDayLengthInSeconds);
            GameLevelManager.LoadLevel("Map");
            // The day's messages are read: a click on each in the message list opens it, and it is closed (an offer declined).
            Assert.True(Play(session, () =>
            {
                MessageListItem unread = Object.FindObjectsOfType<MessageListItem>().FirstOrDefault();
                if (unread != null && Time.frameCount % 30 == 15 && !Object.FindObjectsOfType<BaseWindow>().Any(w => w.IsOpen))
                {
                    StandIn.Pointer.Click(unread.gameObject);
                }
                return SceneName == "Map" && Object.FindObjectOfType<MapTopPanel>() is MapTopPanel panel && panel.EndTheDayVisible && MessageList.Instance.NumUnreadMessages == 0;
            }, 6000, Decline), Windows());

            // Ending the day opens the raid on the assault screen: the deadline is today.
            StandIn.Pointer.Click(Object.FindObjectOfType<EndTheDayButton>().gameObject);
            AssaultScreen screen = null;
            Assert.True(Play(session, () => (screen = Open<AssaultScreen>()) != null && screen.HasFocus, 1200, Decline), Windows());
            Assert.Equal(TextDatabase.Localize("FinalAssaultDayTitle"), screen.transform.Find("Content/Deadline").GetComponent<TMPro.TextMeshProUGUI>().text.Split('>').Last());

            foreach (AssaultEntryButton entryButton in screen.Blueprint.Entries)
            {
                // Each entry's three informants are paid, from its intel window.
                AssaultEntry entry = (AssaultEntry)typeof(AssaultEntryButton).GetField("entry", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(entryButton);
                ClickMenuItem(session, entryButton, "Intel");
                AssaultIntelWindow intel = null;
                Assert.True(Play(session, () => (intel = Open<AssaultIntelWindow>()) != null, 600, Decline), Windows());
                // After the shift the wiretap's dispatch opens from there too (it is left unsent).
                Assert.True(intel.transform.Find("Content/Wiretap").gameObject.activeSelf);
                Assert.True(StandIn.Pointer.Click("Content/Wiretap"));
                Assert.True(Play(session, () => Open<AssaultWiretapDispatchWindow>() != null, 600, Decline), Windows());
                Assert.True(StandIn.Pointer.Click("AssaultWiretapDispatchWindow(Clone)/Content/CloseButton"));
                Assert.True(Play(session, () => Open<AssaultIntelWindow>() != null && intel.HasFocus, 600, Decline), Windows());
                foreach (AssaultInformantCard card in intel.GetComponentsInChildren<AssaultInformantCard>())
                {
                    Click(card);
                    Assert.True(Play(session, () => Open<TacticsClueBuyWindow>() != null, 600, Decline), Windows());
                    Assert.True(StandIn.Pointer.Click("Content/BuyButton"));
                    Assert.True(Play(session, () => Open<TacticsClueWindow>() != null, 600, Decline), Windows());
                    Assert.True(StandIn.Pointer.Click("TacticsClueWindow(Clone)/Content/CloseButton"));
                    Assert.True(Play(session, () => Open<AssaultIntelWindow>() != null && intel.HasFocus, 600, Decline), Windows());
                }
                Assert.Equal(3, entry.NumIntel);
                Assert.True(PlayLines("click AssaultIntelWindow(Clone)/Content/CloseButton"), Windows());

                // Then three qualified officers are picked from the card list for its slots.
                ClickMenuItem(session, entryButton, "Assign");
                Assert.True(Play(session, () => Open<AssaultAssignmentWindow>() != null, 600, Decline), Windows());
                for (int i = 0; i < 3; i++)
                {
                    ResourceCard card = OverlayCardList.Instance.GetComponentsInChildren<ResourceCard>()
                        .First(c => c.Resource is Employee e && e.Stats.IsLoyal && !raid.IsCopAssigned(e) && entry.CopQualifiedForAny(e));
                    StandIn.Pointer.Click(card.gameObject);
                    Assert.True(Play(session, () => Object.FindObjectOfType<TutorialMessageWindow>() == null, 600, Decline), Windows());
                }
                Assert.Equal(3, entry.NumCops);
                Assert.True(PlayLines("click AssaultAssignmentWindow(Clone)/Content/CloseButton"), Windows());
                Assert.True(Play(session, () => screen.HasFocus, 600, Decline), Windows());
            }

            // The inventory shows the six officers with their gear.
            Assert.True(StandIn.Pointer.Click("NormalButtons/Inventory"));
            Assert.True(Play(session, () => Open<AssaultInventoryWindow>() != null, 600, Decline), Windows());
            Assert.Equal(6, Open<AssaultInventoryWindow>().GetComponentsInChildren<UnitInfoCard>().Length);
            // An officer's item list keeps the item his slot reserved on him, and no item is counted twice.
            int AllItems() => GameManager.State.Inventory.Items.Count + GameManager.State.Employees.Employees.Sum(e => e.Items.Count);
            int items = AllItems();
            UnitInfoCard first = Open<AssaultInventoryWindow>().GetComponentsInChildren<UnitInfoCard>()[0];
            Click(first);
            Assert.True(Play(session, () => Object.FindObjectOfType<AssaultItemsList>().IsVisible, 600, Decline), Windows());
            Assert.Equal(items, AllItems());
            Assert.Contains(TacticsItems.Baton, first.Employee.Items);
            Assert.True(StandIn.Pointer.Click("Content/Close"));

            // With the checklist done Go opens: the raid is played with its six officers and won.
            Button go = screen.transform.Find("Content/NormalButtons/Go").GetComponent<Button>();
            Assert.True(Play(session, () => screen.HasFocus && go.interactable, 600, Decline), Windows());
            Assert.True(StandIn.Pointer.Click("NormalButtons/Go"));
            Battle battle = null;
            Assert.True(session.RunUntil(() => SceneName == "TieAssault" && (battle = Object.FindObjectOfType<Battle>()) != null && battle.Initialized
                && Open<TacticsStartScreen>() != null, 3000), Windows());
            Assert.Equal(6, battle.Battleground.Cops.Count);
            Assert.NotNull(battle.CircusMission);
            Assert.True(PlayLines("hold StartButton"));
            Assert.True(session.RunUntil(() => battle.GameStarted && battle.PhaseController.PlayerPhase.IsActive && !battle.PhaseController.PlayerPhase.IsPrepairing, 3000), Windows());
            // The command center's Map shows the assault's map; its close gives the battle its input again.
            Assert.True(session.RunUntil(() => !battle.TacticsUI.ModalUIVisible, 1200) && PlayLines("drag CommandCenter MapButton/Text"), Windows());
            Assert.True(session.RunUntil(() => Open<AssaultMapScreen>() != null, 600) && PlayLines("click AssaultMapScreen(Clone)/Content/CloseButton"), Windows());
            Assert.True(session.RunUntil(() => !battle.TacticsUI.ModalUIVisible && InputManager.CurrentMapCategory == InputMapCategories.Tactics, 600), Windows());
            WinTheCircus(battle);
            Assert.True(battle.MissionSuccessfull && battle.CircusMission.GuyKilled && battle.CircusMission.GeneratorSabotaged, Windows());
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => SceneName == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1200), session.Log.ToString());
        }
    }
}
