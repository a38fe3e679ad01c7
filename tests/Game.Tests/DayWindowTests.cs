using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    /// <summary>The jobs on the map's windows and cards, each from a known day on the map.</summary>
    [Collection("Game")]
    public class DayWindowTests
    {
        private readonly GameSession session;

        public DayWindowTests(GameSession session)
        {
            this.session = session;
        }

        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return Screens.Play(session, done, maxFrames);
        }

        /// <summary>A new game, off the map; the tutorials the player follows are seen on a copy, which is returned.</summary>
        private TutorialSettings NewGame()
        {
            Assert.True(session.RunUntil(Settled, 600), session.Log.ToString());
            TutorialSettings seen = SeeTutorialsOnACopy();
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            return seen;
        }

        private static Assignment CallOf(CallListItem item)
        {
            return (Assignment)typeof(CallListItem).GetField("call", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
        }

        [Fact]
        public void TwoCopsAndTheSniperAreSentToACall()
        {
            TutorialSettings seen = NewGameOnTheMap(session, GameParametersDatabase.Instance.SniperStartDay);
            Sniper sniper = GameManager.State.Sniper;
            Assert.True(sniper.IsUnlocked);
            // The sniper's card joins the officers' on the map once his first day's message is read.
            Assert.True(Play(() => MapCardList.Instance.GetComponentsInChildren<ResourceCard>().Any(c => c.Resource is Sniper), 3000), session.Log.ToString());

            Crime crime = OpenTheFirstCrime();

            // Two loyal officers' cards and the sniper's card go into the window's slots.
            ResourceCard[] cards = MapCardList.Instance.GetComponentsInChildren<ResourceCard>();
            ResourceCard sniperCard = cards.Single(c => c.Resource is Sniper);
            ResourceCard[] copCards = cards.Where(c => c.Resource is Employee e && e.Stats.IsLoyal && DispatchWindow.CurrentDispatch.CanAcceptCard(c)).Take(2).ToArray();
            Assert.Equal(2, copCards.Length);
            foreach (ResourceCard card in copCards.Append(sniperCard))
            {
                StandIn.Pointer.Click(card.gameObject);
            }
            Assert.Equal(copCards.Select(c => c.Resource).Append(sniper), DispatchWindow.CurrentDispatch.Resources);
            Press<CrimeDispatchWindow>("Content/SendButton");
            Assert.True(crime.OfficersSent);
            Assert.True(sniper.IsOnAMission);

            // They drive there and answer the call; the sniper comes back one energy point down.
            Assert.True(Play(() =>
            {
                TextQuestWindow quest = Open<TextQuestWindow>();
                if (quest != null && Time.frameCount % 30 == 15)
                {
                    Click(quest.GetComponentsInChildren<TextQuestOptionButton>().First(o => o.Interactable));
                    UnitInfoCard cop = quest.GetComponentsInChildren<UnitInfoCard>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
                    if (cop != null)
                    {
                        Click(cop);
                    }
                    ConfirmTextQuest();
                }
                return crime.IsCallFinished;
            }, 12000), session.Log.ToString());
            Assert.Equal(sniper.MaxEnergy - 1, sniper.Energy);
            BackToTheMainMenu(session, seen);
        }

        /// <summary>The day's first crime, once it comes up on the call list, clicked until its dispatch window is open.</summary>
        private Crime OpenTheFirstCrime()
        {
            CallListItem item = null;
            Assert.True(Play(() => (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => CallOf(i) is Crime)) != null, 6000), session.Log.ToString());
            Assert.True(Play(() =>
            {
                if (Object.FindObjectOfType<DispatchWindow>()?.IsOpen != true && !WindowManager.AnyWindowOpen)
                {
                    StandIn.Pointer.Click(item.gameObject);
                }
                return Open<CrimeDispatchWindow>() != null;
            }, 1200), session.Log.ToString());
            return (Crime)CallOf(item);
        }

        [Fact]
        public void AUniqueCopSentWithAPolicewomanRefusesInHisOwnWords()
        {
            // The officer who won't ride with a woman (the Chen preset) and a policewoman are hired onto the shift; the player sends them to a call together.
            TutorialSettings seen = NewGameOnTheMap(session, 3);
            Employee[] team = { GameManager.State.Employees.HireInstantly("COP0021"), GameManager.State.Employees.HireInstantly("COP0024") };
            Assert.Equal(GenderTypes.Female, team[1].Gender);
            Crime crime = OpenTheFirstCrime();
            foreach (Employee cop in team)
            {
                StandIn.Pointer.Click(MapCardList.Instance.GetComponentsInChildren<ResourceCard>().Single(c => c.Resource == cop).gameObject);
            }
            Assert.Equal(team, DispatchWindow.CurrentDispatch.Resources);
            Player.Program.Call("CrimeDispatchWindow.Send");

            // His message shows, and the call waits for another team.
            Assert.True(session.RunUntil(() => Open<EmployeeMessageWindow>() != null, 600), session.Log.ToString());
            Assert.Equal(TextDatabase.Localize("UREASON0001_MESSAGE1"), Text(Open<EmployeeMessageWindow>(), "Message"));
            Assert.NotEmpty(Text(Open<EmployeeMessageWindow>(), "Message"));
            Assert.False(crime.OfficersSent);
            BackToTheMainMenu(session, seen);
        }

        private static string Shown(EmployeeInfoWindow window, string text)
        {
            return ((TMPro.TextMeshProUGUI)typeof(EmployeeInfoWindow).GetField(text, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).text;
        }

        [Fact]
        public void ThePersonnelScreenShowsEveryCopAndHisInfoPagesOn()
        {
            TutorialSettings seen = NewGameOnTheMap(session, 1);
            // The affairs hub's Personnel button (AffairsScreen.OpenPersonnel) opens the screen with a card for each officer.
            BaseWindowSingleton<PersonnelScreen>.Instance.Show();
            Assert.True(Play(() => Open<PersonnelScreen>() != null, 600), session.Log.ToString());
            UnitInfoCard[] cards = Open<PersonnelScreen>().GetComponentsInChildren<UnitInfoCard>();
            Assert.Equal(GameManager.State.Employees.Employees, cards.Select(c => c.Employee));

            // A click on the second card shows that officer; Next and Previous page through the staff.
            Click(cards[1]);
            EmployeeInfoWindow info = null;
            Assert.True(Play(() => (info = Open<EmployeeInfoWindow>()) != null, 600), session.Log.ToString());
            Assert.Equal(cards[1].Employee.FirstName, Shown(info, "Name"));
            foreach ((string button, int index) in new[] { ("Next", 2), ("Previous", 1), ("Previous", 0) })
            {
                Press<EmployeeInfoWindow>("Content/" + button + "Button");
                Employee cop = cards[index].Employee;
                Assert.True(Play(() => Shown(info, "Surname") == cop.Surname && info.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("WindowVisible"), 600),
                    button + " shows " + Shown(info, "Name") + " " + Shown(info, "Surname") + "\n" + session.Log.ToString());
                Assert.Equal(cop.FirstName, Shown(info, "Name"));
            }
            Press<EmployeeInfoWindow>("Content/CloseButton");
            Assert.True(StandIn.Pointer.Click("Content/BackButton"));
            Assert.True(Play(() => Object.FindObjectOfType<PersonnelScreen>()?.IsOpen != true && Object.FindObjectOfType<EmployeeInfoWindow>()?.IsOpen != true, 600), session.Log.ToString());
            BackToTheMainMenu(session, seen);
        }

        /// <summary>Moves the day's clock on to that hour.</summary>
        private static void RunClockTo(float hours)
        {
            GameManager.State.UpdateDay((hours - GameManager.State.HoursPassed) / GameManager.State.DayLengthInHours * GameManager.State.ActualDayLengthInSeconds);
        }

        [Fact]
        public void PaydayPaysTheSalaryAndShowsIt()
        {
            TutorialSettings seen = NewGame();
            int payday = Enumerable.Range(1, 7).First(d => d % 7 == GameParametersDatabase.Instance.PayDay);
            GameManager.InitializeNewDay(payday);
            Jack jack = GameManager.State.Jack;
            int salary = jack.OutstandingSalray, money = jack.Money;
            Assert.True(salary > 0);

            // The day starts on the map; the salary comes in and its message shows the sum.
            GameLevelManager.LoadLevel("Map");
            MoneyRecievedWindow window = null;
            Assert.True(Play(() => (window = Object.FindObjectOfType<MoneyRecievedWindow>()) != null && window.IsOpen, 3000), session.Log.ToString());
            Assert.Equal(money + salary, jack.Money);
            Assert.Equal(0, jack.OutstandingSalray);
            Assert.Equal(GameUtilities.FormatMoney(salary), ((TMPro.TextMeshProUGUI)typeof(MoneyRecievedWindow).GetField("Money", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).text);
            Assert.True(Play(() => !window.IsOpen, 600), session.Log.ToString());
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void TheBlackJackOfferIsReadAndTheDayEndsAtTheTable()
        {
            TutorialSettings seen = NewGameOnTheMap(session, GameParametersDatabase.Instance.SnitchOfferToPlayBlackjackDay);
            // In the shift's last hour a cop's offer comes in on the message list.
            RunClockTo(GameManager.State.DayLengthInHours - 1.01f);
            MessageListItem message = null;
            Assert.True(Play(() => (message = Object.FindObjectsOfType<MessageListItem>().FirstOrDefault(m => m.Title == TextDatabase.Localize("BlackJack"))) != null, 3000), session.Log.ToString());
            Employee cop = GameManager.State.Employees.Employees.Single(e => e.FullName == message.Message);

            // The player reads it: the cop's card asks him to play, and he says yes.
            StandIn.Pointer.Click(message.gameObject);
            Assert.True(Play(() => Open<EmployeeConfirmationWindow>() != null, 600), session.Log.ToString());
            Assert.Same(cop, Open<EmployeeConfirmationWindow>().GetComponentInChildren<UnitInfoCard>().Employee);
            Press<EmployeeConfirmationWindow>("Content/YesButton");
            Assert.True(Play(() => GameManager.State.BlackJackCopId == cop.Id, 600), session.Log.ToString());

            // At the shift's end the day is ended, and the evening goes to the card table.
            RunClockTo(GameManager.State.DayLengthInHours);
            MapTopPanel panel = null;
            Assert.True(Play(() =>
            {
                // He reads what is left on the message list: a message is a button.
                MessageListItem unread = Object.FindObjectsOfType<MessageListItem>().FirstOrDefault();
                if (Time.frameCount % 30 == 15 && unread != null && !WindowManager.AnyWindowOpen)
                {
                    StandIn.Pointer.Click(unread.gameObject);
                }
                return (panel = Object.FindObjectOfType<MapTopPanel>()) != null && panel.EndTheDayVisible && MessageList.Instance.NumUnreadMessages == 0 && !WindowManager.AnyWindowOpen;
            }, 6000), $"{MessageList.Instance.NumUnreadMessages} {string.Join(",", Object.FindObjectsOfType<BaseWindow>().Where(w => w.IsOpen).Select(w => w.name))}");
            StandIn.Pointer.Click(Object.FindObjectOfType<EndTheDayButton>().gameObject);
            Assert.True(Play(() => SceneName == "BlackJack" && !GameLevelManager.IsLoading, 1200), session.Log.ToString());
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void CartersCompetitionTurnRunsToTheTotalResult()
        {
            // The competition's first day is over; the evening's tally follows at the shift's end.
            TutorialSettings seen = NewGameOnTheMap(session, GameParametersDatabase.Instance.CompetitionStartDay);
            Assert.True(GameManager.State.IsCompetitionDays);
            // Carter comes with tabs saved, as after a few days he has won.
            Jack jack = GameManager.State.Jack;
            jack.CarterRemainingTabs = 20;
            int carterTotal = jack.CarterCompetitionTabs;
            // The player has saved tabs too, and wins the day with two arrests: he shops first, hires the officers on offer and buys an item.
            jack.Tabs = 100;
            GameManager.State.DayStats.CriminalsArrested = 2;
            TacticsItems bought = default;
            int owned = -1;
            GameManager.State.LoadNextEndTheDayLevel();
            Assert.True(session.RunUntil(() => SceneName == "ShiftEnd" && !GameLevelManager.IsLoading, 600), session.Log.ToString());

            // The player clicks on through the tally, ends his turn in the shop and reads what Carter buys: the items left.
            int carterBuys = 0;
            string carterShown = null;
            Assert.True(session.RunUntil(() =>
            {
                if (Time.frameCount % 20 == 0)
                {
                    Answer();
                    DayEndShopWindow shop = Open<DayEndShopWindow>();
                    carterShown = Open<CompetitionTotalResultWindow>() != null ? Text(Open<CompetitionTotalResultWindow>().GetComponentInChildren<CompetitionTotalResults>(), "CartersTabs") : carterShown;
                    if (Open<CarterBuyMessage>() != null)
                    {
                        Assert.False(Open<CarterBuyMessage>().GetComponentInChildren<UnitInfoCard>(true).gameObject.activeSelf);
                        Assert.Equal(TextDatabase.Localize("CarterItemBuyMessage"), Text(Open<CarterBuyMessage>(), "Message"));
                        carterBuys++;
                        Press<CarterBuyMessage>("Content/CloseButton");
                    }
                    else if (shop != null && (bool)typeof(DayEndShopWindow).GetField("jacksTurn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shop))
                    {
                        foreach (UnitShopCard hire in shop.GetComponentsInChildren<UnitShopCard>().Where(c => c.Interactable))
                        {
                            Click(hire);
                        }
                        ItemShopCard item = shop.GetComponentsInChildren<ItemShopCard>().FirstOrDefault(c => c.Interactable);
                        if (item != null && owned < 0)
                        {
                            bought = item.Item;
                            owned = GameManager.State.Inventory.GetItemCount(bought);
                            Click(item);
                            Assert.Equal(owned + 1, GameManager.State.Inventory.GetItemCount(bought));
                            Press<DayEndShopWindow>("Content/NextButton");
                        }
                    }
                    else
                    {
                        StandIn.Engine.Click(0);
                    }
                }
                return Open<TomorrowShiftSelectWindow>() != null;
            }, 20000), carterBuys + " " + string.Join(",", Object.FindObjectsOfType<BaseWindow>().Where(w => w.IsOpen).Select(w => w.name)) + session.Log.ToString());
            Assert.True(owned >= 0);
            Assert.True(carterBuys > 0);
            // The total result counted Carter's day in.
            Assert.Equal(jack.CarterCompetitionTabs.ToString(), carterShown);
            Assert.True(jack.CarterCompetitionTabs > carterTotal);
            Assert.True(jack.CarterRemainingTabs < 20 + jack.CarterCompetitionTabs - carterTotal);
            BackToTheMainMenu(session, seen);
        }

        /// <summary>The morning at the shift's start, played until the player leaves it (for the vinyl room or the map).</summary>
        private void PlayTheMorning(System.Func<bool> answer)
        {
            GameLevelManager.LoadLevel("ShiftStart");
            Assert.True(session.RunUntil(() => SceneName == "ShiftStart" && !GameLevelManager.IsLoading, 600), session.Log.ToString());
            Assert.True(session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0 && !answer())
                {
                    Answer();
                    if (Open<DayOffWindow>() != null)
                    {
                        Press<DayOffWindow>("Content/DenyButton");
                    }
                }
                return SceneName != "ShiftStart";
            }, 12000), string.Join(",", Object.FindObjectsOfType<BaseWindow>().Where(w => w.IsOpen).Select(w => w.name)) + session.Log.ToString());
        }

        [Fact]
        public void PercysBrotherAsksForLeaveAndBringsTheNewspapers()
        {
            // The day he is back from his holiday, his request comes first in the morning; the player says yes.
            TutorialSettings seen = NewGame();
            GameManager.InitializeNewDay(GameParametersDatabase.Instance.PercyBrtotherBackFromVocationDay);
            Employee brother = GameManager.State.Employees[PercyBrother.Id];
            bool asked = false;
            PlayTheMorning(() =>
            {
                PercyBrotherConfirmationWindow window = Open<PercyBrotherConfirmationWindow>();
                if (window == null)
                {
                    return false;
                }
                Assert.Same(brother, window.GetComponentInChildren<UnitInfoCard>().Employee);
                Player.Program.Call(asked ? "PercyBrotherConfirmationWindow.Close" : "PercyBrotherConfirmationWindow.Yes");
                asked = true;
                return true;
            });
            Assert.True(asked);
            Assert.False(brother.IsWorkingToday);
            Assert.True(GameManager.State.Employees.PercyBrother.ShouldBringNewspapers);

            // The next day he is ordered to work: his message comes with the newspapers, which the player reads.
            brother.IsOrderedToWork = true;
            GameManager.InitializeNewDay(GameManager.State.Day + 1);
            bool newspapers = false;
            PlayTheMorning(() =>
            {
                if (Open<NewspaperScreen>() == null)
                {
                    return false;
                }
                newspapers = true;
                Player.Program.Call("press Submit");
                return true;
            });
            Assert.True(newspapers);
            Assert.False(GameManager.State.Employees.PercyBrother.ShouldBringNewspapers);
            BackToTheMainMenu(session, seen);
        }

        private static string Text(object window, string field)
        {
            return ((TMPro.TextMeshProUGUI)window.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).text;
        }

        [Fact]
        public void TwoOfficersNextToEachOtherAskForADayOffAndBothAreLetGo()
        {
            TutorialSettings seen = NewGame();
            GameManager.InitializeNewDay(5);
            ((System.Collections.IList)typeof(ShiftStartScreen).GetField("scheduledActions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            PropertyInfo reason = typeof(Employee).GetProperty("DayOffReasonIndex");
            var shift = GameManager.State.Employees.CurrentShift;
            Assert.True(shift.Count >= 3);
            foreach (Employee e in shift)
            {
                reason.SetValue(e, 0);
            }
            Employee first = shift[0], second = shift[1];
            reason.SetValue(first, 1);
            reason.SetValue(second, 1);

            // The player lets the first go home; the next in the shift is asked too.
            var asked = new System.Collections.Generic.List<Employee>();
            PlayTheMorning(() =>
            {
                DayOffWindow window = Open<DayOffWindow>();
                if (window == null)
                {
                    return false;
                }
                Employee cop = window.GetComponentInChildren<UnitInfoCard>(true).Employee;
                if (!asked.Contains(cop))
                {
                    asked.Add(cop);
                }
                Press<DayOffWindow>("Content/AcceptButton");
                return true;
            });
            Assert.Equal(new[] { first, second }, asked);
            Assert.False(first.IsWorkingToday);
            Assert.False(second.IsWorkingToday);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void AUniqueCopAsksForADayOffAndTheStinkingCopOffersToGoHome()
        {
            // The stinking cop has worked two days in a row; the mornings come until a unique cop also asks for a day off.
            TutorialSettings seen = NewGame();
            int day = GameParametersDatabase.Instance.StinkyArrivalDay + 1;
            GameManager.InitializeNewDay(day);
            Employee stinky = GameManager.State.Employees.HireInstantly("COP0002");
            Assert.Equal(11, stinky.CharacterPreset);
            System.Func<Employee> asking = () => GameManager.State.Employees.CurrentShift.FirstOrDefault(c => c != stinky && c.HasUniqueCharacterPreset && c.DayOffReasonIndex != 0);
            for (int i = 0; i < 60 && !(stinky.IsWorkingToday && stinky.WorkingDaysInARow >= 2 && asking() != null); i++)
            {
                stinky.IsOrderedToWork = true;
                stinky.WorkingDaysInARow = 2;
                // The game starts a day once: what the day just started anew had scheduled for its morning goes with it.
                ((System.Collections.IList)typeof(ShiftStartScreen).GetField("scheduledActions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
                GameManager.InitializeNewDay(day);
            }
            Employee cop = asking();
            Assert.NotNull(cop);

            // The player asks the question, hears the answer and keeps him; he lets the stinking cop go home.
            string key = $"UREASON{cop.CharacterPreset:0000}_{cop.DayOffReasonIndex}_";
            bool asked = false, offered = false;
            PlayTheMorning(() =>
            {
                DayOffWindow dayOff = Open<DayOffWindow>();
                EmployeeConfirmationWindow offer = Open<EmployeeConfirmationWindow>();
                if (dayOff != null && !asked && dayOff.GetComponentInChildren<UnitInfoCard>(true).Employee == cop)
                {
                    Assert.Equal(TextDatabase.Localize(key + "TEXT"), Text(dayOff, "Message"));
                    Assert.Equal(TextDatabase.Localize(key + "QUESTION"), Text(dayOff, "QuestionText"));
                    Press<DayOffWindow>("Content/QuestionButton");
                    Assert.Equal(TextDatabase.Localize(key + (cop.IsTellingTruthForDayOff ? "TRUTH" : "LIE")), Text(dayOff, "Answer"));
                    Assert.NotEmpty(Text(dayOff, "Answer"));
                    Press<DayOffWindow>("Content/DenyButton");
                    asked = true;
                    return true;
                }
                if (offer != null && offer.GetComponentInChildren<UnitInfoCard>(true).Employee == stinky)
                {
                    Assert.Equal(TextDatabase.Localize("UREASON0011_MESSAGE2"), Text(offer, "Message"));
                    Assert.NotEmpty(Text(offer, "Message"));
                    Press<EmployeeConfirmationWindow>("Content/YesButton");
                    offered = true;
                    return true;
                }
                return false;
            });
            Assert.True(asked && offered);
            Assert.False(stinky.IsWorkingToday);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void TheColdOpensCopArrivesSuddenlyInHisOwnWordsAndJoinsTheStaff()
        {
            // On his day, at his hour, the officer of the first night comes to the station: the player reads what he says.
            TutorialSettings seen = NewGameOnTheMap(session, GameParametersDatabase.Instance.CharlieArrivalDay);
            SkipTo(GameParametersDatabase.Instance.CharlieArrivalTime);
            EmployeeMessageWithoutStatsWindow window = null;
            Assert.True(Play(() => (window = Open<EmployeeMessageWithoutStatsWindow>()) != null && Text(window, "Surname") == TextDatabase.Localize("COP0073_SURNAME"), 3000), session.Log.ToString());
            Assert.Equal(TextDatabase.Localize("COP0073_SuddenlyArrived"), Text(window, "Message"));
            Assert.NotEmpty(Text(window, "Message"));
            Player.Program.Call("EmployeeMessageWithoutStatsWindow.Close");
            Assert.True(session.RunUntil(() => GameManager.State.Employees.Contains("COP0073"), 600), session.Log.ToString());
            BackToTheMainMenu(session, seen);
        }

        /// <summary>Fry's payment day on the map, played to its end with the player's answer to each offer (the loan's, then Fry's); true once Fry's was answered.</summary>
        private bool FrysPaymentDay(bool yes)
        {
            SkipTo(23.9f);
            bool answered = false;
            Screens.Play(session, () => answered, 3000, () =>
            {
                ConfirmationWithImageWindow window = Open<ConfirmationWithImageWindow>();
                if (window == null)
                {
                    Answer();
                    return;
                }
                answered = Text(window, "Title") == TextDatabase.Localize("FryMessageTitle");
                Press(window, yes ? "Content/YesButton" : "Content/NoButton");
            });
            return answered && session.RunUntil(() => !ConfirmationWithImageWindow.AnyIsOpen, 600);
        }

        /// <summary>The next morning's day screen (it starts the next day), clicked on until it leaves for the shift or a game over window opens.</summary>
        private GameOverWindow NextMorning()
        {
            GameLevelManager.LoadLevel("DayStart");
            GameOverWindow over = null;
            Assert.True(session.RunUntil(() =>
            {
                if (Time.frameCount % 60 == 0)
                {
                    Player.Program.Call("press Submit");
                }
                return (over = Open<GameOverWindow>()) != null || SceneName == "ShiftStart";
            }, 3000), session.Log.ToString());
            return over;
        }

        [Fact]
        public void FryIsPaidWithTheLoanAndAnUnpaidFryEndsTheGame()
        {
            // Payment day: the player takes the moneylender's loan, pays Fry, and the next day comes.
            TutorialSettings seen = NewGameOnTheMap(session, GameParametersDatabase.Instance.FirstFryPaymentDay);
            Jack jack = GameManager.State.Jack;
            int money = jack.Money;
            Assert.True(money < GameParametersDatabase.Instance.FryPaymentAmount);
            Assert.True(FrysPaymentDay(true), session.Log.ToString());
            Assert.True(jack.MoneylenderDebt > 0);
            Assert.False(jack.FryIsUnpaid);
            // Paid out of his money and the loan, which comes back with 2000 to 5000 on top.
            Assert.InRange(jack.Money, 0, money + jack.MoneylenderDebt - GameParametersDatabase.Instance.FryPaymentAmount - 2000);
            Assert.Null(NextMorning());
            Assert.Equal(GameParametersDatabase.Instance.FirstFryPaymentDay + 1, GameManager.State.Day);

            // In another game he says no to both: the next morning's screen ends the game and says why.
            NewGameOnTheMap(session, GameParametersDatabase.Instance.FirstFryPaymentDay);
            Assert.True(FrysPaymentDay(false), session.Log.ToString());
            Assert.True(GameManager.State.Jack.FryIsUnpaid);
            GameOverWindow over = NextMorning();
            Assert.NotNull(over);
            Assert.Equal(TextDatabase.Localize("GameOverFryTitle"), Text(over, "Message"));
            Assert.Equal(TextDatabase.Localize("GameOverFryDescription"), Text(over, "Description"));
            Press<GameOverWindow>("Content/MainMenuButton");
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && Object.FindObjectOfType<MainMenu>() != null && !ScreenFade.IsFading, 1800), session.Log.ToString());
            GameSettings.Current.Tutorial = seen;
        }

        [Fact]
        public void TheDayBeforeTheLastEndsOnTheFinalShiftScreenWithItsTitle()
        {
            TutorialSettings seen = NewGameOnTheMap(session, GameParametersDatabase.Instance.NumDays - 1);
            GameManager.State.UpdateDay(GameManager.State.ActualDayLengthInSeconds);
            GameManager.State.LoadNextEndTheDayLevel();
            FinalDayTomorrowShiftScreen screen = null;
            Assert.True(Play(() => (screen = Open<FinalDayTomorrowShiftScreen>()) != null, 6000), session.Log.ToString());
            Assert.Equal(TextDatabase.Localize("FinalDayShiftTitle"), screen.transform.Find("Content/Title").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal(TextDatabase.Localize("FinalDayShiftInstruction"), screen.transform.Find("Content/Instruction").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.NotEmpty(screen.transform.Find("Content/Title").GetComponent<TMPro.TextMeshProUGUI>().text);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void OneCopOnTheShiftGetsTheChiefArrested()
        {
            // Day 1 is over; the player has ordered a single officer to work tomorrow.
            TutorialSettings seen = NewGame();
            GameManager.InitializeNewDay();
            GameManager.StartTheDay();
            GameManager.EndTheDay();
            foreach (Employee cop in GameManager.State.Employees.Employees)
            {
                cop.IsOrderedToWork = cop == GameManager.State.Employees.Employees[0];
            }
            GameManager.InitializeNewDay();
            GameLevelManager.LoadLevel("Map");
            GameOverWindow window = null;
            Assert.True(Play(() => (window = Open<GameOverWindow>()) != null, 3000), session.Log.ToString());
            Assert.Equal(ArrestReasons.TooFewCops, GameManager.State.Jack.ArrestReason);
            Assert.Equal(TextDatabase.Localize("GameOverTooFewCopsTitle"), ((TMPro.TextMeshProUGUI)typeof(GameOverWindow).GetField("Message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).text);

            // The game is over: its button leads back to the main menu.
            Press<GameOverWindow>("Content/MainMenuButton");
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && Object.FindObjectOfType<MainMenu>() != null && !ScreenFade.IsFading, 1800), session.Log.ToString());
            Assert.Null(GameManager.State);
            GameSettings.Current.Tutorial = seen;
        }
    }
}
