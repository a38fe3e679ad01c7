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

        /// <summary>At an open level-up window, a click on a stat while its officer has points to spend, then its next button.</summary>
        public static void SpendLevelUpPoints()
        {
            CopLevelUpWindow levelUp = Open<CopLevelUpWindow>();
            if (levelUp != null)
            {
                EmployeeStats stat = levelUp.GetComponentsInChildren<EmployeeStats>().FirstOrDefault(s => s.Points < 3);
                Employee cop = (Employee)typeof(CopLevelUpWindow).GetField("cop", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(levelUp);
                if (stat != null && cop.Stats.LevelUpPoints > 0)
                {
                    Click(stat);
                }
                else
                {
                    Player.Program.Call("CopLevelUpWindow.OnNextButton");
                }
            }
        }

        /// <summary>The mouse moved onto a cell of the battle map, where the battle's camera shows it, and clicked there.</summary>
        public static void ClickCell(Battle battle, int x, int y)
        {
            Vector3 p = battle.CameraController.GameCamera.WorldToScreenPoint(battle.grid.GetCellBy2DCoords(x, y).PositionWorldSpace3D);
            Player.Program.Call(System.FormattableString.Invariant($"mouse {p.x} {p.y}"));
            Player.Program.Call("click");
        }

        /// <summary>A click on a list item: its button's wiring in the prefab calls OnClick.</summary>
        public static void Click(UIListItem item)
        {
            typeof(UIListItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, null);
        }
    }
}
