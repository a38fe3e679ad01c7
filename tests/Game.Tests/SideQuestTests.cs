/*
 * Plays side quests through the game's screens, from the call list to the dispatch window to the
 * report. Dispatch and ReadTheReport hold the shared steps, and each test starts a new game on the
 * quest's day and returns to the main menu when it is done. The tests check how a quest is judged,
 * what it pays and changes, the merchant unlock, the grenade count and the day plan.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class SideQuestTests
    {
        private readonly GameSession session;

        public SideQuestTests(GameSession session)
        {
            this.session = session;
        }

        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return Screens.Play(session, done, maxFrames);
        }

        /// <summary>
        /// The quest comes up on the call list at its hour; clicking it opens its dispatch window, where the player sends his
        /// loyal officers, the strongest in the quest's stat first.
        /// </summary>
        private T Dispatch<T>(SideQuestData data, out Employee[] cops) where T : SideQuest
        {
            SkipTo(data.Time);
            CallListItem item = null;
            // The call list item keeps its quest in the private field "call", which is read by
            // reflection until an item holds a quest of type T with this quest's id.
            Assert.True(Play(() => (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => typeof(CallListItem).GetField("call", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(i) is T q && q.Id == data.Id)) != null, 6000), session.Log.ToString());
            T quest = (T)typeof(CallListItem).GetField("call", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
            Assert.True(Play(() =>
            {
                // Clicks only while no dispatch window is open, so a click is not repeated once
                // the window has appeared.
                if (Object.FindObjectOfType<DispatchWindow>() == null || !Object.FindObjectOfType<DispatchWindow>().IsOpen)
                {
                    StandIn.Pointer.Click(item.gameObject);
                }
                return Open<SideQuestDispatchWindow>() != null;
            }, 1200), session.Log.ToString());

            Characteristics stat = data.Characteristics.GetCopCharacteristic(out int expected);
            // Only loyal officers the current dispatch will accept are used. They are sorted by
            // the quest's stat, highest first, and the quest's NumCops of them are taken. With no
            // stat every key is 0, so the stable sort keeps the card order.
            ResourceCard[] cards = MapCardList.Instance.GetComponentsInChildren<ResourceCard>().Where(c => c.Resource is Employee e && e.Stats.IsLoyal && DispatchWindow.CurrentDispatch.CanAcceptCard(c)).ToArray();
            foreach (ResourceCard card in cards.OrderByDescending(c => stat == Characteristics.None ? 0 : ((Employee)c.Resource).Stats[stat]).Take(quest.NumCops))
            {
                StandIn.Pointer.Click(card.gameObject);
            }
            // The officers are read back from the dispatch itself, so the result holds only the
            // cards it really took.
            cops = DispatchWindow.CurrentDispatch.Resources.OfType<Employee>().ToArray();
            Assert.NotEmpty(cops);
            Press<SideQuestDispatchWindow>("Content/SendButton");
            Assert.True(quest.OfficersSent);
            return quest;
        }

        /// <summary>The player reads the report until it is closed.</summary>
        private void ReadTheReport()
        {
            Assert.True(Play(() => Open<SideQuestReportWindow>() != null, 600), session.Log.ToString());
            Assert.True(Play(() =>
            {
                // Close is pressed at most once every 30 frames, on frame 15 of each 30, which
                // leaves the window time to close between presses.
                if (Open<SideQuestReportWindow>() != null && Time.frameCount % 30 == 15)
                {
                    Press<SideQuestReportWindow>("Content/CloseButton");
                }
                // A missing report window counts as closed, since the null check yields null,
                // which is not true.
                return !WindowManager.AnyWindowOpen && Object.FindObjectOfType<SideQuestReportWindow>()?.IsOpen != true;
            }, 3000), session.Log.ToString());
        }

        [Fact]
        public void ASideQuestIsDispatchedJudgedAndReported()
        {
            TutorialSettings seen = NewGameOnTheMap(session, 2);
            SideQuestData data = SideQuestDatabase.Instance.GetNormalQuestsForDay(2).First();
            int money = GameManager.State.Jack.Money;
            SideQuest quest = Dispatch<SideQuest>(data, out Employee[] cops);

            // They arrive; the result is judged and the report waits in the message list.
            Assert.True(Play(() => quest.IsCallFinished && MessageList.Instance.NumUnreadMessages > 0, 6000), session.Log.ToString());
            Assert.False(string.IsNullOrEmpty(quest.ResultText));
            Characteristics stat = data.Characteristics.GetCopCharacteristic(out int expected);
            // Success is expected when the quest has no stat or any sent officer has at least the
            // required value in it.
            Assert.Equal(stat == Characteristics.None || cops.Any(c => c.Stats[stat] >= expected), quest.IsSuccessfull);
            Assert.NotEmpty(quest.Changes);
            foreach (SideQuest.EmployeeChange change in quest.Changes.Values)
            {
                Assert.NotEqual(0, change.PChange);
                // Each changed officer's professionalism must now equal its old value plus the
                // change; for example, 40 with a change of -3 must read 37.
                Assert.Equal(change.OriginalP + change.PChange, change.Cop.Stats.Professionalism);
            }

            // The report opens from the message list; closing it pays the reward.
            MessageListItem message = Object.FindObjectsOfType<MessageListItem>().First(m => m.Message == quest.Name);
            StandIn.Pointer.Click(message.gameObject);
            ReadTheReport();
            // The reward is paid only after the report closes, and only on success; the next line
            // then requires that the strongest officers succeeded.
            Assert.Equal(money + (quest.IsSuccessfull ? data.Money : 0), GameManager.State.Jack.Money);
            Assert.True(quest.IsSuccessfull);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void APlatinumQuestUnlocksItsMerchant()
        {
            // The quest comes from the id MerchantDatabase gives for 1, and the test then watches
            // the first merchant in the state.
            SideQuestData data = SideQuestDatabase.Instance[MerchantDatabase.GetSideQuestId(1)];
            TutorialSettings seen = NewGameOnTheMap(session, data.Day);
            Assert.False(GameManager.State.Merchants.Merchants[0].Unlocked);
            PlatinumSideQuest quest = Dispatch<PlatinumSideQuest>(data, out _);

            // On arrival the report comes up at once; once it is read, the merchant opens his shop.
            Assert.True(Play(() => quest.IsCallFinished, 6000), session.Log.ToString());
            ReadTheReport();
            Assert.True(quest.IsSuccessfull);
            Assert.True(GameManager.State.Merchants.Merchants[0].Unlocked);
            Assert.Contains(data.Id, GameManager.State.SideQuests.PlatinumsDone);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void TheGrenadeQuestTakesTheMissingGrenadesFromTheShiftsOfficersWhoStayOnShift()
        {
            SideQuestData data = SideQuestDatabase.Instance["PSIDE0017"];
            TutorialSettings seen = NewGameOnTheMap(session, data.Day);
            // Leaves 2 grenades in the inventory and gives 2 each to the first two officers on the
            // shift, so the test itself adds 6 grenades to the count.
            GameManager.State.Inventory.Items.RemoveAll(i => i == TacticsItems.StunGrenade);
            GameManager.State.Inventory.Items.AddRange(new[] { TacticsItems.StunGrenade, TacticsItems.StunGrenade });
            foreach (Employee cop in GameManager.State.Employees.CurrentShift.Take(2))
            {
                cop.Items.AddRange(new[] { TacticsItems.StunGrenade, TacticsItems.StunGrenade });
            }
            Employee[] shift = GameManager.State.Employees.CurrentShift.ToArray();
            // Counts over the shift as it was before the quest, so grenades held by any of those
            // officers still count.
            int Grenades() => GameManager.State.Inventory.GetItemCount(TacticsItems.StunGrenade) + shift.Sum(c => c.Items.Count(i => i == TacticsItems.StunGrenade));
            int grenades = Grenades();

            Dispatch<PSIDE17>(data, out _);
            Assert.Equal(shift, GameManager.State.Employees.CurrentShift);
            // The quest must take 6 grenades in all, while the shift list stays the same.
            Assert.Equal(grenades - 6, Grenades());
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void EveryQuestIsOfferedOnADayOfTheGame()
        {
            int lastDay = GameParametersDatabase.Instance.NumDays - 1;
            // Gathers the normal quests for days 1 to NumDays-1 and the platinum quests up to the
            // last of those days. Comparing the sorted ids with the whole database means each
            // quest must come up exactly once, since a duplicate or a missing id makes the lists
            // differ.
            var offered = Enumerable.Range(1, lastDay).SelectMany(d => SideQuestDatabase.Instance.GetNormalQuestsForDay(d))
                .Concat(SideQuestDatabase.Instance.GetPlatinumQuestsTillThisDay(lastDay)).Select(q => q.Id).OrderBy(id => id);
            Assert.Equal(SideQuestDatabase.Instance.Items.Select(q => q.Id).OrderBy(id => id), offered);
        }
    }
}
