// Stand-in for UnityEngine.Input and Touch (Unity engine): no input device is used: axes 0, no touches; a key is down only
// in the frame of a press the player makes (StandIn.Engine.PressKey); the mouse rests where the player moved it
// (StandIn.Engine.MousePosition, else the middle of the screen), its buttons down only in the frame of a click the player makes (StandIn.Engine.Click).
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return StandIn.Engine.MousePosition ?? new Vector3(Screen.width / 2, Screen.height / 2, 0f); }
        }

        public static bool mousePresent
        {
            get { return true; }
        }

        public static bool anyKey
        {
            get { return false; }
        }

        public static bool anyKeyDown
        {
            get { return false; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static bool GetKey(KeyCode key)
        {
            return StandIn.Engine.KeyDown(key.ToString());
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return StandIn.Engine.KeyDown(key.ToString());
        }

        public static bool GetKeyDown(string name)
        {
            return StandIn.Engine.KeyDown(name);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return StandIn.Engine.MouseButtonDown(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return StandIn.Engine.MouseButtonDown(button);
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return 0f;
        }
    }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }
}
