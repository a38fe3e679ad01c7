// Stand-in for Rewired.Player (Rewired input plug-in): one player and the controllers assigned to it; input reads answer as with
// nothing pressed, but for an action the player's keyboard presses (Press) for one frame.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Records, per action id, the one frame on which that action counts as pressed, and answers
    /// button reads against Time.frameCount; the nested helper lists the player's assigned
    /// controllers, with joysticks also kept apart for joystickCount and Joysticks.
    /// </summary>
    public class Player
    {
        internal Player()
        {
            controllers = new ControllerHelper();
        }

        private readonly Dictionary<int, int> pressedOnFrame = new Dictionary<int, int>();

        public ControllerHelper controllers { get; }

        /// <summary>The keyboard presses the action's key during the next frame (the player's typed "press Action").</summary>
        public void Press(int actionId)
        {
            pressedOnFrame[actionId] = Time.frameCount + 1;
        }

        public bool GetButton(int actionId)
        {
            int frame;
            return pressedOnFrame.TryGetValue(actionId, out frame) && frame == Time.frameCount;
        }

        /// <summary>
        /// Rewired's GetButtonDown is true only on a press's first frame; here it simply matches
        /// GetButton, which agrees because a Press lasts one frame.
        /// </summary>
        public bool GetButtonDown(int actionId)
        {
            return GetButton(actionId);
        }

        public bool GetNegativeButtonDown(int actionId)
        {
            return false;
        }

        public float GetAxis(int actionId)
        {
            return 0f;
        }

        public float GetAxisRaw(int actionId)
        {
            return 0f;
        }

        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName)
        {
            return Vector2.zero;
        }

        public bool GetAnyButton()
        {
            return pressedOnFrame.ContainsValue(Time.frameCount);
        }

        public bool GetAnyButtonDown()
        {
            return GetAnyButton();
        }

        public class ControllerHelper
        {
            private readonly List<Controller> assigned = new List<Controller>();
            private readonly List<Joystick> joysticks = new List<Joystick>();

            internal ControllerHelper()
            {
                maps = new MapHelper();
            }

            public MapHelper maps { get; }

            public int joystickCount
            {
                get { return joysticks.Count; }
            }

            public IList<Joystick> Joysticks
            {
                get { return joysticks.AsReadOnly(); }
            }

            internal bool Contains(Controller controller)
            {
                return assigned.Contains(controller);
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                    ReInput.controllers.RemoveControllerFromAllPlayers(controller, true);
                if (assigned.Contains(controller))
                    return;

                assigned.Add(controller);
                if (controller is Joystick joystick)
                    joysticks.Add(joystick);
            }

            public void RemoveController(Controller controller)
            {
                assigned.Remove(controller);
                if (controller is Joystick joystick)
                    joysticks.Remove(joystick);
            }

            // Only input makes a controller active, and none comes.
            public Controller GetLastActiveController()
            {
                return null;
            }

            public T GetControllerWithTag<T>(string tag) where T : Controller
            {
                foreach (Controller controller in assigned)
                {
                    if (controller is T found && controller.tag == tag)
                        return found;
                }
                return null;
            }

            public class MapHelper
            {
                internal MapHelper()
                {
                }

                // No input reaches the maps, so which of them are enabled changes no read.
                public void SetMapsEnabled(bool state, int categoryId)
                {
                }
            }
        }
    }
}
