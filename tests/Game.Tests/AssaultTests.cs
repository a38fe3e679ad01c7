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

        /// <summary>The player reads the tutorials that come up.</summary>
        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0 && Open<TutorialMessageWindow>() != null)
                {
                    Player.Program.Call("TutorialMessageWindow.Proceed");
                }
                return done();
            }, maxFrames);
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
            Assert.True(Play(() => (screen = Open<AssaultScreen>()) != null && screen.HasFocus, 3000), Windows());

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

            // An entry's intel and assignments open from its menu and close again.
            screen.Blueprint.Entries[1].ShowAssignments();
            Assert.True(session.RunUntil(() => Open<AssaultAssignmentWindow>() != null, 600), Windows());
            Assert.True(Play(() => Open<TutorialMessageWindow>() == null && Open<AssaultAssignmentWindow>() != null, 600), Windows());
            Player.Program.Call("AssaultAssignmentWindow.Close");
            Assert.True(Play(() => screen.HasFocus, 600), Windows());

            // Go, once its bar is full, ends the assault screen: the raid's story plays and the next day starts.
            Button go = screen.transform.Find("Content/DayZeroButtons/Go").GetComponent<Button>();
            Assert.True(session.RunUntil(() => go.interactable && go.gameObject.activeInHierarchy, 600), Windows());
            Player.Program.Call("AssaultScreen.Go");
            Assert.True(session.RunUntil(() => SceneName == "DayStart" && GameManager.State.Day == 1, 20000), Windows());
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            GameManager.GameSave.DayZero.ReachedAssault = false;
        }
    }
}
