using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    /// <summary>The windows the player opens on the map and around the shift: the top buttons, trade, friends, inventory, vinyl room, food.</summary>
    [Collection("Game")]
    public class MapWindowsTests
    {
        private readonly GameSession session;

        public MapWindowsTests(GameSession session)
        {
            this.session = session;
        }

        /// <summary>A new game on that day, in that scene, with the tutorials seen as they are (the flag copy is given back by BackToTheMainMenu).</summary>
        private TutorialSettings Start(int day, string scene)
        {
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600), session.Log.ToString());
            TutorialSettings seen = SeeTutorialsOnACopy();
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            GameManager.InitializeNewDay(day);
            GameLevelManager.LoadLevel(scene);
            Assert.True(Play(session, () => SceneName == scene && !GameLevelManager.IsLoading, 1200), session.Log.ToString());
            return seen;
        }

        [Fact]
        public void TheAffairsHubOpensItsTabs()
        {
            TutorialSettings seen = Start(2, "Map");
            Assert.True(Play(session, () => GameManager.DayStarted && !WindowManager.AnyWindowOpen, 3000), session.Log.ToString());

            // The top button opens the hub; each open tab opens its window, whose back button returns to the hub, which the player closes.
            foreach (string tab in new[] { "Personnel", "Backlog" })
            {
                Assert.True(StandIn.Pointer.Click("AffairsButton"));
                Assert.True(Play(session, () => Open<AffairsScreen>() != null, 600), session.Log.ToString());
                // Without an assault, working case or gang their tabs can't be clicked.
                Assert.Equal(new[] { true, true, false, false, false }, Open<AffairsScreen>().transform.Find("Content/List").GetComponentsInChildren<Button>().Select(b => b.interactable));
                Assert.True(StandIn.Pointer.Click("List/" + tab));
                Assert.True(Play(session, () => Object.FindObjectsOfType<BaseWindow>().Any(w => w.CompletelyOpen && w.GetType().Name.StartsWith(tab)), 600), session.Log.ToString());
                Assert.True(StandIn.Pointer.Click("Content/BackButton"));
                Assert.True(Play(session, () => Open<AffairsScreen>() != null, 600), session.Log.ToString());
                Assert.True(StandIn.Pointer.Click("AffairsScreen(Clone)/Content/CloseButton"));
                Assert.True(Play(session, () => !WindowManager.AnyWindowOpen, 600), session.Log.ToString());
            }
            // Who waits on the closed hub's close goes on at once.
            bool closed = false;
            AffairsScreen.Instance.Close(() => closed = true);
            Assert.True(closed);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void TheBacklogListsThePastMessagesByDayAndShowsOneAgain()
        {
            // Day 7, as the debug day changer reaches it, with a message read the day before; the player reads the day's messages.
            TutorialSettings seen = Start(7, "Map");
            int logStart = session.Log.ToString().Length;
            GameManager.State.Backlog.AddMessage(new BacklogMessage { Day = 6, Title = "Yesterday's news", Text = "Read yesterday." });
            Assert.True(Play(session, () => GameManager.DayStarted && GameManager.State.Backlog.Count > 1 && !WindowManager.AnyWindowOpen, 3000), session.Log.ToString());

            // The backlog lists them under their days, the newest first; a click on one shows it again.
            Assert.True(PlayLines("click AffairsButton", "click List/Backlog"), session.Log.ToString());
            Assert.True(Play(session, () => Open<BacklogScreen>() != null, 600), session.Log.ToString());
            BacklogDayItem[] days = Open<BacklogScreen>().GetComponentsInChildren<BacklogDayItem>();
            Assert.Equal(new[] { 7, 6 }, days.Select(d => d.Day));
            Assert.Equal("Yesterday's news", days[1].GetComponentInChildren<BacklogMessageItem>().GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            BacklogMessage read = GameManager.State.Backlog[1];
            Assert.True(PlayLines("click BacklogMessageItem(Clone)"), session.Log.ToString());
            Assert.True(Play(session, () => Open<GenericMessageWindow>()?.transform.Find("Content/Title").GetComponent<TMPro.TextMeshProUGUI>().text == read.Title, 600, () => { }), session.Log.ToString());
            Assert.True(PlayLines("click GenericMessageWindow(Clone)/Content/CloseButton", "click Content/BackButton", "click AffairsScreen(Clone)/Content/CloseButton"), session.Log.ToString());
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void TradeBuysFromOneMerchantAndSellsToAnother()
        {
            TutorialSettings seen = Start(2, "Map");
            // The loot storage is open and two merchants are unlocked, as their side quests leave them; the player carries pepper spray.
            GameManager.State.Merchants.OpenLootStorage();
            GameManager.State.Merchants.Merchants[0].Unlocked = true;
            GameManager.State.Merchants.Merchants[1].Unlocked = true;
            GameManager.State.Inventory.Items.Add(TacticsItems.PepperSpray);
            Assert.True(Play(session, () => GameManager.DayStarted && !WindowManager.AnyWindowOpen, 3000), session.Log.ToString());

            Assert.True(StandIn.Pointer.Click("TradeButton"));
            MerchantItem[] merchants = null;
            Assert.True(Play(session, () => Open<TradeWindow>() != null && (merchants = Object.FindObjectsOfType<MerchantItem>().Where(m => m.gameObject.activeInHierarchy).ToArray()).Length == 2
                && Object.FindObjectOfType<TradeMainPage>().HasFocus, 600), session.Log.ToString());

            // The first merchant's buy button, then a baton.
            int money = GameManager.State.Jack.Money;
            StandIn.Pointer.Click(merchants.First(m => m.Merchant.Index == 1).transform.Find("Buy").gameObject);
            TradeBuyItem baton = null;
            Assert.True(Play(session, () => Object.FindObjectOfType<TradeBuyPage>()?.HasFocus == true && Object.FindObjectOfType<TradeMainPage>() == null
                && (baton = Object.FindObjectsOfType<TradeBuyItem>().FirstOrDefault(i => i.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == TacticsItems.Baton.GetName())) != null, 600), session.Log.ToString());
            Assert.Equal(4, Object.FindObjectsOfType<TradeBuyItem>().Length);
            StandIn.Pointer.Click(baton.gameObject);
            Assert.Equal(money - baton.Price, GameManager.State.Jack.Money);
            Assert.Contains(TacticsItems.Baton, GameManager.State.Inventory.Items);

            // Back to the merchants; the second one buys the pepper spray.
            Assert.True(StandIn.Pointer.Click("BuyPage/BackButton"));
            Assert.True(Play(session, () => Object.FindObjectOfType<TradeMainPage>()?.HasFocus == true && Object.FindObjectOfType<TradeBuyPage>() == null, 600), session.Log.ToString());
            money = GameManager.State.Jack.Money;
            StandIn.Pointer.Click(merchants.First(m => m.Merchant.Index == 2).transform.Find("Sell").gameObject);
            TradeSellItem spray = null;
            Assert.True(Play(session, () => Object.FindObjectOfType<TradeSellPage>()?.HasFocus == true && Object.FindObjectOfType<TradeMainPage>() == null
                && (spray = Object.FindObjectsOfType<TradeSellItem>().FirstOrDefault(i => i.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == TacticsItems.PepperSpray.GetName())) != null, 600), session.Log.ToString());
            int sprays = GameManager.State.Inventory.GetItemCount(TacticsItems.PepperSpray);
            StandIn.Pointer.Click(spray.gameObject);
            Assert.Equal(money + spray.Price, GameManager.State.Jack.Money);
            Assert.Equal(sprays - 1, GameManager.State.Inventory.GetItemCount(TacticsItems.PepperSpray));

            // The storage lists one row for each kind of loot and item the player holds.
            Assert.True(StandIn.Pointer.Click("SellPage/BackButton"));
            Assert.True(Play(session, () => Object.FindObjectOfType<TradeMainPage>()?.HasFocus == true && Object.FindObjectOfType<TradeSellPage>() == null, 600), session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("MainPage/StorageButton"));
            Assert.True(Play(session, () => Object.FindObjectOfType<TradeStoragePage>()?.HasFocus == true && Object.FindObjectOfType<TradeMainPage>() == null, 600), session.Log.ToString());
            Assert.Equal(GameManager.State.Loot.Distinct().Count() + GameManager.State.Inventory.Items.Distinct().Count(), Object.FindObjectOfType<TradeStoragePage>().GetComponentsInChildren<TradeItem>().Length);
            // Back to the merchants by the storage's button, then the main page's close.
            Assert.True(StandIn.Pointer.Click("StoragePage/CloseButton"));
            Assert.True(Play(session, () => Object.FindObjectOfType<TradeMainPage>()?.HasFocus == true && Object.FindObjectOfType<TradeStoragePage>() == null, 600), session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("MainPage/CloseButton"));
            Assert.True(Play(session, () => !WindowManager.AnyWindowOpen, 600), session.Log.ToString());
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void FriendsArePagedAndTrainACop()
        {
            TutorialSettings seen = Start(3, "Map");
            foreach (string id in new[] { "FRIEND0001", "FRIEND0002", "FRIEND0007" })
            {
                GameManager.State.Friends[id].Unlocked = true;
            }
            GameManager.State.Jack.Money = 2000;
            Assert.True(Play(session, () => GameManager.DayStarted && !WindowManager.AnyWindowOpen, 3000), session.Log.ToString());

            // Opened and closed without buying: the day's clock runs on.
            Assert.True(PlayLines("click FriendButton", "click FriendsWindow(Clone)/Content/CloseButton"), session.Log.ToString());
            float hours = GameManager.State.HoursPassed;
            Assert.True(Play(session, () => !WindowManager.AnyWindowOpen && GameManager.State.HoursPassed > hours, 600), session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("FriendButton"));
            Assert.True(Play(session, () => Open<FriendsWindow>() != null, 600), session.Log.ToString());
            // Next pages to the second friend: the page counter's dot moves.
            Assert.True(StandIn.Pointer.Click("Content/NextButton"));
            Assert.True(Play(session, () => !Object.FindObjectOfType<FriendList>().DoingAnimation, 600), session.Log.ToString());
            Image[] dots = Object.FindObjectOfType<PageCounter>().GetComponentsInChildren<Image>();
            Assert.Equal(new[] { 0.5f, 1f, 0.5f }, dots.Select(d => d.color.a).ToArray());
            // The second friend trains intelligence: bought, its call comes up on the map and a cop is sent.
            Friend friend = GameManager.State.Friends[1];
            Buy(friend);
            FriendAssignment training = (FriendAssignment)Dispatch(friend, e => e.Stats[Characteristics.Intelligence] < 3, "FriendDispatchWindow");
            Employee cop = (Employee)training.AllocatedResources[0];
            int professionalism = cop.Stats.Professionalism;
            Assert.True(Play(session, () => training.IsCallFinished && !WindowManager.AnyWindowOpen, 6000), string.Join(",", Object.FindObjectsOfType<BaseWindow>().Where(w => w.IsOpen).Select(w => w.name)) + session.Log.ToString());
            Assert.True(cop.Stats.Professionalism > professionalism);

            // The rehab cure: an alcoholic cop is driven there by another.
            friend = GameManager.State.Friends[2];
            Employee drinker = GameManager.State.Employees.CurrentShift.First(e => e.IsAvailable);
            drinker.Stats.MakeAlcoholic();
            Assert.True(StandIn.Pointer.Click("FriendButton"));
            Assert.True(Play(session, () => Open<FriendsWindow>() != null, 600), session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("Content/NextButton"));
            Assert.True(Play(session, () => !Object.FindObjectOfType<FriendList>().DoingAnimation, 600), session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("Content/NextButton"));
            Assert.True(Play(session, () => !Object.FindObjectOfType<FriendList>().DoingAnimation, 600), session.Log.ToString());
            Buy(friend);
            CureAlcoholismAssignment cure = (CureAlcoholismAssignment)Dispatch(friend, e => e != drinker, "CureAlcoholismDispatchWindow", drinker);
            Assert.Equal(drinker, cure.Passenger);
            Assert.True(Play(session, () => drinker.Stats.CuredFromAlcoholism && !WindowManager.AnyWindowOpen, 20000), session.Log.ToString());
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void TheTopPanelsMoneyFollowsABuy()
        {
            // The top panel shows the money; a friend's service bought from the map shows its price beside it, then the money left.
            TutorialSettings seen = Start(3, "Map");
            GameManager.State.Friends["FRIEND0003"].Unlocked = true;
            GameManager.State.Jack.Money = 2000;
            Transform panel = Object.FindObjectOfType<MoneyInTopPanel>().transform;
            TMPro.TextMeshProUGUI money = panel.Find("Money").GetComponent<TMPro.TextMeshProUGUI>();
            GameObject change = panel.Find("Change").gameObject;
            Assert.True(Play(session, () => GameManager.DayStarted && !WindowManager.AnyWindowOpen && money.text == "$2,000", 3000), money.text + session.Log.ToString());
            Assert.True(PlayLines("click FriendButton", "click Current/Button"));
            Assert.True(session.RunUntil(() => change.activeSelf, 600), session.Log.ToString());
            Assert.Equal("-$160", change.GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(Play(session, () => money.text == "$1,840" && !change.activeSelf, 600), money.text);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void ShiftInventoryIsGivenByHand()
        {
            TutorialSettings seen = Start(2, "ShiftStart");
            foreach (TacticsItems item in System.Enum.GetValues(typeof(TacticsItems)).Cast<TacticsItems>().Skip(1))
            {
                GameManager.State.Inventory.Items.Add(item);
            }
            Assert.True(Play(session, () => Open<ShiftInventoryScreen>() != null, 3000), string.Join(",", Object.FindObjectsOfType<BaseWindow>().Where(w => w.IsOpen).Select(w => w.name)) + session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("Content/ContinueButton"));

            // A click on a cop's card, once the inventory is in, takes his items back; a click on each of four items gives them to him.
            UnitInfoCard card = Open<ShiftInventoryScreen>().GetComponentsInChildren<UnitInfoCard>().First(c => c.gameObject.activeInHierarchy && c.Interactable && c.Employee.CharacterPreset != 10);
            ItemsList list = Object.FindObjectOfType<ItemsList>();
            Assert.True(session.RunUntil(() =>
            {
                if (!list.IsVisible)
                {
                    Click(card);
                }
                return list.IsVisible;
            }, 600), session.Log.ToString());
            Assert.Empty(card.Employee.Items);
            ItemButton[] buttons = list.GetComponentsInChildren<ItemButton>();
            Assert.Equal(6, buttons.Length);
            foreach (ItemButton button in buttons.Skip(2))
            {
                StandIn.Pointer.Click(button.gameObject);
            }
            Assert.Equal(buttons.Skip(2).Select(b => b.Item), card.Employee.Items);

            // Auto assign takes them back and deals the inventory round the shift: each officer's card shows his items' icons.
            Assert.True(PlayLines("click AutoAssignButton"), session.Log.ToString());
            UnitInfoCard[] cards = Open<ShiftInventoryScreen>().GetComponentsInChildren<UnitInfoCard>().Where(c => c.gameObject.activeInHierarchy).ToArray();
            Assert.All(cards, c => Assert.NotEmpty(c.Employee.Items));
            Assert.All(cards, c => Assert.Equal(System.Math.Min(c.Employee.Items.Count, 4), Enumerable.Range(0, 4).Count(i => c.transform.Find("Stats/Item" + i).GetComponent<Image>().enabled)));
            TacticsItems[] given = card.Employee.Items.ToArray();
            Assert.True(StandIn.Pointer.Click("Content/ContinueButton"));
            Assert.True(Play(session, () => SceneName != "ShiftStart", 1200), session.Log.ToString());
            Assert.Equal(given, card.Employee.Items);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void TheVinylRoomPlaysTheChosenCoverOnTheMap()
        {
            TutorialSettings seen = Start(8, "VinylRoom");
            // A click on the second cover opens it; Next turns to the third, which the player picks.
            Assert.True(StandIn.Pointer.Click("Covers/Cover1"));
            Assert.True(Play(session, () => Open<VinylCoverWindow>() != null, 600), session.Log.ToString());
            VinylCoverList list = Object.FindObjectOfType<VinylCoverList>();
            Assert.True(Play(session, () =>
            {
                StandIn.Pointer.Click("Content/NextButton");
                return list.DoingAnimation;
            }, 600), session.Log.ToString());
            // Submit while the covers slide picks nothing; the cover shown after the slide is picked.
            Player.Program.Call("press Submit");
            Assert.True(Play(session, () => !list.DoingAnimation, 600), session.Log.ToString());
            Player.Program.Call("VinylCoverWindow.CoverSelected");
            string music = VinylDatabase.Instance.Items[2].Id;
            Assert.True(Play(session, () => SceneName == "Map" && !GameLevelManager.IsLoading, 1800), session.Log.ToString());
            Assert.Contains(MusicManager.Instance.GetComponentsInChildren<AudioSource>(true), a => a.clip != null && a.clip.name == music && a.isPlaying);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void FoodDeliveryArrowsChangeTheDish()
        {
            TutorialSettings seen = Start(17, "FoodDelivery");
            Assert.True(Play(session, () => Open<FoodSelectionScreen>() != null, 600), session.Log.ToString());
            FoodSelectionScreen screen = Open<FoodSelectionScreen>();
            TMPro.TextMeshProUGUI main = screen.transform.Find("Content/Column1/Food").GetComponent<TMPro.TextMeshProUGUI>();
            Image dish = screen.transform.Find("Content/Column1/Images/Image0").GetComponent<Image>();
            // Each click on the main dish's arrows shows the next dish once the last one has faded and slid away: right, right, left.
            foreach (var (arrow, shown) in new[] { ("Right", 8), ("Right", 9), ("Left", 8) })
            {
                Assert.True(StandIn.Pointer.Click("Column1/" + arrow));
                Assert.True(Play(session, () => main.text == FoodOrderDatabase.GetItemName(shown) && dish.sprite.name == FoodOrderDatabase.GetItemImage(shown).name
                    && dish.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"), 600), main.text + session.Log.ToString());
            }
            Assert.True(StandIn.Pointer.Click("Content/NextButton"));
            Assert.True(Play(session, () => SceneName != "FoodDelivery", 1800), session.Log.ToString());
            BackToTheMainMenu(session, seen);
        }

        /// <summary>At the open friends window, the shown friend's buy control; the window then closes.</summary>
        private void Buy(Friend friend)
        {
            FriendItem item = Object.FindObjectsOfType<FriendItem>().Single(f => f.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Any(t => t.text == friend.Name));
            StandIn.Pointer.Click(item.transform.Find("Button").gameObject);
            Assert.True(Play(session, () => !WindowManager.AnyWindowOpen, 600), session.Log.ToString());
        }

        /// <summary>The friend's call, clicked on the call list; into its dispatch window go the first available cop that fits, then the given cops; sent.</summary>
        private Assignment Dispatch(Friend friend, System.Func<Employee, bool> fits, string window, params Employee[] cops)
        {
            CallListItem item = null;
            FieldInfo call = typeof(CallListItem).GetField("call", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(Play(session, () => (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => (call.GetValue(i) as Assignment)?.Id == friend.Id)) != null, 3000), session.Log.ToString());
            Assert.True(Play(session, () =>
            {
                if (DispatchWindow.CurrentDispatch == null)
                {
                    StandIn.Pointer.Click(item.gameObject);
                }
                return DispatchWindow.CurrentDispatch != null && DispatchWindow.CurrentDispatch.CompletelyOpen;
            }, 1200), session.Log.ToString());
            ResourceCard[] cards = MapCardList.Instance.GetComponentsInChildren<ResourceCard>();
            StandIn.Pointer.Click(cards.First(c => c.Resource is Employee e && e.IsAvailable && fits(e) && DispatchWindow.CurrentDispatch.CanAcceptCard(c)).gameObject);
            foreach (Employee cop in cops)
            {
                StandIn.Pointer.Click(cards.First(c => c.Resource == cop).gameObject);
            }
            Assignment sent = (Assignment)call.GetValue(item);
            Player.Program.Call(window + ".Send");
            Assert.True(sent.OfficersSent, session.Log.ToString());
            return sent;
        }
    }
}
