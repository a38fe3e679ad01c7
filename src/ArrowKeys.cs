/// <summary>
/// The arrow direction that also presses a TurboButton; None leaves the button to the pointer.
/// </summary>
public enum ArrowKeys
{
    None,
    Left,
    Right,
    Up,
    Down
}
