using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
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
                    Player.Program.Call("CopLevelUpWindow.OnNextButton");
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

        /// <summary>What the player does about the windows the game puts in front of him, whichever of its branches it takes:
        /// reads messages, reports and results, follows tutorials, gives out the shift's inventory, spends level-up points, goes on past a save message.</summary>
        public static void Answer()
        {
            if (ScreenFade.FullscreenMessageVisible)
            {
                // A save that can't be read or written: the player goes on (the second option, Continue).
                Object.FindObjectOfType<FullScreenMessageWindow>().SelectOption(2);
            }
            foreach (BaseWindow w in Object.FindObjectsOfType<BaseWindow>().Where(w => w.CompletelyOpen))
            {
                if (w is GenericMessageWindow || w is EmployeeMessageWindow || w is EmployeeMessageWithoutStatsWindow || w is PerkEarnedWindow || w is CrimeReportWindow
                    || w is EmployeeDiedOrInjuredWindow || w is InvestigationResultsWindow || w is MoneyRecievedWindow || w is CopLoyaltyChangedWindow)
                {
                    Player.Program.Call(w.GetType().Name + ".Close");
                }
            }
            if (Open<TutorialMessageWindow>() != null)
            {
                Player.Program.Call("TutorialMessageWindow.Proceed");
                return;
            }
            if (Open<ShiftInventoryScreen>() != null)
            {
                Player.Program.Call("ShiftInventoryScreen.OnButtonClicked");
            }
            SpendLevelUpPoints();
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

        /// <summary>A click on a list item: its button's wiring in the prefab calls OnClick.</summary>
        public static void Click(UIListItem item)
        {
            typeof(UIListItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, null);
        }
    }
}
