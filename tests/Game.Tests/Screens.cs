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

        /// <summary>A click on a list item: its button's wiring in the prefab calls OnClick.</summary>
        public static void Click(UIListItem item)
        {
            typeof(UIListItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, null);
        }
    }
}
