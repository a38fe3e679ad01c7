using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class GangTests
    {
        private readonly GameSession session;

        public GangTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void TheColdOpensTieIsInterrogatedThenThePrologueGoesOn()
        {
            // After the cold open's mission the day start plays the prologue: its story scenes, then the tie's interrogation.
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            int logStart = session.Log.ToString().Length;
            GameManager.InitializeColdOpen();
            DayStartScreen.AfterColdOpen = true;
            GameLevelManager.LoadLevel("DayStart");
            Assert.True(session.RunUntil(() => SceneName == "DayStart" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1800), session.Log.ToString());
            GangInterrogationScreen screen = null;
            Assert.True(session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0)
                {
                    Player.Program.Call("press Submit");
                }
                return (screen = Open<GangInterrogationScreen>()) != null;
            }, 60000), session.Log.ToString().Substring(logStart));

            // Each pack's questions come up as buttons; the player picks one and reads the answer.
            for (int pack = 1; pack <= 2; pack++)
            {
                GangInterrogationButton[] questions = null;
                Assert.True(session.RunUntil(() => (questions = screen.GetComponentsInChildren<GangInterrogationButton>()).Length == 3, 600), session.Log.ToString().Substring(logStart));
                TMPro.TextMeshProUGUI answer = screen.transform.Find("Content/Answer/Text").GetComponent<TMPro.TextMeshProUGUI>();
                string before = answer.text;
                StandIn.Pointer.Click(questions[0].gameObject);
                Assert.True(session.RunUntil(() => answer.text != before, 600));
                // A key press goes on to the next questions.
                Assert.True(session.RunUntil(() =>
                {
                    if (Time.frameCount % 30 == 0)
                    {
                        Player.Program.Call("press Submit");
                    }
                    return screen.GetComponentsInChildren<GangInterrogationButton>().Length == 0;
                }, 600), session.Log.ToString().Substring(logStart));
            }
            // The tie is led away and the prologue goes on with its next scenes, up to the letter (the story scene tests play the letter on).
            Assert.True(session.RunUntil(() => GenericStoryScene<LetterToChildren>.IsVisible, 6000), session.Log.ToString().Substring(logStart));
            Assert.True(screen.CompletelyClosed);
            string log = session.Log.ToString().Substring(logStart);
            Assert.DoesNotContain("[Exception]", log.Substring(0, log.IndexOf("lettertochildren")));

            // The next test starts from the main menu.
            GameLevelManager.LoadLevel("MainMenu");
            Assert.True(session.RunUntil(() => SceneName == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1800), session.Log.ToString().Substring(logStart));
        }

        /// <summary>The window's answers and messages read, as the player closes them.</summary>
        private static void AnswerGangWindows()
        {
            foreach (string window in new[] { "InterrogationResultWindow", "TortureMessageWindow" })
            {
                BaseWindow w = (BaseWindow)Object.FindObjectOfType(StandIn.AssetReader.FindType(window));
                if (w != null && w.CompletelyOpen)
                {
                    Press(w, "Content/CloseButton");
                }
            }
            Answer();
        }

        [Fact]
        public void AGangsMemberIsInterrogatedThenTorturedAtABoughtLocationUntilHeTalks()
        {
            // A shift runs; the Woodsmen's first member was arrested and the player took up the gang (as the arrest's window
            // does); a church for tortures was found (as its side story does).
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            int logStart = session.Log.ToString().Length;
            GameManager.GameOver();
            GameManager.NewGame();
            GameManager.InitializeNewDay(9);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(session, () => SceneName == "Map" && GameManager.DayStarted && !WindowManager.AnyWindowOpen, 6000), session.Log.ToString());
            Gang gang = new Gang();
            gang.Initialize("WOODSMEN");
            GameManager.State.Gangs.StartInvestigation(gang, true);
            GangMember member = gang.Members[0];
            member.IsArrested = true;
            GameManager.State.Gangs.ChurchUnlocked = true;
            GameManager.State.Gangs.DoctorIsUnlocked = true;
            GameManager.State.Jack.EarnMoney(GameParametersDatabase.Instance.TortureChurchLocationPrice + GameParametersDatabase.Instance.TortureMedicalDossierPrice);
            int money = GameManager.State.Jack.Money;

            // Affairs lists the gang; its card opens the gang screen with its five members, the first one arrested. The gang
            // screen's close goes back to the list during the day, and the card opens it again.
            BaseWindowSingleton<AffairsScreen>.Instance.OpenGangs();
            Assert.True(Play(session, () => Open<GangsListScreen>() != null, 600), session.Log.ToString().Substring(logStart));
            GangScreen screen = null;
            for (int i = 0; i < 2; i++)
            {
                // (A tutorial that comes up meanwhile is read first.)
                Assert.True(Play(session, () =>
                {
                    if (Open<GangsListScreen>()?.HasFocus == true)
                    {
                        StandIn.Pointer.Click(Open<GangsListScreen>().GetComponentsInChildren<UnityEngine.UI.Button>()[0].gameObject);
                    }
                    return (screen = Open<GangScreen>()) != null && screen.HasFocus;
                }, 600), session.Log.ToString().Substring(logStart));
                Assert.True(i == 1 || Play(session, () => (screen.HasFocus ? Press(screen, "Content/CloseButton") : true) && Open<GangsListScreen>()?.HasFocus == true, 600), session.Log.ToString().Substring(logStart));
            }
            GangFrame[] frames = screen.GetComponentsInChildren<GangFrame>();
            Assert.Equal(5, frames.Length);
            Assert.True(frames[0].transform.Find("Menu/Interrogate").gameObject.activeSelf);

            // Interrogated, he gets the wrong question and says nothing.
            ClickMenuItem(session, frames[0], "Interrogate");
            GangInterrogationScreen interrogation = null;
            GangInterrogationButton[] questions = null;
            Assert.True(Play(session, () => (interrogation = Open<GangInterrogationScreen>()) != null
                && (questions = interrogation.GetComponentsInChildren<GangInterrogationButton>()).Length == 3, 1200, AnswerGangWindows), session.Log.ToString().Substring(logStart));
            StandIn.Pointer.Click(questions.First(q => q.GetComponentInChildren<TMPro.TextMeshProUGUI>().text != TextDatabase.Localize("WOODSMEN_1_QUESTION1_1")).gameObject);
            Assert.True(Play(session, () =>
            {
                if (Time.frameCount % 30 == 15)
                {
                    Player.Program.Call("press Submit");
                }
                return member.InterrogationFailed && (screen = Open<GangScreen>()) != null;
            }, 1800, AnswerGangWindows), session.Log.ToString().Substring(logStart));
            Assert.True(frames[0].transform.Find("Menu/Torture").gameObject.activeSelf);

            // Tortured: the player pays for the church and uses, each time he may, what breaks the will.
            ClickMenuItem(session, frames[0], "Torture");
            Assert.True(Play(session, () => Open<TortureSelectLocationWindow>() != null && Open<TortureSelectLocationWindow>().transform.Find("Content/Layout/Church").gameObject.activeSelf, 600, AnswerGangWindows), session.Log.ToString().Substring(logStart));
            // The doctor's dossier is bought by its controls' button, then opened and closed by its own; the church can be
            // clicked once the locations have come in.
            Assert.True(PlayLines("click Layout/Dossier", "click Dossier/Controls/Buy"), session.Log.ToString().Substring(logStart));
            Assert.True(member.DossierBought);
            Assert.True(PlayLines("click Layout/Dossier", "click GangInterrogationDossier(Clone)/Content/CloseButton"), session.Log.ToString().Substring(logStart));
            Assert.True(Play(session, () => Object.FindObjectOfType<GangInterrogationDossier>()?.IsOpen != true, 600, AnswerGangWindows), session.Log.ToString().Substring(logStart));
            Assert.True(PlayLines("click Layout/Church"), session.Log.ToString().Substring(logStart));
            Assert.Equal(money - GameParametersDatabase.Instance.TortureChurchLocationPrice - GameParametersDatabase.Instance.TortureMedicalDossierPrice, GameManager.State.Jack.Money);
            // Change place offers the other locations; its close keeps the church.
            GangTortureScreen torture = null;
            Assert.True(Play(session, () => (torture = Open<GangTortureScreen>()) != null && torture.HasFocus, 1200, AnswerGangWindows), session.Log.ToString().Substring(logStart));
            Assert.True(PlayLines("click Root/ChangePlace", "click TortureSelectLocationWindow(Clone)/Content/CloseButton"), session.Log.ToString().Substring(logStart));
            Assert.True(Play(session, () => torture.HasFocus, 600, AnswerGangWindows), session.Log.ToString().Substring(logStart));
            Assert.Equal(GangTortureLocations.Church, typeof(GangTortureScreen).GetField("currentLocation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(torture));
            GangMemberData data = GangMemberDatabase.Instance.GetMemberData("WOODSMEN", 1);
            Assert.True(Play(session, () =>
            {
                TortureButton option = Object.FindObjectsOfType<TortureButton>().FirstOrDefault(b => b.Interactable && data.GetTortureData(b.TortureType).WP < 0 && data.GetTortureData(b.TortureType).HP > -3);
                if (Open<GangTortureScreen>() != null && Open<GangTortureScreen>().HasFocus && option != null)
                {
                    StandIn.Pointer.Click(option.gameObject);
                }
                return member.TortureSucessful && (screen = Open<GangScreen>()) != null;
            }, 6000, AnswerGangWindows), session.Log.ToString().Substring(logStart));

            // He talks: back on the map (the gang list the gang screen came from is closed), the next member's case is sent out.
            Assert.True(member.IsCooperating);
            Assert.True(Play(session, () => Open<InvestigationDispatchWindow>() != null, 1200, () =>
            {
                if (Open<GangsListScreen>() != null)
                {
                    Press<GangsListScreen>("Content/BackButton");
                }
                if (Open<AffairsScreen>() != null)
                {
                    Press<AffairsScreen>("Content/CloseButton");
                }
                AnswerGangWindows();
            }), session.Log.ToString().Substring(logStart));
            Assert.True(gang.Members[1].InvestigationAdded);
            Assert.Equal(gang.Members[1].InvestigationId, ((InvestigationAssignment)DispatchWindow.CurrentDispatch.Assignment).Id);
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            GameManager.EndTheDay();
        }

        [Fact]
        public void AGangsFirstMembersCaseComesUpOnItsDay()
        {
            // Each gang of the gang list starts with its first member's case, called in on its day like any other case.
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            InvestigationData data = InvestigationDatabase.Instance[GangMemberDatabase.Instance.GetMemberData("WOODSMEN", 1).InvestigationId];
            GameManager.GameOver();
            GameManager.NewGame();
            GameManager.InitializeNewDay(data.Day);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(session, () => SceneName == "Map" && Object.FindObjectsOfType<CallListItem>().Any(i => typeof(CallListItem).GetField("call", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(i) is InvestigationAssignment a && a.Id == data.Id), 12000, () =>
            {
                // A request that comes in meanwhile is turned down.
                if (Open<ConfirmationWithImageWindow>() != null)
                {
                    Press<ConfirmationWithImageWindow>("Content/NoButton");
                }
                Answer();
            }), session.Log.ToString());
            Assert.Equal("WOODSMEN", data.GangId);
            GameManager.EndTheDay();
        }
    }
}
