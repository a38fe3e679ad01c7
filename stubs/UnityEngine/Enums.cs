// Stand-in for UnityEngine's input, cursor and space enums (Unity engine): the values the scripts name.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13,
        S = 115,
        F5 = 286,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse1 = 324
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended = 3,
        Canceled
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto
    }

    public enum Space
    {
        World,
        Self
    }
}
