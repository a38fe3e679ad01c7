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

        /// <summary>What the player does about the windows in front of him: reads messages, follows tutorials, spends level-up points.</summary>
        public static void AnswerMessages()
        {
            foreach (BaseWindow w in Object.FindObjectsOfType<BaseWindow>().Where(w => w.CompletelyOpen))
            {
                if (w is EmployeeMessageWindow || w is EmployeeMessageWithoutStatsWindow || w is PerkEarnedWindow || w is MoneyRecievedWindow
                    || w is GenericMessageWindow || w is SniperMessageWindow || w is CrimeReportWindow || w is EmployeeDiedOrInjuredWindow)
                {
                    Player.Program.Call(w.GetType().Name + ".Close");
                }
                else if (w is TutorialMessageWindow)
                {
                    Player.Program.Call("TutorialMessageWindow.Proceed");
                }
            }
            SpendLevelUpPoints();
        }

        /// <summary>Runs frames until done, answering the windows that come up twice a second.</summary>
        public static bool Play(GameSession session, System.Func<bool> done, int maxFrames)
        {
            return session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0)
                {
                    AnswerMessages();
                }
                return done();
            }, maxFrames);
        }

        /// <summary>A click on a list item: its button's wiring in the prefab calls OnClick.</summary>
        public static void Click(UIListItem item)
        {
            typeof(UIListItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, null);
        }
    }
}
