/// <summary>
/// Logical input actions with explicit ids. None is -1, and the rest run from 0 to 29.
/// </summary>
public enum InputActions
{
    None = -1,
    Submit = 0,
    Cancel = 1,
    Menu = 2,
    Horizontal = 3,
    Vertical = 4,
    Action1 = 5,
    Action2 = 6,
    Next = 7,
    Previous = 8,
    Action3 = 9,
    Action4 = 10,
    Calls = 11,
    Messages = 12,
    /// <summary>
    /// Value 13 is never assigned. Scroll (17) and the grid axes (18, 19) are declared after
    /// MapHorizontal but numbered below the camera axes (20, 21).
    /// </summary>
    MapHorizontal = 14,
    Mapvertical = 15,
    SelectBuilding = 16,
    CameraHorizontal = 20,
    CameraVertical = 21,
    Scroll = 17,
    GridHorizontal = 18,
    GridVertical = 19,
    CenterCamera = 22,
    UnitList = 23,
    CommandCenter = 24,
    EndTurn = 25,
    ZoomOut = 26,
    Tooltip = 27,
    NextCop = 28,
    PreviousCop = 29
}
