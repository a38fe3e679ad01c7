using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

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

        /// <summary>At an open level-up window, a click on a stat while an officer has points to spend, then its next button.</summary>
        public static void SpendLevelUpPoints()
        {
            CopLevelUpWindow levelUp = Open<CopLevelUpWindow>();
            if (levelUp != null)
            {
                EmployeeStats stat = levelUp.GetComponentsInChildren<EmployeeStats>().FirstOrDefault(s => s.Points < 3);
                if (stat != null && GameManager.State.Employees.Employees.Any(e => e.Stats.LevelUpPoints > 0))
                {
                    Click(stat);
                }
                else
                {
                    Player.Program.Call("CopLevelUpWindow.OnNextButton");
                }
            }
        }

        /// <summary>What the player does about the windows that come up: closes messages, follows tutorials, keeps his cops at work, spends level-up points.</summary>
        public static void Answer()
        {
            foreach (BaseWindow w in Object.FindObjectsOfType<BaseWindow>().Where(w => w.CompletelyOpen))
            {
                if (w is EmployeeMessageWindow || w is EmployeeMessageWithoutStatsWindow || w is PerkEarnedWindow || w is MoneyRecievedWindow || w is GenericMessageWindow || w is SimpleMessageWindow || w is CopLoyaltyChangedWindow)
                {
                    Player.Program.Call(w.GetType().Name + ".Close");
                }
                else if (w is TutorialMessageWindow)
                {
                    Player.Program.Call("TutorialMessageWindow.Proceed");
                }
                else if (w is DayOffWindow)
                {
                    Player.Program.Call("DayOffWindow.Deny");
                }
            }
            SpendLevelUpPoints();
        }

        /// <summary>Frames run until done, the player answering the windows (Answer) every half second; false when not done within the limit.</summary>
        public static bool Play(this GameSession session, System.Func<bool> done, int maxFrames)
        {
            return session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0)
                {
                    Answer();
                }
                return done();
            }, maxFrames);
        }

        /// <summary>The tutorial flags the player plays with become a copy of those seen so far; the seen ones are returned, to be put back.</summary>
        public static TutorialSettings CopyTutorials()
        {
            TutorialSettings seen = GameSettings.Current.Tutorial;
            GameSettings.Current.Tutorial = new TutorialSettings();
            foreach (PropertyInfo flag in typeof(TutorialSettings).GetProperties().Where(p => p.CanWrite))
            {
                flag.SetValue(GameSettings.Current.Tutorial, flag.GetValue(seen));
            }
            return seen;
        }

        /// <summary>A click on a list item: its button's wiring in the prefab calls OnClick.</summary>
        public static void Click(UIListItem item)
        {
            typeof(UIListItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, null);
        }
    }
}
